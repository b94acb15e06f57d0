/*
 * Declares the client app's layout chain: EmptyLayout wraps pages directly in AppRootLayout, while
 * AdminLayout and CommunityLayout nest inside MainLayout. AppRootLayout itself sits inside
 * RenrorixRootLayout. It places GoToTop and ApplicationInitLoading before the page and runs a
 * JavaScript init step once, after its first render. AdminLayout puts a tab strip above the page.
 * CommunityLayout adds a navigation strip made of fixed links and of external links taken from
 * settings. Each layout ends by rendering its page through Body.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Infrastructure;
using Board2.Shared.Settings;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Layouts;
using Renrorix.Blazor.UI.Controls.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Layouts;

/// <summary>
/// The Layout attribute renders this layout's output as the Body of RenrorixRootLayout.
/// </summary>
[Layout(typeof(RenrorixRootLayout))]
public class AppRootLayout : LayoutComponentBase
{
    [Inject] public required IJSRuntime JsRuntime { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // OnAfterRenderAsync runs only after the DOM exists, and the firstRender check limits
        // InitApp to one call per layout instance.
        if (firstRender)
        {
            try
            {
                await this.JsRuntime.InitApp();
            }
            catch (Exception e)
            {
                // A failure is written to the console and swallowed, so the app keeps rendering
                // without the init step.
                Console.WriteLine($"{nameof(AppRootLayout)}->{nameof(this.OnAfterRenderAsync)} : {e.Message}");
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // GoToTop and ApplicationInitLoading receive no parameters and render ahead of the page
        // body.
        builder.OpenComponent<GoToTop>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\n");

        builder.OpenComponent<ApplicationInitLoading>(2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.AddContent(4, this.Body);
    }
}

[Layout(typeof(MainLayout))]
public class AdminLayout : LayoutComponentBase
{
    /// <summary>
    /// Each entry pairs a tab label with the admin route it links to. The list is built once per
    /// layout instance and passed as-is to AppTabs.
    /// </summary>
    public List<AppTabsItem> Tabs { get; } = new()
    {
        new AppTabsItem("Settings", "/admin/settings"),
        new AppTabsItem("Jobs", "/admin/jobs"),
        new AppTabsItem("Meta", "/admin/meta"),
        new AppTabsItem("Contact Requests", "/admin/contact-requests"),
        new AppTabsItem("Post reports", "/admin/post-reports"),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Only the tab strip sits inside the b-bg2 wrapper; the page body follows outside it.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-bg2");

        builder.OpenComponent<AppTabs>(2);
        builder.AddAttribute(3, "Tabs", this.Tabs);
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(4, "\n\n");

        builder.AddContent(5, this.Body);
    }
}

[Layout(typeof(AppRootLayout))]
public class EmptyLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Adds nothing of its own, so pages using it get only the content AppRootLayout wraps
        // around them.
        builder.AddContent(0, this.Body);
    }
}

[Layout(typeof(MainLayout))]
public class CommunityLayout : LayoutComponentBase
{
    /// <summary>
    /// Added as a valueless attribute so the layout's scoped CSS matches these elements; the same
    /// token is repeated inside the fixed markup strings.
    /// </summary>
    private const string ScopeId = "b-g523ag4w0b";

    /// <summary>
    /// Read at every render for Features and CommunityLinks, so a change in those settings shows up
    /// on the next render.
    /// </summary>
    [Inject] private ClientAppSettings Settings { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container");
        builder.AddAttribute(2, ScopeId);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "item-container");
        builder.AddAttribute(5, ScopeId);

        builder.OpenComponent<AppNavLink>(6);
        builder.AddAttribute(7, "Url", "/community/playlists");
        builder.AddAttribute(8, "CssClass", "b-link");
        // Playlists is always shown. Its child content is a fixed markup fragment wrapped in
        // AppNavLink for the given URL.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(10,
            "<div class=\"item\" b-g523ag4w0b><div class=\"wrap b-hover_simple\" b-g523ag4w0b><span class=\"icon material-icons\" translate=\"no\" b-g523ag4w0b>playlist_play</span>\n                    <span class=\"title b-text-primary\" b-g523ag4w0b>Playlists</span></div></div>")));
        builder.CloseComponent();

        var features = this.Settings.Features;
        // Moderation shows only when Features is set and Upload is true; a null Features hides it.
        if (features != null && features.Upload)
        {
            builder.OpenComponent<AppNavLink>(11);
            builder.AddAttribute(12, "Url", "/community/moderation");
            builder.AddAttribute(13, "CssClass", "b-link");
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(15,
                "<div class=\"item\" b-g523ag4w0b><div class=\"wrap b-hover_simple\" b-g523ag4w0b><span class=\"icon material-icons\" translate=\"no\" b-g523ag4w0b>thumbs_up_down</span>\n                        <span class=\"title b-text-primary\" b-g523ag4w0b>Moderation</span></div></div>")));
            builder.CloseComponent();
        }

        builder.OpenComponent<AppNavLink>(16);
        builder.AddAttribute(17, "Url", "/community/comments");
        builder.AddAttribute(18, "CssClass", "b-link");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(20,
            "<div class=\"item\" b-g523ag4w0b><div class=\"wrap b-hover_simple\" b-g523ag4w0b><span class=\"icon material-icons\" translate=\"no\" b-g523ag4w0b>forum</span>\n                    <span class=\"title b-text-primary\" b-g523ag4w0b>Comments</span></div></div>")));
        builder.CloseComponent();

        // A null CommunityLinks adds no external links. Each entry becomes a link that opens in a
        // new tab with rel set to nofollow.
        if (this.Settings.CommunityLinks != null)
        {
            foreach (var link in this.Settings.CommunityLinks)
            {
                // Every iteration reuses sequence numbers 21 to 44, as loops must. Without a key,
                // entries are matched by position when the list changes.
                builder.OpenElement(21, "a");
                builder.AddAttribute(22, "class", "item b-link");
                builder.AddAttribute(23, "href", link.Url);
                builder.AddAttribute(24, "style", link.Style);
                builder.AddAttribute(25, "target", "_blank");
                builder.AddAttribute(26, "rel", "nofollow");
                builder.AddAttribute(27, ScopeId);

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "wrap b-hover_simple");
                builder.AddAttribute(30, ScopeId);

                // Img takes priority over Icon. With neither set, only the title span renders.
                if (link.Img != null)
                {
                    builder.OpenElement(31, "img");
                    builder.AddAttribute(32, "class", "img");
                    builder.AddAttribute(33, "src", link.Img);
                    // The alt text is the link title, so an image link still has text describing
                    // it.
                    builder.AddAttribute(34, "alt", link.Title);
                    builder.AddAttribute(35, ScopeId);
                    builder.CloseElement();
                }
                else if (link.Icon != null)
                {
                    builder.OpenElement(36, "span");
                    builder.AddAttribute(37, "class", "icon material-icons");
                    builder.AddAttribute(38, "translate", "no");
                    builder.AddAttribute(39, ScopeId);
                    builder.AddContent(40, link.Icon);
                    builder.CloseElement();
                }

                builder.OpenElement(41, "span");
                builder.AddAttribute(42, "class", "title b-text-primary");
                builder.AddAttribute(43, ScopeId);
                builder.AddContent(44, link.Title);
                builder.CloseElement();

                // The first close ends the wrap div and the second ends the anchor, in reverse
                // order of opening.
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // Closes item-container and then container, so the page body renders below the navigation
        // strip and not inside it.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(45, "\n");

        builder.AddContent(46, this.Body);
    }
}
