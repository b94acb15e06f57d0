using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.InfoDialogs;

/// <inheritdoc />
public class DefaultTagBlacklistInfoDialog : Renrorix.Blazor.UI.Controls.Modals.Dialog
{
    /// <summary>
    /// Explains the default mode and lists its tags by rendering the shared tag group, so the list
    /// shown follows whatever that group holds rather than text in this file.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Default tag blacklist</div>\n");
        __builder.AddMarkupContent(1, "<div class=\"b-dialog-subheader\">When you select the \'Default\' mode, the system automatically applies a pre-set list of filters to block tags that are commonly excluded by most users. This option is designed to provide a hassle-free experience by using community standards to filter out unwanted content. It\'s a great starting point if you\'re unsure about which tags to block.</div>\n");
        __builder.AddMarkupContent(2, "<div class=\"b-dialog-subheader\">If you wish to have more control over which tags are filtered, you may choose the \'Custom\' option, which allows you to create and manage your own list of blocked tags.</div>\n");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "b-dialog-content scrollbar");
        __builder.OpenComponent<TagGroup>(5);
        // The group id is a fixed key; renaming it here without changing the group it names leaves
        // the list empty or showing a different group.
        __builder.AddAttribute(6, "TagGroupId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("blacklist-default"));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(7, "\n<div class=\"divider\"></div>\n");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(10);
        __builder.AddAttribute(11, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(12, "Icon", "close");
        // Closing has no side effects; this dialog never changes the user's blacklist mode.
        __builder.AddAttribute(13, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new System.Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
