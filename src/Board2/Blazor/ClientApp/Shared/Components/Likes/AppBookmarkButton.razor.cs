/*
 * Bookmarks or unbookmarks the bound post for the signed-in user, and sends a visitor with no user
 * to the sign-in flow first. Each action skips the service call when the known state already
 * matches, then updates the shared UserActionsState locally and notifies the parent through
 * StateChanged.
 */
using Renrorix.Blazor.UI.Controls.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Likes;

public partial class AppBookmarkButton : ComponentBase
{
	[Inject] public IPostUserActionService UserActionService { get; set; } = null!;
	[Inject] public IUserStateService UserStateService { get; set; } = null!;
	[Inject] public NavigationManager NavigationManager { get; set; } = null!;

	[Parameter] public Post? Post { get; set; }
	[Parameter] public EventCallback StateChanged { get; set; }
	[Parameter] public UserActionsState? UserActionsState { get; set; }

	public bool IsBookmarked => UserActionsState?.IsBookmarked ?? false;

	public async Task Bookmark()
	{
		var user = UserStateService.User;

		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}

		if (Post is null)
			return;

		// With no UserActionsState there is nothing to check against, so the request is always
		// sent.
		if (UserActionsState is not null && UserActionsState.IsBookmarked)
			return;

		await UserActionService.Bookmark(Post.Id, user.Id);

		if (UserActionsState is not null)
		{
			UserActionsState.IsBookmarked = true;
			// A bookmark also marks the post as liked here; AppLikeButton.Unlike clears
			// IsBookmarked in turn.
			UserActionsState.IsLiked = true;
		}

		// This runs even when UserActionsState is null, so the parent can refresh from its own
		// data.
		await StateChanged.InvokeAsync();
	}

	public async Task UnBookmark()
	{
		var user = UserStateService.User;

		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}

		if (Post is null)
			return;

		if (UserActionsState is not null && !UserActionsState.IsBookmarked)
			return;

		await UserActionService.UnBookmark(Post.Id, user.Id);

		if (UserActionsState is not null)
			UserActionsState.IsBookmarked = false;

		await StateChanged.InvokeAsync();
	}
}
