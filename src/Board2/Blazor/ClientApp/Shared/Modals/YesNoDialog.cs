using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

/// <summary>
/// Confirmation dialog that resolves with Yes from the done button; the close button ends it
/// through Close without a Yes result.
/// </summary>
public class YesNoDialog
    : DialogWithDataAndResult<YesNoDialogData, YesNoDialogResult>
{
    /// <summary>
    /// Only ever reports Yes, so a caller treats any outcome other than this result as a refusal.
    /// </summary>
    public void Submit()
    {
        Result(YesNoDialogResult.Yes);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "b-dialog-content");
        __builder.OpenElement(2, "span");
        __builder.AddAttribute(3, "class", "b-text-primary");
        // Message is rendered as text content, so markup inside it is shown literally rather than
        // parsed.
        __builder.AddContent(4, Data.Message);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(5, "\n<div class=\"divider\"></div>\n");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(8);
        __builder.AddAttribute(9, "CssClass", "b-card_row-arrow ml-8");
        __builder.AddAttribute(10, "Icon", "done");
        __builder.AddAttribute(11, "Click", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object) this, new Action(Submit))));
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\n    ");
        __builder.OpenComponent<AppIconButton>(13);
        __builder.AddAttribute(14, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(15, "Icon", "close");
        __builder.AddAttribute(16, "Click", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object) this, new Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
