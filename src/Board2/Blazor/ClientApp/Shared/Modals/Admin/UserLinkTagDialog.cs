/*
 * Shows a modal for a user id. It contains a header naming the id, a content area with no
 * children, a divider, and a single close button.
 */
using System.ComponentModel.DataAnnotations;
using Board2.Blazor.ClientApp.Shared.Components;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.Admin;

/// <inheritdoc />
public class UserLinkTagDialog : DialogWithData<int>
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-header");
        builder.AddContent(2, "Link tag for : ");
        builder.AddContent(3, Data);
        builder.CloseElement();
        // The content div is emitted as static markup with nothing inside it, so the dialog offers
        // no input and Close is the only action.
        builder.AddMarkupContent(4, "\n<div class=\"b-dialog-content scrollbar flow-root\"></div>\n<div class=\"divider\"></div>\n");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(7);
        builder.AddAttribute(8, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(9, "Icon", "close");
        builder.AddAttribute(10, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
