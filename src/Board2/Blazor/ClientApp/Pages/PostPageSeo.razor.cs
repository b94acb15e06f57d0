/*
 * Writes the post page's head metadata: a HeadContent wraps a PageTitle plus Open Graph, Twitter,
 * keyword and canonical tags. The title, keywords and canonical URL come from the optional Post.
 * When Post is null or has no tags, they fall back to the site title, keyword list and site URL
 * from ClientAppSettings. The preview-image and canonical link tags are written only for a
 * non-null Post. The other tags always render, using the fallbacks where needed.
 */
using System.Linq;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using Board2.Shared.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Pages;

public class PostPageSeo : ComponentBase
{
    #region Injection

    [Inject] 
    private IPostFileResolver FileResolver { get; set; }
    
    [Inject] 
    private ClientAppSettings AppSettings { get; set; }

    #endregion
    
    [Parameter] public Post? Post { get; set; }
    
    /// <summary>
    /// Appends /post/{id} to SiteUrl, e.g. post 42 gives SiteUrl + "/post/42". Without a post the
    /// bare SiteUrl is the canonical value, and og:url uses it as well.
    /// </summary>
    private string GetCanonical()
    {
        if (Post is not null)
        {
            return $"{AppSettings.SiteUrl}/post/{Post.Id}";
        }

        return AppSettings.SiteUrl;
    }
    
    /// <summary>
    /// Joins the values of the first five tags in their stored order, e.g. tags a to g give "a, b,
    /// c, d, e - " followed by SiteTitle. A null post or an empty tag array yields SiteTitle alone.
    /// </summary>
    public string GetTitle()
    {
        if (Post is { Tags.Length: > 0 })
        {
            return string.Join(", ", Post.Tags.Take(5).Select(e => e.Value)) + " - " + AppSettings.SiteTitle;
        }

        return AppSettings.SiteTitle;
    }
    
    /// <summary>
    /// Unlike the title, this takes up to 20 tag values after sorting by Type in descending order,
    /// so tags whose Type compares higher come first. With no tags it falls back to the configured
    /// KeyWords.
    /// </summary>
    private string GetKeywords()
    {
        if (Post is { Tags.Length: > 0 })
        {
            return string.Join(", ", Post.Tags
                .OrderByDescending(e => e.Type)
                .Take(20)
                .Select(e => e.Value)) ?? "";
        }

        return AppSettings.KeyWords;
    }

    /// <summary>
    /// All output goes through HeadContent, so the tags go into the document head rather than at
    /// this component's place in the page.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<HeadContent>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildHeadContent);
        builder.CloseComponent();
    }

    private void BuildHeadContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(2);
        // PageTitle sets the document title. GetTitle is called again for og:title and
        // twitter:title, so all three match.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(4, GetTitle())));
        builder.CloseComponent();

        builder.AddMarkupContent(5, "\n    <meta property=\"og:type\" content=\"article\">\n    ");

        builder.OpenElement(6, "meta");
        builder.AddAttribute(7, "property", "og:title");
        builder.AddAttribute(8, "content", GetTitle());
        builder.CloseElement();

        // Without a post these four tags are skipped, since both the preview URL and the
        // post-specific canonical need a Post.
        if (Post is not null)
        {
            builder.OpenElement(9, "meta");
            builder.AddAttribute(10, "property", "og:image");
            builder.AddAttribute(11, "content", FileResolver.GetUrl(Post, PostFileType.Preview, true));
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n        ");

            builder.OpenElement(13, "meta");
            builder.AddAttribute(14, "name", "twitter:image");
            builder.AddAttribute(15, "content", FileResolver.GetUrl(Post, PostFileType.Preview, true));
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n        ");

            builder.OpenElement(17, "link");
            builder.AddAttribute(18, "rel", "canonical");
            builder.AddAttribute(19, "href", GetCanonical());
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n        ");

            builder.OpenElement(21, "meta");
            builder.AddAttribute(22, "property", "canonical");
            builder.AddAttribute(23, "content", GetCanonical());
            builder.CloseElement();
        }

        builder.OpenElement(24, "meta");
        builder.AddAttribute(25, "property", "og:site_name");
        builder.AddAttribute(26, "content", AppSettings.SiteTitle);
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n    ");

        builder.OpenElement(28, "meta");
        builder.AddAttribute(29, "property", "og:url");
        builder.AddAttribute(30, "content", GetCanonical());
        builder.CloseElement();
        builder.AddMarkupContent(31, "\n    ");

        builder.OpenElement(32, "meta");
        builder.AddAttribute(33, "property", "keywords");
        builder.AddAttribute(34, "content", GetKeywords());
        builder.CloseElement();
        builder.AddMarkupContent(35, "\n    ");

        builder.OpenElement(36, "meta");
        builder.AddAttribute(37, "property", "twitter:card");
        builder.AddAttribute(38, "content", AppSettings.SiteUrl);
        builder.CloseElement();

        builder.AddMarkupContent(39, "\n    <meta name=\"twitter:card\" content=\"summary_large_image\">\n    ");

        builder.OpenElement(40, "meta");
        builder.AddAttribute(41, "name", "twitter:title");
        builder.AddAttribute(42, "content", GetTitle());
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n    ");

        builder.OpenElement(44, "meta");
        builder.AddAttribute(45, "name", "twitter:description");
        builder.AddAttribute(46, "content", AppSettings.SeoDescription);
        builder.CloseElement();
        builder.AddMarkupContent(47, "\n    ");

        builder.OpenElement(48, "meta");
        builder.AddAttribute(49, "name", "twitter:site");
        builder.AddAttribute(50, "content", AppSettings.SiteUrl);
        builder.CloseElement();
        builder.AddMarkupContent(51, "\n    ");

        builder.OpenElement(52, "meta");
        builder.AddAttribute(53, "name", "description");
        builder.AddAttribute(54, "content", AppSettings.SeoDescription);
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n    ");

        builder.OpenElement(56, "meta");
        builder.AddAttribute(57, "property", "og:description");
        builder.AddAttribute(58, "content", AppSettings.SeoDescription);
        builder.CloseElement();
    }
}
