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
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Shows only the header with the user id, an empty content area and a close button; it
        // performs no linking and keeps no state.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "b-dialog-header");
        __builder.AddContent(2, "Link tag for : ");
        __builder.AddContent(3, Data);
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\n<div class=\"b-dialog-content scrollbar flow-root\"></div>\n<div class=\"divider\"></div>\n");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(7);
        __builder.AddAttribute(8, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(9, "Icon", "close");
        __builder.AddAttribute(10, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
