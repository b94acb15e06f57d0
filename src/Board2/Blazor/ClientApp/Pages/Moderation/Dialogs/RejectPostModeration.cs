/*
 * Dialog for rejecting a post's moderation with a required reason, with the int in Data passed to
 * the service as the post key. An EditForm over Model runs data annotation validation and calls
 * OnSubmit on a valid submit. OnSubmit checks the message again, calls Reject, and closes the
 * dialog only on success. BuildFormContent supplies the form body: a header, a message input bound
 * to Model.Message, and submit and close buttons.
 */
using System.Linq.Expressions;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Board2.Blazor.ClientApp.Pages.Moderation.Dialogs;

public class RejectPostModeration : DialogWithData<int>
{
    [Inject]
    public required IPostModerationService PostModerationService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }
    
    /// <summary>
    /// Created with the dialog and kept across renders, so typed text survives each re-render of
    /// the form.
    /// </summary>
    public RejectPostModerationModel Model { get; set; } = new RejectPostModerationModel();

    /// <summary>
    /// Bound as a form callback, which awaits it and renders the dialog again once it ends.
    /// </summary>
    private async Task OnSubmit()
    {
        // While this is set, the message input is disabled.
        IsLoading = true;
        try
        {
            // An empty or whitespace message is refused here as well; the early return still
            // passes through finally, so IsLoading is reset.
            if (string.IsNullOrWhiteSpace(Model.Message))
            {
                ToastService.ShowError("You must provide reason");
                return;
            }

            await PostModerationService.Reject(Data, Model.Message);
            
            ToastService.ShowInfo("Post was rejected");

            // Reached only after Reject succeeds; on an exception the dialog stays open with the
            // typed message, so the user can submit again.
            Close();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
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
        // The EditContext argument is ignored and BuildFormContent is used as the fragment; its
        // sequence numbers are counted separately from this method's.
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(4);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\n    ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-dialog-header");
        builder.AddContent(8, "Reject post moderation: ");
        builder.AddContent(9, Data);
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n    ");

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "b-dialog-content scrollbar");
        builder.OpenComponent<AppAreaInput>(13);
        builder.AddAttribute(14, "Label", "Message");
        builder.AddAttribute(15, "Disabled", IsLoading);
        // ValidationFor and ValueExpression point at the same property, so validation messages for
        // Model.Message attach to this input.
        builder.AddAttribute(16, "ValidationFor", (Expression<Func<string>>)(() => Model.Message));
        builder.AddAttribute(17, "Value", Model.Message);
        // ValueChanged writes the typed text straight into Model, which the form's validation and
        // OnSubmit then read.
        builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Message = value));
        builder.AddAttribute(19, "ValueExpression", (Expression<Func<string>>)(() => Model.Message));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n    <div class=\"divider\"></div>\n    ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(23);
        builder.AddAttribute(24, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(25, "Icon", "done");
        // This button submits the form, which validates before OnValidSubmit runs; the close
        // button below calls Close without any validation.
        builder.AddAttribute(26, "IsSubmit", true);
        builder.CloseComponent();
        builder.AddMarkupContent(27, "\n        ");
        builder.OpenComponent<AppIconButton>(28);
        builder.AddAttribute(29, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(30, "Icon", "close");
        builder.AddAttribute(31, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
