using LibApplicationStorage.Common;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

/// <summary>
/// Setting that pins post navigation to the bottom; stored locally under "pv_pin" and returned as
/// the result.
/// </summary>
public class PostNavigationSettingsDialog 
    : DialogWithResult<bool>
{
    [Inject]
    public required IApplicationStorage ApplicationStorage { get; set; }
    
    public PostNavigationSettings Model { get; set; } = new();
    
    /// <summary>
    /// Loads the stored value before the first full render, so the checkbox reflects the saved
    /// setting.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // A missing key is expected to come back as false, leaving navigation unpinned.
        var isPinned = await ApplicationStorage.Get<bool>("pv_pin");
        Model.IsPinned = isPinned;

        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<EditForm>(0);
        __builder.AddAttribute(1, "Model", RuntimeHelpers.TypeCheck<object>(Model));
        __builder.AddAttribute<EditContext>(2, "OnValidSubmit", RuntimeHelpers.TypeCheck<EventCallback<EditContext>>(EventCallback.Factory.Create<EditContext>((object) this, new Func<Task>(OnSubmit))));
        __builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>) ((EditContext context) => (RenderFragment) (__builder2 =>
        {
            __builder2.OpenComponent<DataAnnotationsValidator>(4);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(5, "\n    ");
            __builder2.AddMarkupContent(6, "<div class=\"b-dialog-header\">Settings</div>\n    ");
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "b-dialog-content");
            __builder2.OpenComponent<AppCheckbox>(9);
            __builder2.AddAttribute(10, "CssClass", "mb-8 mt-8");
            __builder2.AddAttribute(11, "Title", "Pin to bottom");
            __builder2.AddAttribute(12, "Value", RuntimeHelpers.TypeCheck<bool>(Model.IsPinned));
            __builder2.AddAttribute<bool>(13, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<bool>>(EventCallback.Factory.Create<bool>((object) this, RuntimeHelpers.CreateInferredEventCallback<bool>((object) this, __value => Model.IsPinned = __value, Model.IsPinned))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(14, "\n    <div class=\"divider\"></div>\n    ");
            __builder2.OpenElement(15, "div");
            __builder2.AddAttribute(16, "class", "b-dialog-actions");
            __builder2.OpenComponent<AppIconButton>(17);
            __builder2.AddAttribute(18, "CssClass", "b-card_row-arrow ml-8");
            __builder2.AddAttribute(19, "Icon", "done");
            __builder2.AddAttribute(20, "IsSubmit", RuntimeHelpers.TypeCheck<bool>(true));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(21, "\n        ");
            __builder2.OpenComponent<AppIconButton>(22);
            __builder2.AddAttribute(23, "CssClass", "b-card_row-arrow");
            __builder2.AddAttribute(24, "Icon", "close");
            __builder2.AddAttribute(25, "Click", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object) this, new Action(Close))));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        })));
        __builder.CloseComponent();
    }

    private async Task OnSubmit()
    {
        // The same key as the read above must be used here, or the saved choice would not be
        // picked up next time.
        await ApplicationStorage.Save("pv_pin", Model.IsPinned, true);
        
        // Result is reported only after the save finishes, so callers can rely on storage already
        // holding the value.
        Result(Model.IsPinned);
    }

    /// <summary>
    /// Form model so EditForm and the checkbox binding have an object to validate and update.
    /// </summary>
    public class PostNavigationSettings
    {
        public bool IsPinned { get; set; }
    }
}
