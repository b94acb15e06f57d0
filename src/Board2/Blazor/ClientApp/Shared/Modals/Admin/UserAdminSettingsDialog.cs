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
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The dialog only holds the user id and opens further dialogs for that user; it loads no
        // user data itself.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "b-dialog-header");
        __builder.AddContent(2, "User Id: ");
        __builder.AddContent(3, Data);
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\n");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "b-dialog-content scrollbar flow-root");
        __builder.OpenComponent<AppButton>(7);
        __builder.AddAttribute(8, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OpenLinkTagDialog)));
        __builder.AddAttribute(9, "Style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AppButtonStyle>(AppButtonStyle.Secondary));
        __builder.AddAttribute(10, "Text", "Link tag");
        __builder.AddAttribute(11, "InnerClass", "mr-8 mb-8 left");
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\n    ");
        __builder.OpenComponent<AppButton>(13);
        __builder.AddAttribute(14, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OpenAttributes)));
        __builder.AddAttribute(15, "Style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AppButtonStyle>(AppButtonStyle.Secondary));
        __builder.AddAttribute(16, "Text", "Attributes");
        __builder.AddAttribute(17, "InnerClass", "mr-8 mb-8 left");
        __builder.CloseComponent();
        __builder.AddMarkupContent(18, "\n    ");
        __builder.OpenComponent<AppButton>(19);
        __builder.AddAttribute(20, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, DeleteAccount)));
        __builder.AddAttribute(21, "Style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<AppButtonStyle>(AppButtonStyle.Secondary));
        __builder.AddAttribute(22, "Text", "Delete account");
        __builder.AddAttribute(23, "InnerClass", "mr-8 mb-8 left");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(24, "\n<div class=\"divider\"></div>\n");
        __builder.OpenElement(25, "div");
        __builder.AddAttribute(26, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(27);
        __builder.AddAttribute(28, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(29, "Icon", "close");
        __builder.AddAttribute(30, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    /// <summary>
    /// Each child dialog receives the same user id as its data and opens on top of this one, which
    /// stays open.
    /// </summary>
    private void OpenLinkTagDialog()
    {
        DialogService.Open<UserLinkTagDialog, int>(Data);
    }

    private void OpenAttributes()
    {
        DialogService.Open<UserAttributeDialog, int>(Data);
    }

    /// <summary>
    /// Deletion runs only after an explicit Yes; any other answer does nothing.
    /// </summary>
    private void DeleteAccount()
    {
        DialogService.OpenYesNoDialog("Are you sure?", async result =>
        {
            if (result == YesNoDialogResult.Yes)
            {
                // This dialog stays open after deletion and the callback has no try/catch, so a
                // failed call shows no toast. The "Deleted" toast appears only when the call
                // returns.
                await Api.Account.DeleteAccount(Data);
                ToastService.ShowInfo("Deleted");
            }
        });
    }
}
