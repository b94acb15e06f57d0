/*
 * Wraps ImageResizeModal so the signed-in user can crop and upload a new avatar through a fixed
 * 256 by 256 circular viewport. When the resizer reports a finished image, OnAvatarCreated reads
 * it as a stream, uploads it for the current user, stores the returned user data and closes the
 * dialog.
 */
using System;
using System.Threading.Tasks;
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Models;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    public class AvatarChangeModal : Dialog
    {
        /// <summary>
        /// One instance, kept for the dialog's lifetime, is passed to the resizer on every render.
        /// </summary>
        public ResizerViewport Viewport { get; } = new()
        {
            Height = 256,
            Width = 256,
            Type = "circle",
            ViewHeight = 256,
            ViewWidth = 256
        };

        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IAccountService AccountService { get; set; }

        /// <summary>
        /// Returns without closing when no user is signed in.
        /// </summary>
        public async Task OnAvatarCreated(IJSStreamReference file)
        {
            var user = UserStateService.GetUser();
            if (user == null) return;

            // At most 2048000 bytes may be read. A larger image makes the read fail, so nothing is
            // uploaded and the dialog stays open.
            await using var stream = await file.OpenReadStreamAsync(2048000);

            var updated = await AccountService.UploadAvatar(user.Id, stream);
            await UserStateService.SaveUserData(updated);

            Close();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ImageResizeModal>(0);
            builder.AddAttribute(1, "ImageDone", EventCallback.Factory.Create<IJSStreamReference>(this, OnAvatarCreated));
            builder.AddAttribute(2, "Viewport", Viewport);
            builder.AddAttribute(3, "OnClose", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();
        }
    }
}
