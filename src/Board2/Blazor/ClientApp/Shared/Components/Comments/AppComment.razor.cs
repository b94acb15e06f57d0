/*
 * Code-behind for a single comment that lets the viewer like or delete it and shows toasts for
 * results and errors. Both actions share IsLoading, so while one request runs, further clicks on
 * either are ignored. A like updates the Comment parameter in place with the new count, and a
 * successful delete only sets the local deleted flag.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using CoreUtils.Extensions;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Comments;

public partial class AppComment<TComment> : ComponentBase where TComment : Comment
{
    [Parameter] public Comment? Comment { get; set; }
    public bool IsLoading { get; set; }
    private bool _showReplies, _deleted;
    
    [Inject] public required ICommentService<TComment> CommentService { get; set; }
    [Inject] public required IToastService ToastService { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }

    private async Task Like()
    {
        var user = UserStateService.GetUser();
        // Liking needs a signed-in user. Anyone else is sent to the auth page, and this happens
        // before the loading check runs.
        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        if (IsLoading) return;
        
        if (Comment == null) return;
        
        IsLoading = true;

        try
        {
            var count = await CommentService.Like(Comment.Id, user.Id);

            // A null count from the service leaves the shown like count as it was.
            if (count != null)
            {
                Comment.Likes = count.Value;
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally
        {
            // This reset runs in finally, so a thrown call does not leave both actions blocked.
            IsLoading = false;
        }
    }
    
    private async Task Delete()
    {
        if (IsLoading) return;
        if (Comment == null) return;

        IsLoading = true;

        try
        {
            await CommentService.Delete(Comment.Id);
            _deleted = true;
            ToastService.ShowInfo("Comment was deleted");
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
}
