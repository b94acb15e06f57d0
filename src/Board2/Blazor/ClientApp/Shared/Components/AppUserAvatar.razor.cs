/*
 * Renders a user's avatar in a flex container: an image when the user has an AvatarModifyDate,
 * otherwise a sized account_circle icon, optionally preceded by one attribute chip. Size sets both
 * the CSS dimensions, through SizeStr, and the size passed when building the image URL.
 */
using Board2.Shared.Extensions;
using Board2.Shared.Helpers;
using Board2.Shared.Models;
using Core.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class AppUserAvatar : ComponentBase
{
    [Parameter] public User? User { get; set; }
    [EditorRequired][Parameter] public int Size { get; set; }
    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool ShowAttributes { get; set; } = false;
    /// <summary>
    /// CSS length built from Size, e.g. Size 32 gives "32px"; it is used for width and height, and
    /// on the icon also for font-size.
    /// </summary>
    public string SizeStr => $"{Size}px";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex con");
        builder.AddAttribute(2, "b-k2fs01qx0u");
        // At most one chip is shown: Artist is checked first, so a user with both Artist and
        // Premium1 gets only the brush chip.
        if (ShowAttributes && User != null)
        {
            if (User.HasAttribute(UserAttribute.Artist))
            {
                builder.AddMarkupContent(3, "<div class=\"user-attribute-chip artist\" b-k2fs01qx0u><span class=\"material-icons icon\" translate=\"no\" b-k2fs01qx0u>brush</span></div>");
            }
            else if (User.HasAttribute(UserAttribute.Premium1))
            {
                builder.AddMarkupContent(4, "<div class=\"user-attribute-chip premium1\" b-k2fs01qx0u><span class=\"material-icons icon\" translate=\"no\" b-k2fs01qx0u>verified</span></div>");
            }
        }
        // A missing user and a user without AvatarModifyDate both fall back to the icon, so the
        // image branch only runs with a non-null User.
        if (User == null || !User.AvatarModifyDate.HasValue)
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "empty material-icons");
            // The icon is a font glyph, so font-size has to match the box for it to fill the
            // requested size; CssClass is not applied here.
            builder.AddAttribute(7, "style", "width: " + SizeStr + "; height: " + SizeStr + "; font-size: " + SizeStr);
            builder.AddAttribute(8, "translate", "no");
            builder.AddAttribute(9, "b-k2fs01qx0u");
            builder.AddContent(10, "account_circle");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(11, "img");
            // A null CssClass leaves just "circle ".
            builder.AddAttribute(12, "class", "circle " + CssClass);
            builder.AddAttribute(13, "style", "width: " + SizeStr + "; height: " + SizeStr);
            builder.AddAttribute(14, "src", Avatar.GetAvatarUrl(User, Size));
            builder.AddAttribute(15, "b-k2fs01qx0u");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
