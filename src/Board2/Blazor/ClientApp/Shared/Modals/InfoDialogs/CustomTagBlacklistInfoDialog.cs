/*
 * Shows fixed text about the 'Custom' tag blacklist mode, in which users choose which tags to
 * block and the list is stored on the server and shared across their devices. Apart from static
 * markup it renders one close button, and it holds no data or state.
 */
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.InfoDialogs;

/// <inheritdoc />
public class CustomTagBlacklistInfoDialog : Dialog
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The header and paragraphs are raw markup strings, so any change to their wording or
        // classes is made inside these literals rather than through components.
        builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Custom tag blacklist</div>\n");
        builder.AddMarkupContent(1, "<div class=\"b-dialog-subheader\">The \'Custom\' mode empowers you with the flexibility to tailor your browsing experience precisely. By choosing this option, you can handpick the tags you wish to block, crafting a personalized filter that meets your specific needs.</div>\n");
        builder.AddMarkupContent(2, "<div class=\"b-dialog-subheader\">Additionally, your custom tag list is securely stored on our servers, ensuring that your preferences are synchronized across all of your devices. Enjoy a consistent and personalized browsing experience, whether you\'re on your phone, tablet, or desktop.</div>\n");
        builder.AddMarkupContent(3, "<div class=\"b-dialog-subheader\">Remember, changes made to your list will be reflected across all devices, making it easy to manage your preferences no matter where you are.</div>\n<div class=\"divider\"></div>\n");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "b-dialog-actions");
        // Close is the only interactive element, and the button calls it directly with no handler
        // of its own.
        builder.OpenComponent<AppIconButton>(6);
        builder.AddAttribute(7, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(8, "Icon", "close");
        builder.AddAttribute(9, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
