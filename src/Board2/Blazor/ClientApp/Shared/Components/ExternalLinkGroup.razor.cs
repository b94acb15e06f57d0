/*
 * Shows external links, each with a site icon, a shortened label and an href normalised to https
 * that opens in a new tab; in edit mode links can be added through AddLinkDialog and deleted. Add
 * and Remove replace the local Links array and report the new array through Changed, so the parent
 * has to store it for the change to survive its next parameter pass. The helpers only change how a
 * link is displayed; stored entries stay as typed.
 */
using Board2.Blazor.ClientApp.Shared.Modals;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class ExternalLinkGroup : ComponentBase
{
    [Inject] public required IDialogService DialogService { get; set; }
    [Parameter] public string[]? Links { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool IsEditMode { get; set; }
    [Parameter] public EventCallback<string[]> Changed { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A null or empty list renders no wrapper at all, but edit mode still shows the add button
        // below.
        if (Links != null && Links.Length != 0)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", CssClass);
            builder.AddAttribute(2, "b-pmnwiufmkm");
            foreach (var link in Links)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "item");
                builder.AddAttribute(5, "b-pmnwiufmkm");
                // No known site means no icon path, so a generic link glyph is shown.
                if (string.IsNullOrWhiteSpace(GetUrlImg(link)))
                {
                    builder.AddMarkupContent(6, "<span class=\"img material-icons\" translate=\"no\" b-pmnwiufmkm>link</span>");
                }
                else
                {
                    builder.OpenElement(7, "img");
                    builder.AddAttribute(8, "class", "img");
                    builder.AddAttribute(9, "src", GetUrlImg(link));
                    builder.AddAttribute(10, "b-pmnwiufmkm");
                    builder.CloseElement();
                }
                builder.OpenElement(11, "a");
                builder.AddAttribute(12, "href", GetLinkUrl(link));
                builder.AddAttribute(13, "target", "_blank");
                builder.AddAttribute(14, "class", "link b-text-secondary flex-grow b-text-shrink");
                builder.AddAttribute(15, "b-pmnwiufmkm");
                builder.AddContent(16, GetLinkText(link));
                builder.CloseElement();
                if (IsEditMode)
                {
                    builder.OpenComponent<AppIconButton>(17);
                    builder.AddAttribute(18, "Icon", "delete");
                    builder.AddAttribute(19, "CssClass", "flex-auto");
                    // The lambda captures this iteration's link, so each button removes its own
                    // entry.
                    builder.AddAttribute(20, "Click", EventCallback.Factory.Create(this, () => Remove(link)));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        if (IsEditMode)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "center-container");
            builder.AddAttribute(23, "b-pmnwiufmkm");
            builder.OpenComponent<AppButton>(24);
            builder.AddAttribute(25, "Text", "Add source");
            builder.AddAttribute(26, "Click", EventCallback.Factory.Create(this, Add));
            builder.AddAttribute(27, "Style", AppButtonStyle.Secondary);
            builder.AddAttribute(28, "InnerClass", "b-button_small");
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    private void Add()
    {
        // The dialog result comes through a plain callback, not a Blazor event, so StateHasChanged
        // is called to re-render; blank results are ignored.
        DialogService.Open<AddLinkDialog, string>(url =>
        {
            if (string.IsNullOrWhiteSpace(url) == false)
            {
                var items = new List<string>(Links ?? Array.Empty<string>());
                items.Add(url);
                Links = items.ToArray();
                StateHasChanged();
                Changed.InvokeAsync(Links);
            }
        });
    }

    private void Remove(string url)
    {
        if (Links == null) return;
        // Every entry equal to url is dropped, duplicates included; this runs from an
        // EventCallback bound to this component, which re-renders afterwards.
        Links = Links.Where(e => e != url).ToArray();
        Changed.InvokeAsync(Links);
    }

    private string GetLinkText(string url)
    {
        return url.Replace("https://", "").Replace("http://", "").Replace("www.", "");
    }
    private string GetLinkUrl(string link)
    {
        var lowerLink = link.ToLower();
        if(!lowerLink.StartsWith("http://") && !lowerLink.StartsWith("https://")) return "https://" + link;
        return link;
    }

    private string GetUrlImg(string url)
    {
        url = url.ToLower();
        url = url.Replace("https://", "").Replace("http://", "").Replace("www.", "");
        if (url.StartsWith("pixiv.net"))
        {
            return "/icons/sites/pixiv.png";
        }
        if(url.StartsWith("twitter.com") || url.StartsWith("mobile.twitter.com"))
        {
            return "/icons/sites/twitter.png";
        }
        if(url.StartsWith("deviantart.com"))
        {
            return "/icons/sites/deviantart.png";
        }
        if(url.StartsWith("patreon.com"))
        {
            return "/icons/sites/patreon.png";
        }
        if(url.StartsWith("newgrounds.com"))
        {
            return "/icons/sites/newgrounds.png";
        }
        return string.Empty;
    }
}
