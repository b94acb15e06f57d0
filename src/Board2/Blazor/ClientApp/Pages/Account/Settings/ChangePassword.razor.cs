/*
 * Page at /account/settings/password, for authorized users, that changes the signed-in user's
 * password and can reveal the current one. The EditForm validates ChangePasswordModel by its data
 * annotations and only then runs OnSubmit. OnSubmit checks that the two new entries match, sends
 * the new and current passwords to the account service, and returns to /account on success. API
 * errors fill Error, which FormError shows under the inputs. A separate button below the form
 * calls ShowMeOldPassword, which fetches the password into OldPassword and re-renders so the text
 * replaces the button.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Account;
using Board2.Shared.Interfaces;
using Core;
using Core.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

[Layout(typeof(EmptyLayout))]
[Route("/account/settings/password")]
[Authorize]
public class ChangePassword : ComponentBase
{
    private ChangePasswordModel Model { get; set; } = new();
    
    /// <summary>
    /// Null means no message; cleared at the start of each submit, then set either from a password
    /// mismatch or from an ApiException.
    /// </summary>
    private ErrorDetails? Error { get; set; }
    
    private bool IsLoading { get; set; } = false;
    
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IAccountService AccountService { get; set; }
    [Inject] public required IToastService ToastService { get; set; }
    
    /// <summary>
    /// Separate from Model.OldPassword: this holds the password fetched for display, and while it
    /// is null the render shows the reveal button instead.
    /// </summary>
    private string? OldPassword { get; set; }

    public async Task OnSubmit()
    {
        var user = UserStateService.GetUser();

        // Without a user, the visitor is sent to sign in through NavigateToAuth and nothing else
        // happens.
        if (user is null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        Error = null;

        // Runs only after the annotation checks pass, so both fields already hold 8 to 32
        // characters; "password1" and "password2" pass the length rules but stop here with
        // "Password not match" and no service call.
        if (Model.NewPassword != Model.RepeatPassword)
        {
            Error = new ErrorDetails { Message = "Password not match" };
            return;
        }

        IsLoading = true;
        
        try
        {
            // The null-forgiving operators rely on the Required attributes, because OnValidSubmit
            // fires only after validation has passed.
            await AccountService.ChangePassword(user.Id, new ChangePasswordRequest
            {
                Password = Model.NewPassword!,
                OldPassword = Model.OldPassword!
            });
            
            // forceLoad false keeps this a client-side navigation with no full page reload.
            NavigationManager.NavigateTo("/account", forceLoad: false);
        }
        catch (ApiException e)
        {
            // Only ApiException is caught; any other exception from the service leaves the handler
            // after finally resets IsLoading.
            Error = e.Error;
        }
        finally
        {
            IsLoading = false;
        }
    }
    
    /// <summary>
    /// async void matches the Action overload of EventCallback.Factory.Create, so the callback
    /// counts as finished at the first await and its automatic re-render runs before the password
    /// arrives.
    /// </summary>
    private async void ShowMeOldPassword()
    {
        var user = UserStateService.GetUser();

        if (user is null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }

        try
        {
            OldPassword = await AccountService.GetUserPassword(user.Id);

            // Needed because the callback's own re-render has already run; after this call
            // OldPassword is non-null and the render swaps the button for the text.
            StateHasChanged();
        }
        catch (Exception e)
        {
            // On failure OldPassword stays null, so the reveal button remains and can be pressed
            // again.
            ToastService.ShowError(e);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "app-header large");
        builder.OpenComponent<BackHeader>(2);
        builder.AddAttribute(3, "Title", "Password");
        builder.AddAttribute(4, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenElement(6, "main");
        builder.AddAttribute(7, "class", "app-main large");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "container");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "root");
        builder.OpenComponent<EditForm>(12);
        builder.AddAttribute(13, "Model", Model);
        builder.AddAttribute(14, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
        // The context parameter is unused; on each render the content reads Model, Error and
        // IsLoading from the component.
        builder.AddAttribute(15, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
        {
            formBuilder.OpenComponent<DataAnnotationsValidator>(16);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(17, "\n");

            formBuilder.OpenComponent<AppInput>(18);
            formBuilder.AddAttribute(19, "Label", "New password");
            formBuilder.AddAttribute(20, "Type", "password");
            formBuilder.AddAttribute(21, "ValidationFor", (Expression<Func<string?>>)(() => Model.NewPassword));
            formBuilder.AddAttribute(22, "Value", Model.NewPassword);
            formBuilder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.NewPassword = value; }));
            formBuilder.AddAttribute(24, "ValueExpression", (Expression<Func<string?>>)(() => Model.NewPassword));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(25, "\n");

            formBuilder.OpenComponent<AppInput>(26);
            formBuilder.AddAttribute(27, "Label", "Repeat password");
            formBuilder.AddAttribute(28, "Type", "password");
            formBuilder.AddAttribute(29, "ValidationFor", (Expression<Func<string?>>)(() => Model.RepeatPassword));
            formBuilder.AddAttribute(30, "Value", Model.RepeatPassword);
            formBuilder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.RepeatPassword = value; }));
            formBuilder.AddAttribute(32, "ValueExpression", (Expression<Func<string?>>)(() => Model.RepeatPassword));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(33, "\n");

            formBuilder.OpenComponent<AppInput>(34);
            formBuilder.AddAttribute(35, "Label", "Current password");
            formBuilder.AddAttribute(36, "Type", "password");
            formBuilder.AddAttribute(37, "ValidationFor", (Expression<Func<string?>>)(() => Model.OldPassword));
            formBuilder.AddAttribute(38, "Value", Model.OldPassword);
            formBuilder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.OldPassword = value; }));
            formBuilder.AddAttribute(40, "ValueExpression", (Expression<Func<string?>>)(() => Model.OldPassword));
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(41, "\n");

            formBuilder.OpenComponent<FormError>(42);
            formBuilder.AddAttribute(43, "Error", Error);
            formBuilder.CloseComponent();
            formBuilder.AddMarkupContent(44, "\n");

            // No Click is passed to this button; OnSubmit is wired only through the form's
            // OnValidSubmit.
            formBuilder.OpenComponent<AppButton>(45);
            formBuilder.AddAttribute(46, "Text", "SAVE");
            formBuilder.AddAttribute(47, "InnerClass", "full-width mt-16 mb-16");
            formBuilder.AddAttribute(48, "IsLoading", IsLoading);
            formBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Placed after the EditForm closes, so the reveal control sits outside the form and
        // outside its submit path.
        if (OldPassword is null)
        {
            builder.OpenComponent<AppButton>(41);
            builder.AddAttribute(42, "Text", "Show me my current password");
            builder.AddAttribute(43, "Style", AppButtonStyle.Text);
            builder.AddAttribute(44, "Click", EventCallback.Factory.Create(this, ShowMeOldPassword));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(45, "span");
            builder.AddAttribute(46, "class", "b-text-primary");
            builder.AddContent(47, OldPassword);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Both new-password fields need 8 to 32 characters, so a 7-character entry shows "Minimum 8
    /// characters" and blocks OnSubmit; the current password only has to be present.
    /// </summary>
    private class ChangePasswordModel
    {
        [Required(ErrorMessage = "Required")]
        [MinLength(8, ErrorMessage = "Minimum 8 characters")]
        [MaxLength(32, ErrorMessage = "Maximum 32 characters")]
        public string? NewPassword { get; set; }
        
        [Required(ErrorMessage = "Required")]
        [MinLength(8, ErrorMessage = "Minimum 8 characters")]
        [MaxLength(32, ErrorMessage = "Maximum 32 characters")]
        public string? RepeatPassword { get; set; }

        [Required(ErrorMessage = "Required")]
        public string? OldPassword { get; set; }
    }
}
