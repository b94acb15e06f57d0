/*
 * Page at /account/settings/user-name, for authorized users, that edits the signed-in user's user
 * name. On init it loads the account by the current user's Id and fills in the form. Any exception
 * during that load is stored in Ex, and the render then shows PageError with a reload option
 * instead of the form. Submitting sends the name to the account service, saves the returned user
 * through UserStateService and returns to /account. An ApiException instead fills Error, which
 * FormError shows.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Core;
using Core.Exceptions;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

[Layout(typeof(EmptyLayout))]
[Route("/account/settings/user-name")]
[Authorize]
public class ChangeUserName : ComponentBase
{
    /// <summary>
    /// Public field bound two-way to the input; UserName carries no validation attributes, so any
    /// value, empty included, passes the form and reaches OnForm.
    /// </summary>
    public ChangeUserNameRequestDto Model = new();
    
    private ErrorDetails? Error { get; set; }
    
    protected bool IsLoading { get; set; } = false;
    
    [Inject] public required NavigationManager NavigationManager { get; set; }
    
    [Inject] public required IUserStateService UserStateService { get; set; }
    
    [Inject] public required IAccountService AccountService { get; set; }

    /// <summary>
    /// Non-null only after a failed load, and then it switches the whole container to PageError.
    /// </summary>
    public Exception? Ex { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var user = UserStateService.GetUser();

            // With no user, or no account found, the field stays empty and no error is shown.
            if (user is not null)
            {
                var userInfo = await AccountService.GetById(user.Id);

                if (userInfo is not null)
                {
                    Model.UserName = userInfo.UserName;
                }
            }
        }
        catch (Exception e)
        {
            Ex = e;
        }

        // Called after the load, so the base hook runs whether or not the load failed.
        await base.OnInitializedAsync();
    }

    public async Task OnForm()
    {
        var user = UserStateService.GetUser();

        // Without a user, the visitor is sent to sign in and no request is made.
        if (user is null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        IsLoading = true;
        
        try
        {
            var changedUser = await AccountService.ChangeUserName(user.Id, Model.UserName);

            // The returned user is saved before navigating, so an exception from saving also skips
            // the navigation.
            await UserStateService.SaveUserData(changedUser);
            
            NavigationManager.NavigateTo("/account", forceLoad: false);
        }
        catch (ApiException e)
        {
            // Only ApiException is caught; other exceptions leave the handler after finally resets
            // IsLoading.
            Error = e.Error;
        }
        finally
        {
            IsLoading = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "app-header large");
        builder.OpenComponent<BackHeader>(2);
        builder.AddAttribute(3, "Title", "User Name");
        builder.AddAttribute(4, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenElement(6, "main");
        builder.AddAttribute(7, "class", "app-main large");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "container");

        // Ex decides the branch: after a load failure, PageError with CanReloadPage replaces the
        // form entirely.
        if (Ex is not null)
        {
            builder.OpenComponent<PageError>(10);
            builder.AddAttribute(11, "Exception", Ex);
            builder.AddAttribute(12, "CanReloadPage", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "root");
            builder.OpenComponent<EditForm>(15);
            builder.AddAttribute(16, "Model", Model);
            builder.AddAttribute(17, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnForm));
            builder.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(19);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(20, "\n");

                formBuilder.OpenComponent<AppInput>(21);
                formBuilder.AddAttribute(22, "Label", "User Name");
                formBuilder.AddAttribute(23, "ValidationFor", (Expression<Func<string>>)(() => Model.UserName));
                formBuilder.AddAttribute(24, "Value", Model.UserName);
                formBuilder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.UserName = value; }));
                formBuilder.AddAttribute(26, "ValueExpression", (Expression<Func<string>>)(() => Model.UserName));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(27, "\n");

                formBuilder.OpenComponent<FormError>(28);
                formBuilder.AddAttribute(29, "Error", Error);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(30, "\n");

                formBuilder.OpenComponent<AppButton>(31);
                formBuilder.AddAttribute(32, "Text", "SAVE");
                formBuilder.AddAttribute(33, "InnerClass", "full-width mt-16");
                formBuilder.AddAttribute(34, "IsLoading", IsLoading);
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}

/// <summary>
/// Request model holding only the user name; OnForm passes its UserName string, not the object, to
/// the service.
/// </summary>
public class ChangeUserNameRequestDto
{
    public ChangeUserNameRequestDto()
    {
    }

    public string UserName { get; set; }
}
