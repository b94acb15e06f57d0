/*
 * Renders the set-new-password form for a restore-password callback and submits it. The EditForm
 * runs DataAnnotations validation on the model, and only a valid submit reaches OnSubmit. OnSubmit
 * then checks that both entries match and applies the callback with the new password under the
 * "Password" key. On success it shows a toast and navigates to login. On an ApiException it stores
 * the error details, which FormError renders on the next render. ScopeAttribute marks each element
 * for the component's isolated CSS.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Core;
using Core.Exceptions;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Callbacks.Components;

public class RestorePasswordCallbackModel
{
	/// <summary>
	/// Both fields share the same rules. Equality between them is checked only in OnSubmit, not by
	/// an attribute.
	/// </summary>
	[Required(ErrorMessage = "Required")]
	[MinLength(8, ErrorMessage = "Minimum 8 characters")]
	public string? NewPassword { get; set; }

	[Required(ErrorMessage = "Required")]
	[MinLength(8, ErrorMessage = "Minimum 8 characters")]
	public string? RepeatNewPassword { get; set; }
}

public class RestorePasswordCallback : ComponentBase
{
	private const string ScopeAttribute = "b-i46k8zd9bj";

	public RestorePasswordCallbackModel Model { get; set; } = new RestorePasswordCallbackModel();
	public bool IsLoading { get; set; }
	ErrorDetails? Error { get; set; }

	[Parameter][EditorRequired] public WebCallback? WebCallback { get; set; }

	[Inject]
	public IWebCallbackService WebCallbackService { get; set; } = null!;

	[Inject]
	public IToastService ToastService { get; set; } = null!;

	[Inject]
	public NavigationManager NavigationManager { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// These expressions tell AppInput which model property it validates and binds, so messages
		// from the validator attach to the matching field.
		Expression<Func<string?>> newPasswordFor = () => Model.NewPassword;
		Expression<Func<string?>> repeatNewPasswordFor = () => Model.RepeatNewPassword;

		// The form body is a template that EditForm invokes with its EditContext. Because of this
		// it renders inside the form and re-reads Model, Error and IsLoading on each render.
		RenderFragment<EditContext> formContent = context => formBuilder =>
		{
			formBuilder.OpenComponent<DataAnnotationsValidator>(10);
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(11, "\n\n            ");
			formBuilder.AddMarkupContent(12, "<div class=\"center-container\" b-i46k8zd9bj><h1 class=\"h1 b-text-primary\" b-i46k8zd9bj>Set new password</h1></div>\n\n            ");

			formBuilder.OpenComponent<AppInput>(13);
			formBuilder.AddAttribute(14, "Label", "Password");
			formBuilder.AddAttribute(15, "Type", "password");
			formBuilder.AddAttribute(16, "ValidationFor", newPasswordFor);
			formBuilder.AddAttribute(17, "Value", Model.NewPassword);
			// ValueChanged writes the typed text back into the model, which together with Value
			// and ValueExpression forms a two-way binding.
			formBuilder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.NewPassword = value; }));
			formBuilder.AddAttribute(19, "ValueExpression", newPasswordFor);
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(20, "\n\n            ");

			formBuilder.OpenComponent<AppInput>(21);
			formBuilder.AddAttribute(22, "Label", "Repeat passwrod");
			formBuilder.AddAttribute(23, "Type", "password");
			formBuilder.AddAttribute(24, "ValidationFor", repeatNewPasswordFor);
			formBuilder.AddAttribute(25, "Value", Model.RepeatNewPassword);
			formBuilder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.RepeatNewPassword = value; }));
			formBuilder.AddAttribute(27, "ValueExpression", repeatNewPasswordFor);
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(28, "\n\n            ");

			formBuilder.OpenComponent<FormError>(29);
			formBuilder.AddAttribute(30, "Error", Error);
			formBuilder.CloseComponent();
			formBuilder.AddMarkupContent(31, "\n\n            ");

			// No Click handler is set on this button. The only submit path shown is EditForm's
			// OnValidSubmit.
			formBuilder.OpenComponent<AppButton>(32);
			formBuilder.AddAttribute(33, "Text", "RESTORE PASSWORD");
			formBuilder.AddAttribute(34, "InnerClass", "full-width mt-16");
			formBuilder.AddAttribute(35, "IsLoading", IsLoading);
			formBuilder.CloseComponent();
		};

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "container");
		builder.AddAttribute(2, ScopeAttribute);
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "root pl-12 pr-12");
		builder.AddAttribute(5, ScopeAttribute);

		builder.OpenComponent<EditForm>(6);
		builder.AddAttribute(7, "Model", Model);
		// OnValidSubmit fires only when validation passes, so OnSubmit normally receives two
		// non-empty passwords of at least 8 characters each.
		builder.AddAttribute(8, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
		builder.AddAttribute(9, "ChildContent", formContent);
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
	}

	public async Task OnSubmit()
	{
		// This guard covers a call to OnSubmit that bypasses form validation.
		if (Model.NewPassword is null || Model.RepeatNewPassword is null) {
			return;
		}

		// The comparison is ordinal and case-sensitive. For example, "Secret123" against
		// "secret123" sets the mismatch error and sends nothing.
		if (!Model.NewPassword.Equals(Model.RepeatNewPassword)) {
			Error = new ErrorDetails {
				Message = "Passwords not match"
			};

			return;
		}

		IsLoading = true;

		try {
			// The null-forgiving operator relies on the parent passing WebCallback. CallbackPage
			// renders this component only with a non-null callback.
			await WebCallbackService.Apply(WebCallback!.Guid, new Dictionary<string, string> {
				{ "Password", Model.NewPassword }
			});

			ToastService.ShowInfo("Password was changed");

			// Navigation happens inside try, so finally still resets IsLoading afterwards.
			NavigationManager.NavigateToLogin();
		} catch (ApiException err) {
			Error = err.Error;
		} finally {
			IsLoading = false;
		}
	}
}
