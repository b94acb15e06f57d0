/*
 * Likes or unlikes the bound post for the signed-in user, redirecting to sign-in when there is
 * none. After the service call it flips IsLiked in the shared UserActionsState, adjusts the post's
 * like counter, and raises StateChanged for the parent.
 */
using Renrorix.Blazor.UI.Controls.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Likes;

public partial class AppLikeButton : ComponentBase
{
	[Inject] public IPostUserActionService UserActionService { get; set; } = null!;
	[Inject] public IUserStateService UserStateService { get; set; } = null!;
	[Inject] public NavigationManager NavigationManager { get; set; } = null!;

	[Parameter] public Post? Post { get; set; }
	[Parameter] public EventCallback StateChanged { get; set; }
	[Parameter] public UserActionsState? UserActionsState { get; set; }

	public bool IsLiked => UserActionsState?.IsLiked ?? false;

	public async Task Like()
	{
		var user = UserStateService.User;

		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}

		if (Post is null)
			return;

		if (UserActionsState is not null && UserActionsState.IsLiked)
			return;

		await UserActionService.Like(Post.Id, user.Id);

		if (UserActionsState is not null)
		{
			UserActionsState.IsLiked = true;
			// The counter changes only inside this branch, so with a null UserActionsState
			// Post.Likes keeps its old value.
			Post.Likes++;
		}

		await StateChanged.InvokeAsync();
	}

	public async Task Unlike()
	{
		var user = UserStateService.User;

		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}

		if (Post is null)
			return;

		if (UserActionsState is not null && !UserActionsState.IsLiked)
			return;

		await UserActionService.Unlike(Post.Id, user.Id);

		if (UserActionsState is not null)
		{
			UserActionsState.IsLiked = false;
			// Unliking also drops the bookmark, the reverse of Bookmark setting IsLiked.
			UserActionsState.IsBookmarked = false;
			Post.Likes--;
		}

		await StateChanged.InvokeAsync();
	}
}
