/*
 * Handles the signed-in user's like, unlike, bookmark and unbookmark actions on a post, opens post
 * dialogs, and loads the full post when asked. Each toggle method sends a missing user to the auth
 * page, skips the call when State already matches, calls the action service, updates State and the
 * local counters, and re-renders. Like and Unlike also send an analytics event after re-rendering.
 * Expand gets the post service from a fresh scope and shows a toast if the load fails.
 */
using System.Text.Json;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Models;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls.Extensions;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Shared.Components.Posts;

public partial class PostActions : ComponentBase
{
    [Inject] required public IUserStateService UserStateService { get; set; }
    [Inject] required public NavigationManager NavigationManager { get; set; }
    [Inject] required public IPostUserActionService PostUserActionService { get; set; }
    [Inject] required public IDialogService DialogService { get; set; }
    [Inject] required public IServiceScopeFactory ServiceScopeFactory { get; set; }
    [Inject] required public IClientAnalytics ClientAnalytics { get; set; }

    [Parameter] public UserActionsState State { get; set; }
    [Parameter, EditorRequired] public Post Post { get; set; }
    [Parameter] public bool CanExpand { get; set; }
    [Parameter] public string CssClass { get; set; }
    
    /// <summary>
    /// Stays null until Expand loads it; a failed load leaves any earlier value unchanged.
    /// </summary>
    public Post FullPost { get; set; }

    #region Actions

    public async Task Like()
    {
        var user = UserStateService.User;

        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }

        // When the post is already liked, return without calling the service or changing the
        // count, so repeated clicks do not inflate Likes.
        if (State.IsLiked)
        {
            return;
        }

        // The returned state replaces the whole State, while the like count is adjusted locally
        // instead of being reloaded.
        State = await PostUserActionService.Like(Post.Id, user.Id);
        Post.Likes++;
        // Re-render before the analytics call so the UI update does not wait on tracking.
        StateHasChanged();
        
        await ClientAnalytics.TrackEvent("post_like", ClientAnalyticsEventCategories.Post, new Dictionary<string, object>
        {
            {"post_id", Post.Id}
        });
    }

    public async Task Unlike()
    {
        var user = UserStateService.User;

        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }

        if (!State.IsLiked)
        {
            return;
        }

        await PostUserActionService.Unlike(Post.Id, user.Id);
        // Unlike returns nothing, so the flags are cleared here by hand; this also clears the
        // bookmark flag locally.
        State.IsLiked = false;
        State.IsBookmarked = false;
        Post.Likes--;
        StateHasChanged();
        
        await ClientAnalytics.TrackEvent("post_unlike", ClientAnalyticsEventCategories.Post, new Dictionary<string, object>
        {
            {"post_id", Post.Id}
        });
    }

    public async Task Bookmark()
    {
        var user = UserStateService.User;

        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }

        if (State.IsBookmarked)
        {
            return;
        }

        State = await PostUserActionService.Bookmark(Post.Id, user.Id);
        StateHasChanged();
    }

    public async Task UnBookmark()
    {
        var user = UserStateService.User;

        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }

        if (!State.IsBookmarked)
        {
            return;
        }

        State = await PostUserActionService.UnBookmark(Post.Id, user.Id);
        StateHasChanged();
    }

    /// <summary>
    /// Needs only a signed-in user; State is not consulted.
    /// </summary>
    private void AddToPlaylist()
    {
        if (UserStateService.User == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        DialogService.AddToPlaylist(Post.Id);
    }

    public void OpenPostActionsDialog()
    {
        DialogService.OpenPostActions(Post);
    }

    public void OpenChangePostStatusDialog()
    {
        DialogService.OpenChangePostStatus(Post);
    }

    public async Task Expand()
    {
        // The scope, and everything resolved from it, is disposed when Expand returns.
        using var scope = ServiceScopeFactory.CreateScope();
        
        var postService = scope.ServiceProvider.GetRequiredService<IPostService>();
        
        try
        {
            FullPost = await postService.Get(Post.Id);
        }
        catch (Exception ex)
        {
            // Errors are shown as a toast rather than rethrown, so the caller sees Expand complete
            // normally.
            var toastService = scope.ServiceProvider.GetRequiredService<IToastService>();
            toastService.ShowError(ex);
        }
    }

    #endregion
}
