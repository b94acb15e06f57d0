/*
 * Shows a form where a signed-in user changes their display name. On init it reads the current
 * user from user state and fetches the account record to prefill the field; any failure there is
 * kept in Ex and replaces the form with a page error. On a valid submit, OnForm sends the new
 * name, stores the returned user in user state and goes back to /account. API errors are kept in
 * Error and shown under the input. IsLoading is true only while the request runs and drives the
 * button's loading state.
 */
using Core;
using Core.Exceptions;
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Abstract;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

[Authorize]
[Layout(typeof(EmptyLayout))]
[Route("/account/settings/display-name")]
public class ChangeDisplayName : ComponentBase
{
    /// <summary>
    /// The EditForm binds to this instance. AppInput writes DisplayName through ValueChanged, and
    /// DataAnnotationsValidator checks it against whatever data-annotation attributes the DTO
    /// carries.
    /// </summary>
    public ChangeDisplayNameRequestDto Model = new ChangeDisplayNameRequestDto();

    [Inject]
    public required IAccountService AccountService { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    [Inject]
    public required IUserStateService UserStateService { get; set; }

    /// <summary>
    /// Set only from an ApiException in OnForm and passed to FormError. A later failure replaces
    /// it; nothing resets it to null.
    /// </summary>
    private ErrorDetails Error { get; set; }

    /// <summary>
    /// Set only when initialisation throws. While it is non-null the render shows PageError with a
    /// reload option and leaves out the form entirely.
    /// </summary>
    public Exception Ex { get; set; }

    protected bool IsLoading { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var user = UserStateService.GetUser();

            // With no user in state the model keeps its default, so the form opens with an empty
            // field.
            if (user != null)
            {
                var userResult = await AccountService.GetById(user.Id);

                // A null account result leaves DisplayName null rather than throwing.
                Model.DisplayName = userResult?.DisplayName;
            }
        }
        catch (Exception e)
        {
            // Every exception type is caught so the page can render the error instead of failing
            // to initialise.
            Ex = e;
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Runs only as the form's OnValidSubmit handler, so validation has already passed.
    /// </summary>
    public async Task OnForm()
    {
        var user = UserStateService.GetUser();
        // Without a user it returns before IsLoading is touched, so the button never enters the
        // loading state.
        if (user is null)
        {
            return;
        }

        IsLoading = true;

        try
        {
            var savedUser = await AccountService.ChangeDisplayName(user.Id, Model.DisplayName);

            // The returned user is stored before navigating, so pages that read user state see the
            // new name.
            await UserStateService.SaveUserData(savedUser);

            NavigationManager.NavigateTo("/account");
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
        // The b-vts26oo4mm attributes are scoped-CSS markers. Sequence numbers are fixed per
        // source position so the renderer can match frames across renders.
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "app-header large");
        builder.AddAttribute(2, "b-vts26oo4mm");
        builder.OpenComponent<BackHeader>(3);
        builder.AddAttribute(4, "Title", "Display Name");
        builder.AddAttribute(5, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");
        builder.OpenElement(7, "main");
        builder.AddAttribute(8, "class", "app-main large");
        builder.AddAttribute(9, "b-vts26oo4mm");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "container");
        builder.AddAttribute(12, "b-vts26oo4mm");

        if (Ex != null)
        {
            builder.OpenComponent<PageError>(13);
            builder.AddAttribute(14, "Exception", Ex);
            builder.AddAttribute(15, "CanReloadPage", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "root");
            builder.AddAttribute(18, "b-vts26oo4mm");
            builder.OpenComponent<EditForm>(19);
            builder.AddAttribute(20, "Model", Model);
            builder.AddAttribute(21, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnForm));
            // The EditContext argument is not used; the fragment reads Model and the component
            // state directly.
            builder.AddAttribute(22, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(23);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(24, "\n\n                    ");

                formBuilder.OpenComponent<AppInput>(25);
                formBuilder.AddAttribute(26, "Label", "Display Name");
                // ValidationFor and ValueExpression both point at Model.DisplayName, so validation
                // messages and field identity resolve to the same property.
                formBuilder.AddAttribute(27, "ValidationFor", (Expression<Func<string>>)(() => Model.DisplayName));
                formBuilder.AddAttribute(28, "Value", Model.DisplayName);
                formBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.DisplayName = value));
                formBuilder.AddAttribute(30, "ValueExpression", (Expression<Func<string>>)(() => Model.DisplayName));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(31, "\n\n                    ");

                formBuilder.OpenComponent<FormError>(32);
                formBuilder.AddAttribute(33, "Error", Error);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(34, "\n\n                    ");

                formBuilder.OpenComponent<AppButton>(35);
                formBuilder.AddAttribute(36, "Text", "SAVE");
                formBuilder.AddAttribute(37, "InnerClass", "full-width mt-16");
                // Passed on every render, so the button follows the flag set and cleared in
                // OnForm.
                formBuilder.AddAttribute(38, "IsLoading", IsLoading);
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
