/*
 * A contact form dialog that collects email, subject and message into a ContactUsDtoRequest and
 * sends it through the contact service. The EditForm with a DataAnnotationsValidator calls
 * OnSubmit only when the model passes validation. Each input writes its edits back into a Model
 * property and is disabled while IsLoading is set. OnSubmit attaches the current user's id if
 * there is one, submits, shows a toast and closes. On an error it shows an error toast and keeps
 * the dialog open with the entered text.
 */
using Board2.Blazor.ClientApp.Helpers;
using Renrorix.Blazor.UI.Controls.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Shared.Modals;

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
    /// Starts with empty strings rather than null, so the bound inputs have a string value from the
    /// first render.
    /// </summary>
    public ContactUsDtoRequest Model { get; set; } = new ContactUsDtoRequest
    {
        Email = string.Empty,
        Message = string.Empty,
        Subject = string.Empty
    };
    
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
         builder.OpenComponent<EditForm>(0);
         builder.AddAttribute(1, "Model", Model);
         // OnValidSubmit fires only after validation reports no errors, so OnSubmit never receives
         // a model that fails its data annotations.
         builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
         // ChildContent is a RenderFragment<EditContext>: the form passes in its edit context,
         // which is unused here, and the inner builder writes the form body.
         builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
         {
             // Hooks the model's data annotation attributes into the form's edit context; without
             // it no field errors would be raised, and every submit would count as valid.
             formBuilder.OpenComponent<DataAnnotationsValidator>(4);
             formBuilder.CloseComponent();
             formBuilder.AddMarkupContent(5, "\n    ");
             formBuilder.AddMarkupContent(6, "<div class=\"b-dialog-header big\">How can we help?</div>\n    ");
             formBuilder.AddMarkupContent(7, "<div class=\"b-dialog-subheader big\">Messages are processed within 7 days.</div>\n    ");
             formBuilder.OpenElement(8, "div");
             formBuilder.AddAttribute(9, "class", "b-dialog-content scrollbar");
             formBuilder.OpenComponent<AppInput>(10);
             formBuilder.AddAttribute(11, "Label", "Email");
             formBuilder.AddAttribute(12, "Disabled", IsLoading);
             // ValidationFor and ValueExpression both point at Model.Email, and the ValueChanged
             // callback below writes each edit back into the same property.
             formBuilder.AddAttribute(13, "ValidationFor", (Expression<Func<string>>)(() => Model.Email));
             formBuilder.AddAttribute(14, "Value", Model.Email);
             formBuilder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
             formBuilder.AddAttribute(16, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
             formBuilder.CloseComponent();
             formBuilder.AddMarkupContent(17, "\n        \n        ");
             formBuilder.OpenComponent<AppInput>(18);
             formBuilder.AddAttribute(19, "Label", "Subject");
             formBuilder.AddAttribute(20, "Disabled", IsLoading);
             formBuilder.AddAttribute(21, "ValidationFor", (Expression<Func<string>>)(() => Model.Subject));
             formBuilder.AddAttribute(22, "Value", Model.Subject);
             formBuilder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Subject = value));
             formBuilder.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => Model.Subject));
             formBuilder.CloseComponent();
             formBuilder.AddMarkupContent(25, "\n\n        ");
             formBuilder.OpenComponent<AppAreaInput>(26);
             formBuilder.AddAttribute(27, "Label", "Message");
             formBuilder.AddAttribute(28, "Disabled", IsLoading);
             formBuilder.AddAttribute(29, "ValidationFor", (Expression<Func<string>>)(() => Model.Message));
             formBuilder.AddAttribute(30, "Value", Model.Message);
             formBuilder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Message = value));
             formBuilder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => Model.Message));
             formBuilder.CloseComponent();
             formBuilder.CloseElement();
             formBuilder.AddMarkupContent(33, "\n    <div class=\"divider\"></div>\n    ");
             formBuilder.OpenElement(34, "div");
             formBuilder.AddAttribute(35, "class", "b-dialog-actions");
             formBuilder.OpenComponent<AppIconButton>(36);
             formBuilder.AddAttribute(37, "CssClass", "b-card_row-arrow ml-8");
             formBuilder.AddAttribute(38, "Icon", "done");
             // This button has no Click handler; with IsSubmit set, it reaches OnSubmit through
             // form submission and validation. The close button calls Close directly without
             // validating.
             formBuilder.AddAttribute(39, "IsSubmit", true);
             formBuilder.CloseComponent();
             formBuilder.AddMarkupContent(40, "\n        ");
             formBuilder.OpenComponent<AppIconButton>(41);
             formBuilder.AddAttribute(42, "CssClass", "b-card_row-arrow");
             formBuilder.AddAttribute(43, "Icon", "close");
             formBuilder.AddAttribute(44, "Click", EventCallback.Factory.Create(this, Close));
             formBuilder.CloseComponent();
             formBuilder.CloseElement();
         }));
         builder.CloseComponent();
    }

    /// <summary>
    /// Being async void, this returns to the form at the first await, so the IsLoading check below
    /// is what stops overlapping submits.
    /// </summary>
    private async void OnSubmit()
    {
        // A second submit while the request runs is ignored.
        if (IsLoading) return;
        IsLoading = true;
        
        try
        {
            // GetUser may return null, and then UserId is null, but the request is still sent with
            // the form fields.
            Model.UserId = UserStateService.GetUser()?.Id;
            await ContactService.Submit(Model);
            
            ToastService.ShowInfo("Your request was created");
            
            // Close is reached only when Submit did not throw; on failure the catch leaves the
            // dialog open.
            Close();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally
        {
            // Cleared in finally so the inputs are enabled again after a failure as well as after
            // success.
            IsLoading = false;
        }
    }
}
