/*
 * Shows fixed text about the 'Default' tag blacklist mode, which applies a preset list of blocked
 * tags, and points to the 'Custom' option for more control. Below the text it embeds a TagGroup in
 * a scrollable content area, followed by a divider and a close button.
 */
using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.InfoDialogs;

/// <inheritdoc />
public class DefaultTagBlacklistInfoDialog : Dialog
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Default tag blacklist</div>\n");
        builder.AddMarkupContent(1, "<div class=\"b-dialog-subheader\">When you select the \'Default\' mode, the system automatically applies a pre-set list of filters to block tags that are commonly excluded by most users. This option is designed to provide a hassle-free experience by using community standards to filter out unwanted content. It\'s a great starting point if you\'re unsure about which tags to block.</div>\n");
        builder.AddMarkupContent(2, "<div class=\"b-dialog-subheader\">If you wish to have more control over which tags are filtered, you may choose the \'Custom\' option, which allows you to create and manage your own list of blocked tags.</div>\n");
        // The scrollbar class is applied only to the wrapper around the TagGroup, not to the text
        // above it.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "b-dialog-content scrollbar");
        // The TagGroup receives only the literal id "blacklist-default". The tags it lists come
        // from that component, not from this dialog.
        builder.OpenComponent<TagGroup>(5);
        builder.AddAttribute(6, "TagGroupId", "blacklist-default");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n<div class=\"divider\"></div>\n");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "b-dialog-actions");
        // The close button is the only action, and the dialog keeps no state of its own.
        builder.OpenComponent<AppIconButton>(10);
        builder.AddAttribute(11, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(12, "Icon", "close");
        builder.AddAttribute(13, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
