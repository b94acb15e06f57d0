/*
 * Offers two actions on the current user's avatar: opening the image picker, or deleting the
 * avatar. Choosing an image closes this menu and opens AvatarChangeModal in a small container
 * through the dialog service. Deleting reads the user from the user state service and asks the
 * account service to remove the avatar. It then stores the returned user back into state and shows
 * a toast. Failures are written to the console and shown as an error toast.
 */
using Auth.Common.Interfaces;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class AvatarChangeSelectModal 
    : Dialog
{
    [Inject]
    private IToastService ToastService { get; set; } = default!;

    [Inject]
    private IAccountService AccountService { get; set; } = default!;

    [Inject]
    private IUserStateService UserStateService { get; set; } = default!;
    
    [Inject]
    private IDialogService DialogService { get; set; } = default!;
    
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-modal-content");
        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "b-modal-row b-hover");
        // The handler is bound with this component as receiver, so Blazor re-renders the component
        // after the handler runs.
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectAvatar));
        builder.AddMarkupContent(5, "<span class=\"text\">Select Image</span>");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n    <div class=\"divider\"></div>\n    ");
        builder.OpenElement(7, "button");
        builder.AddAttribute(8, "class", "b-modal-row b-hover");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDelete));
        builder.AddMarkupContent(10, "<span class=\"text text-danger\">Delete</span>");
        builder.CloseElement();
        builder.CloseElement();
    }

    public void OnSelectAvatar()
    {
        // This menu is closed first, and the image picker then opens as its own small dialog.
        Close();

        DialogService.Open<AvatarChangeModal>(new ModalContainerOptions
        {
            Size = ModalContainerOptionsSize.Small,
        });
    }

    /// <summary>
    /// Being async void, this can't be awaited by its caller, so every failure from the service
    /// calls is handled in the catch below.
    /// </summary>
    public async void OnDelete()
    {
        var user = UserStateService.GetUser();
        // With no user in state, this returns without calling the service and without closing the
        // dialog.
        if(user == null)
            return;
            
        try
        {
            var updatedUser = await AccountService.DeleteAvatar(user.Id);
            // The service returns the updated user, and that user replaces the stored user data so
            // the state reflects the deletion.
            await UserStateService.SaveUserData(updatedUser);
            
            ToastService.ShowInfo("Avatar was deleted");
            
            Close();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            ToastService.ShowError(e);
        }
        finally
        {
            // Runs after success or failure, so the dialog is closed once the request has finished
            // either way.
            Close();
        }
    }
}
