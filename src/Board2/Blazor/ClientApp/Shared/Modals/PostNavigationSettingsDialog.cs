/*
 * A settings dialog with a single "Pin to bottom" checkbox. The value is kept in application
 * storage under the "pv_pin" key and returned as the dialog's result. On initialization the stored
 * bool is read into Model. Submitting the form saves it back and then passes the same bool to
 * Result. The close button calls Close without saving.
 */
using LibApplicationStorage.Common;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class PostNavigationSettingsDialog 
    : DialogWithResult<bool>
{
    [Inject]
    public required IApplicationStorage ApplicationStorage { get; set; }
    
    public PostNavigationSettings Model { get; set; } = new();
    
    protected override async Task OnInitializedAsync()
    {
        // This await yields, so Blazor can render once with IsPinned false and then re-render when
        // the stored value arrives.
        var isPinned = await ApplicationStorage.Get<bool>("pv_pin");
        Model.IsPinned = isPinned;

        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", Model);
        // The model has no data annotations, so validation raises no errors and a submit always
        // reaches OnSubmit.
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(4);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(5, "\n    ");
            formBuilder.AddMarkupContent(6, "<div class=\"b-dialog-header\">Settings</div>\n    ");
            formBuilder.OpenElement(7, "div");
            formBuilder.AddAttribute(8, "class", "b-dialog-content");
            formBuilder.OpenComponent<AppCheckbox>(9);
            formBuilder.AddAttribute(10, "CssClass", "mb-8 mt-8");
            formBuilder.AddAttribute(11, "Title", "Pin to bottom");
            formBuilder.AddAttribute(12, "Value", Model.IsPinned);
            // The checkbox writes straight into Model; nothing is stored until the form is
            // submitted.
            formBuilder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.IsPinned = value));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
            formBuilder.AddMarkupContent(14, "\n    <div class=\"divider\"></div>\n    ");
            formBuilder.OpenElement(15, "div");
            formBuilder.AddAttribute(16, "class", "b-dialog-actions");
            formBuilder.OpenComponent<AppIconButton>(17);
            formBuilder.AddAttribute(18, "CssClass", "b-card_row-arrow ml-8");
            formBuilder.AddAttribute(19, "Icon", "done");
            formBuilder.AddAttribute(20, "IsSubmit", true);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(21, "\n        ");
            formBuilder.OpenComponent<AppIconButton>(22);
            formBuilder.AddAttribute(23, "CssClass", "b-card_row-arrow");
            formBuilder.AddAttribute(24, "Icon", "close");
            formBuilder.AddAttribute(25, "Click", EventCallback.Factory.Create(this, Close));
            formBuilder.CloseComponent();
            formBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private async Task OnSubmit()
    {
        // Saves under the same key that OnInitializedAsync reads, and finishes before Result is
        // called, so the value is stored by the time the caller gets the result.
        await ApplicationStorage.Save("pv_pin", Model.IsPinned, true);
        
        Result(Model.IsPinned);
    }

    /// <summary>
    /// Gives the EditForm a model object to bind; it holds only the pin flag.
    /// </summary>
    public class PostNavigationSettings
    {
        public bool IsPinned { get; set; }
    }
}
