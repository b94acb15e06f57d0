/*
 * Renders a form at /account/settings/description for editing the signed-in user's profile
 * description. OnInitializedAsync copies the stored description into Model, and the EditForm binds
 * the input to Model.Text and validates its length. OnSubmit saves the text through the user data
 * service and returns to /account. Error, IsLoading and Ex are read by the render to show an API
 * error, a busy button or a page-level error panel.
 */
using Board2.Blazor.ClientApp.Helpers;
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
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

[Authorize]
[Layout(typeof(EmptyLayout))]
[Route("/account/settings/description")]
public class ChangeDescriptionPage:ComponentBase
{
    private const string CssScope = "b-zs29u13qh4";

    [Inject]
    public NavigationManager NavigationManager { get; set; }
    [Inject]
    public IUserStateService UserStateService { get; set; }
    [Inject]
    public IUserDataService UserDataService { get; set; }

    [Inject]
    public IAccountService AccountService { get; set; }
    

    /// <summary>
    /// One instance per page, shared by the form binding, the validator and OnSubmit.
    /// </summary>
    ChangeDescriptionModel Model = new ChangeDescriptionModel();
    
    class ChangeDescriptionModel
    {
        /// <summary>
        /// Checked by DataAnnotationsValidator before OnValidSubmit fires. A null Text passes this
        /// check, so validation allows clearing the description.
        /// </summary>
        [MaxLength(256, ErrorMessage = "Maximum 256 characters")]
        public string? Text { get; set; }
    }

    /// <summary>
    /// Holds the error from the last failed save for FormError to show; cleared at the start of
    /// each submit.
    /// </summary>
    ErrorDetails? Error {get;set;}
    bool IsLoading {get;set;}

    public Exception? Ex { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // A failure while loading goes to Ex and replaces the form with PageError. With no
        // signed-in user or no stored data, Text stays null and the input starts empty.
        try
        {
            var currentUser = UserStateService.GetUser();
            if (currentUser != null)
            {
                var user = await AccountService.GetById(currentUser.Id);
                Model.Text = user?.Data?.Description;
            }
        }
        catch (Exception ex)
        {
            Ex = ex;
        }

        await base.OnInitializedAsync();
    }

    public async Task OnSubmit()
    {
        // IsLoading is raised for the duration of the save so the button shows it is busy, and the
        // finally block lowers it on every path. Only ApiException is caught and turned into
        // Error; other exceptions leave the method. Navigation back to /account happens only after
        // SetDescription completes.
        var user = UserStateService.GetUser();
        if (user == null) return;
        
        Error = null;
        IsLoading = true;
        try
        {
            await UserDataService.SetDescription(user.Id, Model.Text);
            NavigationManager.NavigateTo("/account", false, false);
        }
        catch (ApiException ex)
        {
            Error = ex.Error;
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
        builder.AddAttribute(2, CssScope);
        builder.OpenComponent<BackHeader>(3);
        builder.AddAttribute(4, "Title", "Description");
        builder.AddAttribute(5, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");

        builder.OpenElement(7, "main");
        builder.AddAttribute(8, "class", "app-main large");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "container");
        builder.AddAttribute(12, CssScope);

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
            builder.AddAttribute(18, CssScope);
            builder.OpenComponent<EditForm>(19);
            builder.AddAttribute(20, "Model", Model);
            // OnValidSubmit runs only when validation passes, so over-length text is stopped
            // before OnSubmit.
            builder.AddAttribute(21, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            builder.AddAttribute(22, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(23);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(24, "\n\n                    ");

                formBuilder.OpenComponent<AppInput>(25);
                formBuilder.AddAttribute(26, "Label", "Description");
                formBuilder.AddAttribute(27, "Type", "text");
                formBuilder.AddAttribute(28, "ValidationFor", (Expression<Func<string?>>)(() => Model.Text));
                // Value, ValueChanged and ValueExpression together form the two-way binding. The
                // callback writes the new text into Model and, with this component as receiver,
                // re-renders the page.
                formBuilder.AddAttribute(29, "Value", Model.Text);
                formBuilder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Text = value));
                formBuilder.AddAttribute(31, "ValueExpression", (Expression<Func<string?>>)(() => Model.Text));
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(32, "\n\n                    ");

                formBuilder.OpenComponent<FormError>(33);
                formBuilder.AddAttribute(34, "Error", Error);
                formBuilder.CloseComponent();
                formBuilder.AddMarkupContent(35, "\n\n                    ");

                formBuilder.OpenComponent<AppButton>(36);
                formBuilder.AddAttribute(37, "Text", "SAVE");
                formBuilder.AddAttribute(38, "InnerClass", "full-width mt-16");
                formBuilder.AddAttribute(39, "IsLoading", IsLoading);
                formBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
