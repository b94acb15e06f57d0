/*
 * Shows a dialog for reporting a post, where the dialog's Data is the id of the reported post. On
 * a valid submit it copies that id into the model and sends the report with the current user's id.
 * It then shows a toast and closes the dialog. IsLoading blocks a second submit while a request is
 * running, and it disables the message input during that time. The render tree is built by hand:
 * an EditForm with data-annotation validation wraps a message text area, a submit button and a
 * close button.
 */
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class PostReportDialog : DialogWithData<int>
{
	public CreatePostReportDto Model { get; set; } = new();

	[Inject]
	public required IPostReportService PostReportService { get; set; }
	[Inject]
	public required IUserStateService UserStateService { get; set; }
	[Inject]
	public required IToastService ToastService { get; set; }

	/// <summary>
	/// Returns at once while a submit is pending, so a second click cannot send a duplicate report.
	/// The finally block resets IsLoading whether Create succeeds or throws. On failure the dialog
	/// stays open with an error toast, so the user can retry.
	/// </summary>
	private async Task OnSubmit()
	{
		if (IsLoading)
		{
			return;
		}

		try
		{
			// Set just before sending, so the report always targets the post id the dialog was
			// opened with.
			Model.PostId = Data;

			IsLoading = true;
			// If UserStateService has no user, the user id passes through as null.
			await PostReportService.Create(Model, UserStateService.User?.Id);
			ToastService.ShowInfo("Report was created");
			Close();
		}
		catch (Exception ex)
		{
			ToastService.ShowError(ex);
		}
		finally
		{
			IsLoading = false;
		}
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<EditForm>(0);
		builder.AddAttribute(1, "Model", Model);
		builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
		// The lambda ignores the EditContext and returns BuildFormContent as the fragment.
		builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
		builder.CloseComponent();
	}

	private void BuildFormContent(RenderTreeBuilder builder)
	{
		// The validator checks the data-annotation attributes on the model, so OnValidSubmit runs
		// only after they pass.
		builder.OpenComponent<DataAnnotationsValidator>(4);
		builder.CloseComponent();
		builder.AddMarkupContent(5, "\n    ");
		builder.AddMarkupContent(6, "<div class=\"b-dialog-header big\">Report post</div>\n    ");
		builder.AddMarkupContent(7, "<div class=\"b-dialog-subheader big\">If you believe this post violates our community guidelines, please describe the issue below. Your feedback helps us keep our community safe and respectful.</div>\n    ");

		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "b-dialog-content scrollbar");
		builder.OpenComponent<AppAreaInput>(10);
		builder.AddAttribute(11, "Label", "Message");
		builder.AddAttribute(12, "Disabled", IsLoading);
		// ValidationFor and ValueExpression both point at Model.Message, so validation messages
		// attach to the same property that SetMessage writes.
		builder.AddAttribute(13, "ValidationFor", (Expression<Func<string>>)(() => Model.Message));
		builder.AddAttribute(14, "Value", Model.Message);
		builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, SetMessage));
		builder.AddAttribute(16, "ValueExpression", (Expression<Func<string>>)(() => Model.Message));
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(17, "\n    <div class=\"divider\"></div>\n    ");

		builder.OpenElement(18, "div");
		builder.AddAttribute(19, "class", "b-dialog-actions");
		builder.OpenComponent<AppIconButton>(20);
		builder.AddAttribute(21, "CssClass", "b-card_row-arrow ml-8");
		builder.AddAttribute(22, "Icon", "done");
		// This button has no Click handler and is the only one flagged IsSubmit, so it acts only
		// through the form. The close button below calls Close directly.
		builder.AddAttribute(23, "IsSubmit", true);
		builder.CloseComponent();
		builder.AddMarkupContent(24, "\n        ");
		builder.OpenComponent<AppIconButton>(25);
		builder.AddAttribute(26, "CssClass", "b-card_row-arrow");
		builder.AddAttribute(27, "Icon", "close");
		builder.AddAttribute(28, "Click", EventCallback.Factory.Create(this, Close));
		builder.CloseComponent();
		builder.CloseElement();
	}

	private void SetMessage(string value)
	{
		Model.Message = value;
	}
}
