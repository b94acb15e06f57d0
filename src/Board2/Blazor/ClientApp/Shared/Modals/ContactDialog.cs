using Board2.Blazor.ClientApp.Helpers;
using Renrorix.Blazor.UI.Controls.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

/// <summary>
/// Contact form sent to support; the signed-in user's id is attached when one exists.
/// </summary>
public class ContactDialog 
    : Dialog
{
    [Inject]
    public required IContactService ContactService { get; set; }
    
    [Inject]
    public required IToastService ToastService { get; set; }
    
    [Inject]
    public required IUserStateService UserStateService { get; set; }
    
    /// <summary>
    /// Fields start as empty strings rather than null so the inputs bind to a value from the first
    /// render.
    /// </summary>
    public ContactUsDtoRequest Model { get; set; } = new ContactUsDtoRequest
    {
        Email = string.Empty,
        Message = string.Empty,
        Subject = string.Empty
    };
    
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
         __builder.OpenComponent<EditForm>(0);
         __builder.AddAttribute(1, "Model", RuntimeHelpers.TypeCheck<object>(Model));
         // OnSubmit runs only after the data annotations on the model pass validation.
         __builder.AddAttribute<EditContext>(2, "OnValidSubmit", RuntimeHelpers.TypeCheck<EventCallback<EditContext>>(EventCallback.Factory.Create<EditContext>((object) this, new Action(OnSubmit))));
         __builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>) ((EditContext context) => (RenderFragment) (__builder2 =>
         {
             __builder2.OpenComponent<DataAnnotationsValidator>(4);
             __builder2.CloseComponent();
             __builder2.AddMarkupContent(5, "\n    ");
             __builder2.AddMarkupContent(6, "<div class=\"b-dialog-header big\">How can we help?</div>\n    ");
             __builder2.AddMarkupContent(7, "<div class=\"b-dialog-subheader big\">Messages are processed within 7 days.</div>\n    ");
             __builder2.OpenElement(8, "div");
             __builder2.AddAttribute(9, "class", "b-dialog-content scrollbar");
             __builder2.OpenComponent<AppInput>(10);
             __builder2.AddAttribute(11, "Label", "Email");
             // Inputs are disabled while a request is in flight, so the model is not edited
             // mid-submit.
             __builder2.AddAttribute(12, "Disabled", RuntimeHelpers.TypeCheck<bool>(IsLoading));
             __builder2.AddAttribute(13, "ValidationFor", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Email)));
             __builder2.AddAttribute(14, "Value", RuntimeHelpers.TypeCheck<string>(Model.Email));
             // Two-way binding: each change writes straight into Model, which the form submits as
             // is.
             __builder2.AddAttribute<string>(15, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>((object) this, RuntimeHelpers.CreateInferredEventCallback<string>((object) this, __value => Model.Email = __value, Model.Email))));
             __builder2.AddAttribute(16, "ValueExpression", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Email)));
             __builder2.CloseComponent();
             __builder2.AddMarkupContent(17, "\n        \n        ");
             __builder2.OpenComponent<AppInput>(18);
             __builder2.AddAttribute(19, "Label", "Subject");
             __builder2.AddAttribute(20, "Disabled", RuntimeHelpers.TypeCheck<bool>(IsLoading));
             __builder2.AddAttribute(21, "ValidationFor", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Subject)));
             __builder2.AddAttribute(22, "Value", RuntimeHelpers.TypeCheck<string>(Model.Subject));
             __builder2.AddAttribute<string>(23, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>((object) this, RuntimeHelpers.CreateInferredEventCallback<string>((object) this, __value => Model.Subject = __value, Model.Subject))));
             __builder2.AddAttribute(24, "ValueExpression", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Subject)));
             __builder2.CloseComponent();
             __builder2.AddMarkupContent(25, "\n\n        ");
             __builder2.OpenComponent<AppAreaInput>(26);
             __builder2.AddAttribute(27, "Label", "Message");
             __builder2.AddAttribute(28, "Disabled", RuntimeHelpers.TypeCheck<bool>(IsLoading));
             __builder2.AddAttribute(29, "ValidationFor", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Message)));
             __builder2.AddAttribute(30, "Value", RuntimeHelpers.TypeCheck<string>(Model.Message));
             __builder2.AddAttribute<string>(31, "ValueChanged", RuntimeHelpers.TypeCheck<EventCallback<string>>(EventCallback.Factory.Create<string>((object) this, RuntimeHelpers.CreateInferredEventCallback<string>((object) this, __value => Model.Message = __value, Model.Message))));
             __builder2.AddAttribute(32, "ValueExpression", RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<Func<string>>>((System.Linq.Expressions.Expression<Func<string>>) (() => Model.Message)));
             __builder2.CloseComponent();
             __builder2.CloseElement();
             __builder2.AddMarkupContent(33, "\n    <div class=\"divider\"></div>\n    ");
             __builder2.OpenElement(34, "div");
             __builder2.AddAttribute(35, "class", "b-dialog-actions");
             __builder2.OpenComponent<AppIconButton>(36);
             __builder2.AddAttribute(37, "CssClass", "b-card_row-arrow ml-8");
             __builder2.AddAttribute(38, "Icon", "done");
             // Submits the EditForm, which validates before OnValidSubmit fires; the close button
             // uses Click and skips validation.
             __builder2.AddAttribute(39, "IsSubmit", RuntimeHelpers.TypeCheck<bool>(true));
             __builder2.CloseComponent();
             __builder2.AddMarkupContent(40, "\n        ");
             __builder2.OpenComponent<AppIconButton>(41);
             __builder2.AddAttribute(42, "CssClass", "b-card_row-arrow");
             __builder2.AddAttribute(43, "Icon", "close");
             __builder2.AddAttribute(44, "Click", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object) this, new Action(Close))));
             __builder2.CloseComponent();
             __builder2.CloseElement();
         })));
         __builder.CloseComponent();
    }

    /// <summary>
    /// Async void because it is bound as a plain Action for OnValidSubmit; all exceptions are
    /// handled inside.
    /// </summary>
    private async void OnSubmit()
    {
        // A second submit while the request runs is ignored.
        if (IsLoading) return;
        IsLoading = true;
        
        try
        {
            // Null for anonymous visitors, so the request may be sent without a user id.
            Model.UserId = UserStateService.GetUser()?.Id;
            await ContactService.Submit(Model);
            
            ToastService.ShowInfo("Your request was created");
            
            // The dialog closes only on success; after an error it stays open with the entered
            // text kept for a retry.
            Close();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally
        {
            // Clears the loading state on success and failure alike so the inputs are re-enabled.
            IsLoading = false;
        }
    }
}
