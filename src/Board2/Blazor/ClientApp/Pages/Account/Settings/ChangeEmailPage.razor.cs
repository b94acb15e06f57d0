/*
 * Lets a signed-in user request an email change. On init it prefills the current address from the
 * account service; a failure is only logged to the console and the field stays empty. A valid
 * submit sends the new address through Api.Account.RequestChangeEmail and shows an info toast. It
 * then sets IsSuccess, which replaces the form with a message naming the address to check. API
 * errors are kept in Error and shown by FormError. The page does not update user state; it only
 * issues the request.
 */
using Core;
using Core.Exceptions;
using Core.Models;
using Auth.Common.Interfaces;
using Auth.Common.Models;
using Board2.API;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Abstract;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

public class ChangeEmailModel
{
    [Required(ErrorMessage = "Required")]
    [RegularExpression(@"^[\w-\.+]+@([\w-]+\.)+[\w-]{2,}$",
        ErrorMessage = "Invalid email")]
    public string Email { get; set; }
}

[Authorize]
[Layout(typeof(EmptyLayout))]
[Route("/account/settings/email")]
public class ChangeEmailPage : ComponentBase
{
    /// <summary>
    /// The EditForm edits this instance. OnSubmit sends its Email, and the success message displays
    /// it.
    /// </summary>
    public ChangeEmailModel Model { get; set; } = new ChangeEmailModel();
    public bool IsLoading { get; set; }
    private ErrorDetails Error { get; set; }

    /// <summary>
    /// Once set to true nothing resets it, so the form does not come back without reloading the
    /// page.
    /// </summary>
    public bool IsSuccess { get; set; }

    [Inject]
    public required IApiClient Api { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required IAccountService AccountService { get; set; }

    [Inject]
    public required IUserStateService UserStateService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Reads the User property of user state; if it is null no request is made and the
            // field stays empty.
            var user = UserStateService.User;

            if (user != null)
            {
                // The awaited address overwrites whatever the model held, including a null result.
                Model.Email  = await AccountService.GetUserEmail(user.Id);
            }
        }
        catch (Exception e)
        {
            // Only logged, so the page still renders the form with an empty field.
            Console.WriteLine($"{nameof(ChangeEmailPage)}->{nameof(OnInitializedAsync)} : {e.Message}");
        }

        await base.OnInitializedAsync();
    }

    public async Task OnSubmit()
    {
        // Set before the null check. The early return below still runs finally, so the flag is
        // always cleared.
        IsLoading = true;
        try
        {
            // Normally unreachable after validation, since Required already rejects null; the
            // check only guards the API call.
            if (Model.Email is null) return;
            
            await Api.Account.RequestChangeEmail(Model.Email);
            ToastService.ShowInfo("Check you mailbox, to change email");

            // Switches the next render from the form to the confirmation text.
            IsSuccess = true;
        }
        catch (ApiException e)
        {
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
        builder.AddAttribute(2, "b-3jdptpsoro");
        builder.OpenComponent<BackHeader>(3);
        builder.AddAttribute(4, "Title", "Email");
        builder.AddAttribute(5, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");
        builder.OpenElement(7, "main");
        builder.AddAttribute(8, "class", "app-main large");
        builder.AddAttribute(9, "b-3jdptpsoro");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "container");
        builder.AddAttribute(12, "b-3jdptpsoro");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "root");
        builder.AddAttribute(15, "b-3jdptpsoro");

        // AddContent inserts Model.Email as text, so the entered address is encoded rather than
        // treated as markup.
        if (IsSuccess)
        {
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "b-text-primary");
            builder.AddAttribute(18, "b-3jdptpsoro");
            builder.AddMarkupContent(19, "Сheck your mailbox (");
            builder.AddContent(20, Model.Email);
            builder.AddContent(21, ") and follow the link");
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<EditForm>(22);
            builder.AddAttribute(23, "Model", Model);
            builder.AddAttribute(24, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            builder.AddAttribute(25, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(26);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(27, "\n\n                    ");

                formBuilder.OpenComponent<AppInput>(28);
                formBuilder.AddAttribute(29, "Label", "New email");
                // ValidationFor and ValueExpression both name Model.Email, so validation messages
                // attach to the bound field.
                formBuilder.AddAttribute(30, "ValidationFor", (Expression<Func<string>>)(() => Model.Email));
                formBuilder.AddAttribute(31, "Value", Model.Email);
                formBuilder.AddAttribute(32, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Email = value));
                formBuilder.AddAttribute(33, "ValueExpression", (Expression<Func<string>>)(() => Model.Email));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(34, "\n\n                    ");

                formBuilder.OpenComponent<FormError>(35);
                formBuilder.AddAttribute(36, "Error", Error);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(37, "\n\n                    ");

                formBuilder.OpenComponent<AppButton>(38);
                formBuilder.AddAttribute(39, "Text", "CHANGE EMAIL");
                formBuilder.AddAttribute(40, "InnerClass", "full-width mt-16");
                formBuilder.AddAttribute(41, "IsLoading", IsLoading);
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
