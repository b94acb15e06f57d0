/*
 * A modal dialog, built with a hand-written render tree, that asks the signed-in user for a reason
 * and deletes their account. Both the form's valid submit and the "Delete account" button call
 * ProcessDeleteAccount, which sends the current user's Id and the Model to the account service and
 * reports true through the base dialog's Result on success. A failure shows as an error toast,
 * reports no result and keeps the typed reason. IsLoading, inherited from the base dialog,
 * disables the input and drives the button's busy state while the call runs.
 */
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Account;
using Board2.Shared.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Board2.Blazor.ClientApp.Pages.Account.Dialogs;

public class DeleteAccountDialog : DialogWithResult<bool>
{
    /// <summary>
    /// Reason starts null, so the area input opens empty; BuildFormContent binds it two-way to
    /// Model.Reason.
    /// </summary>
    public DeleteAccountRequest Model { get; set; } = new() { Reason = null };
    
    [Inject] public required IAccountService AccountService { get; set; }
    
    [Inject] public required IToastService ToastService { get; set; }
    
    [Inject] public required IUserStateService UserStateService { get; set; }
    
    public async Task ProcessDeleteAccount()
    {
        // Drops a second call while one is in flight, for example a double click, or a form submit
        // and a button click arriving together.
        if (IsLoading)
        {
            return;
        }
        
        IsLoading = true;
        
        try
        {
            // User is dereferenced with the null-forgiving operator, so a missing user throws here
            // and ends up in the catch as a toast.
            await AccountService.DeleteAccount(UserStateService.User!.Id, Model);
            Result(true);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally
        {
            // Reset in finally so the input and button re-enable after both success and failure.
            IsLoading = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", Model);
        builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, ProcessDeleteAccount));
        // The EditContext argument is unused; the fragment hands the form's children to
        // BuildFormContent.
        builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(4);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\n    ");
        builder.AddMarkupContent(6, "<div class=\"b-dialog-header\">Delete account</div>\n    ");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "b-dialog-content scrollbar");
        builder.AddMarkupContent(9, "<div class=\"mb-8\"><span class=\"b-text-error\">\n                Please be aware that account deletion is permanent and cannot be undone.\n            </span></div>\n        ");
        builder.AddMarkupContent(10, "<div><span class=\"b-text-secondary\">\n                please tell us why you want your profile to be removed\n            </span></div>\n        ");
        builder.OpenComponent<AppAreaInput>(11);
        builder.AddAttribute(12, "Label", "Reason");
        builder.AddAttribute(13, "Disabled", IsLoading);
        builder.AddAttribute(14, "ValidationFor", (Expression<Func<string>>)(() => Model.Reason));
        builder.AddAttribute(15, "Value", Model.Reason);
        builder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Model.Reason = value; }));
        builder.AddAttribute(17, "ValueExpression", (Expression<Func<string>>)(() => Model.Reason));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n    <div class=\"divider\"></div>\n    ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "b-dialog-actions");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "center-container con");
        builder.OpenComponent<AppButton>(23);
        builder.AddAttribute(24, "IsLoading", IsLoading);
        builder.AddAttribute(25, "InnerClass", "b-button_small");
        builder.AddAttribute(26, "Click", EventCallback.Factory.Create(this, ProcessDeleteAccount));
        builder.AddAttribute(27, "Text", "Delete account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n        ");
        builder.OpenComponent<AppIconButton>(29);
        builder.AddAttribute(30, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(31, "Icon", "close");
        builder.AddAttribute(32, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
