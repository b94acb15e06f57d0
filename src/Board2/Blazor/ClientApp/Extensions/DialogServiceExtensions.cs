/*
 * Extension methods on IDialogService that open the app's modal dialogs, each choosing a dialog
 * component, the data handed to it and container options such as size, position and background.
 * Data-carrying dialogs receive a tag, post, post id or message, and the tag search and yes/no
 * helpers also take a callback that receives the dialog's result. Several helpers pass null
 * instead of building container options. The avatar and profile background helpers choose between
 * two different dialogs based on whether a date on the user is null.
 */
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Models;
using Board2.Shared.Models.Common.Auth;
using Board2.Shared.Models.Tags;
using Board2.Shared.Models.PaymentRoyalties;
using Board2.Shared.Models.Posts;
using System;
using BackgroundJobs.Shared.Models;
using Board2.Blazor.ClientApp.Pages.Admin.Modals;
using Board2.Blazor.ClientApp.Pages.Moderation.Dialogs;
using Board2.Blazor.ClientApp.Pages.Playlists;
using Board2.Blazor.ClientApp.Pages.Profile.Dialogs;
using Board2.Blazor.ClientApp.Shared.Modals.Admin;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Extensions;

public static class DialogServiceExtensions
{
    public static void ShowRelatedTags(this IDialogService dialogService, Tag tag)
    {
        dialogService.Open<RelatedTagsDialog, Tag>(tag, new ModalContainerOptions
        {
            Size = ModalContainerOptionsSize.Small,
            Position = DialogPosition.Center
        });
    }

    public static void OpenTagSearch(this IDialogService dialogService,
        TagSearchDialogData options,
        Action<Tag> callback
    )
    {
        // A null options argument is replaced by data with CanCreateCustomTag set to false, so the
        // dialog always gets a non-null object even though the type argument allows null.
        dialogService.Open<TagSearchDialog, TagSearchDialogData?, Tag>(options ?? new TagSearchDialogData { CanCreateCustomTag = false },
            callback, new ModalContainerOptions
            {
                Position = DialogPosition.Top,
                Size = ModalContainerOptionsSize.Medium,
                Background = DialogBackground.Blur
            }
        );
    }

    public static void AddToPlaylist(this IDialogService service, int postId)
    {
        service.Open<AddToPlaylistDialog, int>(postId, new ModalContainerOptions
        {
            Size = ModalContainerOptionsSize.Large,
        });
    }

    public static void OpenPostActions(this IDialogService service, Post post)
    {
        // No container options are built here; null is passed straight to Open, as in several
        // helpers below.
        service.Open<PostActionsDialog, Post>(post, null);
    }

    public static void OpenChangePostStatus(this IDialogService service, Post post)
    {
        service.Open<ChangePostStatusDialog, Post>(post, null);
    }

    public static void OpenContact(this IDialogService service)
    {
        service.Open<ContactDialog>(new ModalContainerOptions
        {
            Size = ModalContainerOptionsSize.Small
        });
    }

    public static void OpenYesNoDialog(this IDialogService service,
        string message, Action<YesNoDialogResult> callback)
    {
        // Only the message is set on the dialog data; the callback receives either Yes or No from
        // the dialog.
        service.Open<YesNoDialog, YesNoDialogData, YesNoDialogResult>(new YesNoDialogData
        {
            Message = message
        }, callback, null);
    }

    public static void ChangePostModerationStatus(this IDialogService service, int id)
    {
        service.Open<ChangePostModerationStatus, int>(id, null);
    }

    public static void RejectPostModeration(this IDialogService service, int id)
    {
        service.Open<RejectPostModeration, int>(id, null);
    }

    public static void ChangeProfileBackground(this IDialogService service, User user)
    {
        // The null-conditional makes a missing Data object behave like a null ProfileImageDate, so
        // such users get UserProfileBackgroundImageDialog in a small container instead of the
        // select dialog.
        if(user.Data?.ProfileImageDate == null)
        {
            service.Open<UserProfileBackgroundImageDialog>(new ModalContainerOptions
            {
                Size = ModalContainerOptionsSize.Small
            });
        }
        else
        {
            service.Open<UserProfileBackgroundImageSelect>(null);
        }
    }

    public static void ChangeAvatar(this IDialogService service, User? currentUser)
    {
        // Without a user, no dialog opens: the method returns silently instead of choosing between
        // the two avatar dialogs.
        if(currentUser == null)
            return;
        
        // A null AvatarModifyDate selects AvatarChangeModal in a small container; any date selects
        // AvatarChangeSelectModal with null options.
        if(currentUser.AvatarModifyDate == null)
        {
            service.Open<AvatarChangeModal>(new ModalContainerOptions
            {
                Size = ModalContainerOptionsSize.Small
            });
        }
        else
        {
            service.Open<AvatarChangeSelectModal>(null);
        }
    }
}
