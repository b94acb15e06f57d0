/*
 * A confirmation dialog that shows the message from its YesNoDialogData. Clicking the done button
 * reports YesNoDialogResult.Yes through Result. The close button only calls Close, and nothing in
 * this class passes any other value to Result.
 */
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class YesNoDialog
    : DialogWithDataAndResult<YesNoDialogData, YesNoDialogResult>
{
    /// <summary>
    /// The only place in this class that produces a result, and it always reports Yes.
    /// </summary>
    public void Submit()
    {
        Result(YesNoDialogResult.Yes);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-content");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "b-text-primary");
        // Data is read without a null check, so the dialog has to be opened with its data set.
        builder.AddContent(4, Data.Message);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n<div class=\"divider\"></div>\n");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(8);
        builder.AddAttribute(9, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(10, "Icon", "done");
        builder.AddAttribute(11, "Click", EventCallback.Factory.Create(this, Submit));
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n    ");
        builder.OpenComponent<AppIconButton>(13);
        builder.AddAttribute(14, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(15, "Icon", "close");
        builder.AddAttribute(16, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
