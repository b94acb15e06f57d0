/*
 * Admin menu for one user whose id is Data, with buttons that open further dialogs or delete the
 * account. The link-tag and attributes buttons each open another dialog through DialogService and
 * pass on the same user id. Deleting asks a yes/no question first and calls the account API only
 * when the answer is Yes.
 */
using Board2.API;
using Board2.Blazor.ClientApp.Extensions;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.Admin;

/// <inheritdoc />
public class UserAdminSettingsDialog : DialogWithData<int>
{
    [Inject]
    public required IDialogService DialogService { get; set; }

    [Inject]
    public required IApiClient Api { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-header");
        builder.AddContent(2, "User Id: ");
        // Data is the user id itself and is shown in the header.
        builder.AddContent(3, Data);
        builder.CloseElement();
        builder.AddMarkupContent(4, "\n");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "b-dialog-content scrollbar flow-root");
        builder.OpenComponent<AppButton>(7);
        // All three buttons share the secondary style and the same spacing classes, and differ
        // only in text and handler.
        builder.AddAttribute(8, "Click", EventCallback.Factory.Create(this, OpenLinkTagDialog));
        builder.AddAttribute(9, "Style", AppButtonStyle.Secondary);
        builder.AddAttribute(10, "Text", "Link tag");
        builder.AddAttribute(11, "InnerClass", "mr-8 mb-8 left");
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n    ");
        builder.OpenComponent<AppButton>(13);
        builder.AddAttribute(14, "Click", EventCallback.Factory.Create(this, OpenAttributes));
        builder.AddAttribute(15, "Style", AppButtonStyle.Secondary);
        builder.AddAttribute(16, "Text", "Attributes");
        builder.AddAttribute(17, "InnerClass", "mr-8 mb-8 left");
        builder.CloseComponent();
        builder.AddMarkupContent(18, "\n    ");
        builder.OpenComponent<AppButton>(19);
        builder.AddAttribute(20, "Click", EventCallback.Factory.Create(this, DeleteAccount));
        builder.AddAttribute(21, "Style", AppButtonStyle.Secondary);
        builder.AddAttribute(22, "Text", "Delete account");
        builder.AddAttribute(23, "InnerClass", "mr-8 mb-8 left");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n<div class=\"divider\"></div>\n");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(27);
        builder.AddAttribute(28, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(29, "Icon", "close");
        builder.AddAttribute(30, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Passes Data on as the new dialog's data, typed as int, without closing this dialog.
    /// </summary>
    private void OpenLinkTagDialog()
    {
        DialogService.Open<UserLinkTagDialog, int>(Data);
    }

    /// <summary>
    /// Follows the same pattern as OpenLinkTagDialog and opens the attribute editor for this user
    /// id.
    /// </summary>
    private void OpenAttributes()
    {
        DialogService.Open<UserAttributeDialog, int>(Data);
    }

    /// <summary>
    /// The deletion runs in the callback given to the yes/no dialog, so nothing is deleted until
    /// the user answers. Any answer other than Yes does nothing.
    /// </summary>
    private void DeleteAccount()
    {
        DialogService.OpenYesNoDialog("Are you sure?", async result =>
        {
            if (result == YesNoDialogResult.Yes)
            {
                // The info toast shows only after DeleteAccount completes. If the call throws, the
                // toast is skipped.
                await Api.Account.DeleteAccount(Data);
                ToastService.ShowInfo("Deleted");
            }
        });
    }
}
