/*
 * A Blazor component that shows a list of posts in one of three layouts: a grid of link tiles, a
 * wall of cards with inline images or videos, or a layout handed off to a PostMasonryGrid child.
 * BuildRenderTree builds all of this markup by hand. On initialization it loads the first page,
 * passes it to PostProvider.Init, appends the items to the shared Posts list and fetches the
 * signed-in user's like and bookmark states. Later pages come from the bottom-scroll event or the
 * "Load more" button, and both go through OnBottomScroll. A filter change on the provider clears
 * the list and reloads it. Dispose removes the two handlers that OnInitializedAsync subscribes.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Models;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components.Posts;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class PostGrid : ComponentBase, IDisposable
{
	/// <summary>
	/// This attribute name goes on every rendered element so the scoped CSS selectors match. The
	/// same value is also written literally inside the markup strings further down, so both places
	/// must change together.
	/// </summary>
	private const string CssScope = "b-9yu2eas960";

	/// <summary>
	/// Stores the fully loaded post under its id only when the service returns one. Any exception
	/// becomes an error toast and is not rethrown. The method does not call StateHasChanged itself.
	/// </summary>
	public async Task Expand(Post post)
	{
		try
		{
			var expanded = await PostService.Get(post.Id);
			if (expanded is not null)
				ExpandedPosts[post.Id] = expanded;
		}
		catch (Exception e)
		{
			ToastService.ShowError(e);
		}
	}

	public void OpenPostActionsDialog(Post post)
	{
		DialogService.OpenPostActions(post);
	}

	/// <summary>
	/// A signed-in user is required; without one the method redirects to auth. An already-liked
	/// post is left alone. Local state and the count change only after the service call completes,
	/// so a throwing call leaves them untouched. Example: Likes 5 becomes 6.
	/// </summary>
	public async Task Like(Post post)
	{
		var user = UserStateService.User;
		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}
		
		var state = GetUserActionState(post.Id);
		if (state.IsLiked) return;
		await PostUserActionService.Like(post.Id, user.Id);
		state.IsLiked = true;
		post.Likes++;
		StateHasChanged();
	}
	
	/// <summary>
	/// This is the mirror of Like and runs only when the post is currently liked. It also clears
	/// IsBookmarked on the shared state object before decrementing the visible count.
	/// </summary>
	public async Task Unlike(Post post)
	{
		var user = UserStateService.User;
		if (user is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}
		var state = GetUserActionState(post.Id);
		if (state.IsLiked is false) return;
		await PostUserActionService.Unlike(post.Id, user.Id);
		state.IsLiked = false;
		state.IsBookmarked = false;
		post.Likes--;
		StateHasChanged();
	}
	
	[Parameter] [EditorRequired] public required IPostProvider PostProvider { get; set; }
	[Inject] private IPostFileResolver FileResolver { get; set; } = null!;
	[Inject] public required RenrorixUiEvents RenrorixUiEvents { get; set; }
	[Inject] public required CacheState CacheState { get; set; }
	[Inject] public required IUserStateService UserStateService { get; set; } = null!;
	[Inject] public required NavigationManager NavigationManager { get; set; } = null!;
	[Inject] public required IDialogService DialogService { get; set; } = null!;
	[Inject] public required IPostUserActionService PostUserActionService { get; set; }= null!;
	[Inject] public required IPostService PostService { get; set; }= null!;
	[Inject] public required IToastService ToastService { get; set; }= null!;
	[Inject] public required IJSRuntime JsRuntime { get; set; }= null!;

	[Parameter] public RenderFragment<Post>? PostTemplate { get; set; }
	[Parameter] public RenderFragment? NoContentTemplate { get; set; }
	[Parameter] public PostGridLayout Layout { get; set; } = PostGridLayout.Grid;
	[Parameter] public bool UseCacheState { get; set; } = true;
	[Parameter] public bool UseLinks { get; set; } = true;

	/// <summary>
	/// Keyed by post id. OnFilterChanged clears it.
	/// </summary>
	public Dictionary<int, Post> ExpandedPosts { get; set; } = [];
	
	/// <summary>
	/// Assigned only by the reference capture in the Masonry branch, so it stays null in the other
	/// layouts and IsMasonryGridLoading then returns false.
	/// </summary>
	public PostMasonryGrid PostMasonryGrid { get; set; } = null!;
	public bool IsMasonryGridLoading()
	{
		return PostMasonryGrid?.IsLoading ?? false;
	}

	/// <summary>
	/// Blocks overlapping page loads in OnBottomScroll. While true, it also hides the Load more
	/// button and the no-content template.
	/// </summary>
	public bool IsLoading { get; set; }
	/// <summary>
	/// Stays false until the first OnAfterRender. Blazor does not run that during prerendering, so
	/// the Load more button appears only once the component is interactive.
	/// </summary>
	public bool IsBrowser { get; set; }

	/// <summary>
	/// With UseCacheState, the response is looked up under the fixed key "/grid_posts", whatever
	/// the provider or filter. A cached value there is used instead of a new LoadMore call.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		IsLoading = true;
		PostProvider.FilterChanged += OnFilterChanged;
		RenrorixUiEvents.OnBottomScroll += OnBottomScroll;
		var response = UseCacheState
			? await CacheState.Get("/grid_posts", async () => await PostProvider.LoadMore())
			: await PostProvider.LoadMore();
		// Init receives the response even when it is null.
		PostProvider.Init(response);
		if (response is not null)
		{
			Posts.Append(response.Items);
		}

		await LoadUserStates(response); // Load user actions states
		IsLoading = false;
		await base.OnInitializedAsync();
	}

	protected override void OnAfterRender(bool firstRender)
	{
		IsBrowser = true;
		base.OnAfterRender(firstRender);
	}

	private string? GetPostUrl(Post post)
	{
		if (UseLinks is false) return null;
		return PostProvider.GetPostLink(post);
	}
	/// <summary>
	/// Signed-out users are redirected to auth instead of getting the playlist dialog.
	/// </summary>
	private void AddToPlaylist(int postId)
	{
		if (UserStateService.User is null)
		{
			NavigationManager.NavigateToAuth();
			return;
		}

		DialogService.AddToPlaylist(postId);
	}

	/// <summary>
	/// Returns early when there is no user or no items. Otherwise it requests the states for
	/// exactly the ids on this page through the fixed cache key "/posts_userstates", then copies
	/// each entry into UserActionsStates, replacing any existing entry with the same id.
	/// </summary>
	private async Task LoadUserStates(SearchPostsResponse? response)
	{
		var posts = response?.Items;
		var user = UserStateService.GetUser();
		if (user is null || posts is null || posts.Count == 0) return;
		async Task<Dictionary<int, UserActionsState>?> Factory()
		{
			return await PostUserActionService.GetStates(posts.Select(e => e.Id).ToList(), user.Id);
		}
		var states = await CacheState.Get("/posts_userstates", Factory);
		foreach (var state in states!)
		{
			UserActionsStates[state.Key] = state.Value;
		}
	}

	/// <summary>
	/// Picks the Mp4 file when the post has one and falls back to the Original file otherwise.
	/// </summary>
	private PostFileType GetVideoType(Post post)
	{
		if (post.Has(PostFileType.Mp4))
			return PostFileType.Mp4;
		return PostFileType.Original;
	}
	
	public Dictionary<int, UserActionsState> UserActionsStates { get; set; } = [];
	/// <summary>
	/// Creates and stores a default state on first access. Like, Unlike and the PostActions child
	/// therefore all share one mutable object per post.
	/// </summary>
	public UserActionsState GetUserActionState( int postId)
	{
		if (UserActionsStates.TryGetValue(postId, out var state)) return state;
		state = new();
		UserActionsStates[postId] = state;
		return state;
	}

	/// <summary>
	/// This is async void because it is an event handler. InvokeAsync moves the work onto the
	/// renderer's context, and the IsLoading check there turns rapid repeated scroll events into a
	/// single load. In Masonry layout no re-render is requested here, but Append still raises
	/// Posts.Changed.
	/// </summary>
	private async void OnBottomScroll()
	{
		await InvokeAsync(async () =>
		{
			if (IsLoading || !PostProvider.CanLoadMore) return;
			IsLoading = true;
			var response = await PostProvider.LoadMore();

			await LoadUserStates(response); // Load user actions states

			if (response is not null)
			{
				Posts.Append(response.Items);
			}

			IsLoading = false;
			if (Layout != PostGridLayout.Masonry)
				StateHasChanged();
		});
	}

	/// <summary>
	/// One instance lives for the component's lifetime and is passed by reference to the masonry
	/// child.
	/// </summary>
	public IPostGridPosts Posts { get; } = new PostGridPosts();
	/// <summary>
	/// Unlike OnBottomScroll, this checks neither IsLoading nor CanLoadMore. When the response is
	/// null, the old posts stay. Otherwise the list is emptied and rendered once before the new
	/// items are appended.
	/// </summary>
	private async void OnFilterChanged()
	{
		ExpandedPosts.Clear();
		var response = await PostProvider.LoadMore();
		await LoadUserStates(response); // Load user actions states
		if (response is not null)
		{
			Posts.Clear();
			StateHasChanged();
			Posts.Append(response.Items);
		}

		if (Layout != PostGridLayout.Masonry)
			StateHasChanged();
	}

	public void Dispose()
	{
		PostProvider.FilterChanged -= OnFilterChanged;
		RenrorixUiEvents.OnBottomScroll -= OnBottomScroll;
	}
	
	/// <summary>
	/// Does nothing when UseLinks is false, because GetPostUrl then returns null.
	/// </summary>
	private void NavigateToPost(Post post)
	{
		var url = GetPostUrl(post);
		if (url is null) return;
		NavigationManager.NavigateTo(url);
	}
	
	/// <summary>
	/// Returns the current URL through ModifyQuery with the cursor query key set to the number as
	/// text; for example, 42 becomes "42".
	/// </summary>
	private string CreateNewUrlWithCursor(long cursor)
	{
		return NavigationManager.ModifyQuery(query =>
		{
			query[AppQueryParameters.CursorKey] = new StringValues(cursor.ToString());
		});
	}

	/// <summary>
	/// Each sequence number is fixed to its source position, which Blazor's diffing relies on.
	/// Layout is compared for exact equality, and the outer div gets the "container" class in every
	/// layout except Wall.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", Layout == PostGridLayout.Wall ? "" : "container");
		builder.AddAttribute(2, CssScope);

		if (Layout == PostGridLayout.Grid)
		{
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "grid");
			builder.AddAttribute(5, CssScope);
			foreach (var post in Posts)
			{
				builder.OpenElement(6, "a");
				builder.AddAttribute(7, "class", "box");
				builder.AddAttribute(8, "href", GetPostUrl(post));
				// The href stays on the anchor, but a plain click runs NavigateToPost with the
				// browser's default navigation prevented.
				builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPost(post)));
				builder.AddEventPreventDefaultAttribute(10, "onclick", true);
				builder.AddAttribute(11, CssScope);
				// Keying by post id keeps each rendered tile matched to its post when the list is
				// cleared or grows.
				builder.SetKey(post.Id);

				builder.OpenElement(12, "div");
				builder.AddAttribute(13, "class", "boxInner");
				builder.AddAttribute(14, CssScope);

				builder.OpenComponent<PostPreviewImage>(15);
				builder.AddAttribute(16, "Post", post);
				builder.AddAttribute(17, "Layout", PostGridLayout.Grid);
				builder.CloseComponent();

				if (PostTemplate is not null)
					builder.AddContent(18, PostTemplate(post));

				builder.OpenComponent<PostInfo>(19);
				builder.AddAttribute(20, "Post", post);
				builder.AddAttribute(21, "IsBookmarked", GetUserActionState(post.Id).IsBookmarked);
				builder.AddAttribute(22, "IsLiked", GetUserActionState(post.Id).IsLiked);
				builder.CloseComponent();

				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();
		}

		if (Layout == PostGridLayout.Wall)
		{
			builder.OpenElement(23, "div");
			builder.AddAttribute(24, "class", "card-container");
			builder.AddAttribute(25, CssScope);
			foreach (var post in Posts)
			{
				string? style = null;
				// For example, a 1920 by 1080 post gets "aspect-ratio: auto 1920 / 1080;". If
				// either dimension is zero, style stays null and Blazor omits the attribute.
				if (post.Width > 0 && post.Height > 0)
					style = $"aspect-ratio: auto {post.Width} / {post.Height};";

				builder.OpenElement(26, "div");
				builder.AddAttribute(27, "class", "card");
				builder.AddAttribute(28, CssScope);
				builder.SetKey(post.Id);

				builder.OpenElement(29, "div");
				builder.AddAttribute(30, "class", "wall-image-container");
				builder.AddAttribute(31, CssScope);

				// Videos load nothing until played, show the preview file as their poster, and use
				// the source chosen by GetVideoType.
				if (post.Type == PostType.Video)
				{
					builder.OpenElement(32, "video");
					builder.AddAttribute(33, "controls");
					builder.AddAttribute(34, "loop");
					builder.AddAttribute(35, "class", "video");
					builder.AddAttribute(36, "preload", "none");
					builder.AddAttribute(37, "style", style);
					builder.AddAttribute(38, "poster", FileResolver.GetUrl(post, PostFileType.Preview, false));
					builder.AddAttribute(39, CssScope);
					builder.OpenElement(40, "source");
					builder.AddAttribute(41, "type", "video/mp4");
					builder.AddAttribute(42, "src", FileResolver.GetUrl(post, GetVideoType(post), false));
					builder.AddAttribute(43, CssScope);
					builder.CloseElement();
					builder.CloseElement();
				}
				else
				{
					builder.OpenElement(44, "img");
					builder.AddAttribute(45, "class", "card-img");
					builder.AddAttribute(46, "loading", "lazy");
					builder.AddAttribute(47, "style", style);
					builder.AddAttribute(48, "src", FileResolver.GetUrl(post, PostFileType.Preview, false));
					builder.AddAttribute(49, CssScope);
					builder.CloseElement();
				}

				if (PostTemplate is not null)
					builder.AddContent(50, PostTemplate(post));

				builder.OpenElement(51, "a");
				builder.AddAttribute(52, "class", "b-box-details_top-left b-link goToPost");
				builder.AddAttribute(53, "href", GetPostUrl(post));
				builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPost(post)));
				builder.AddEventPreventDefaultAttribute(55, "onclick", true);
				builder.AddAttribute(56, CssScope);
				// The scope attribute is written directly into this markup because
				// AddMarkupContent does not add attributes.
				builder.AddMarkupContent(57, "<span class=\"b-text-primary\" b-9yu2eas960>Go to post</span>");
				builder.CloseElement();

				if (post.Type == PostType.Video)
				{
					builder.OpenElement(58, "div");
					builder.AddAttribute(59, "class", "b-box-details_top-right");
					builder.AddAttribute(60, CssScope);
					builder.AddMarkupContent(61, "<span class=\"material-icons b-text-primary icon\" translate=\"no\" b-9yu2eas960>play_arrow</span>");
					// The duration label is shown only for positive durations.
					if (post.Duration > 0)
					{
						builder.OpenElement(62, "span");
						builder.AddAttribute(63, "class", "b-text-primary text");
						builder.AddAttribute(64, CssScope);
						builder.AddContent(65, post.Duration.ToDuration());
						builder.CloseElement();
					}
					builder.CloseElement();
				}

				builder.CloseElement();
				builder.AddMarkupContent(66, "\n                    ");

				builder.OpenElement(67, "div");
				builder.AddAttribute(68, "class", "p-12");
				builder.AddAttribute(69, CssScope);

				builder.OpenComponent<PostActions>(70);
				builder.AddAttribute(71, "Post", post);
				builder.AddAttribute(72, "State", GetUserActionState(post.Id));
				builder.CloseComponent();
				builder.AddMarkupContent(73, "\n                        ");

				builder.OpenElement(74, "div");
				builder.AddAttribute(75, "class", "pt-12");
				builder.AddAttribute(76, CssScope);
				builder.OpenComponent<PostPageInfo>(77);
				builder.AddAttribute(78, "Post", post);
				builder.CloseComponent();
				builder.CloseElement();

				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();
		}

		if (Layout == PostGridLayout.Masonry)
		{
			builder.OpenComponent<PostMasonryGrid>(79);
			builder.AddAttribute(80, "Posts", Posts);
			builder.AddAttribute(81, "Grid", this);
			builder.AddAttribute(82, "UseLinks", UseLinks);
			builder.AddAttribute(83, "PostProvider", PostProvider);
			// A fragment is always passed to the child, and it renders nothing when this grid has
			// no PostTemplate.
			builder.AddAttribute(84, "PostTemplate", (RenderFragment<Post>)(context => childBuilder =>
			{
				if (PostTemplate is not null)
					childBuilder.AddContent(85, PostTemplate(context));
			}));
			builder.AddComponentReferenceCapture(86, value => PostMasonryGrid = (PostMasonryGrid)value);
			builder.CloseComponent();
		}

		if (!IsLoading)
		{
			// The button calls OnBottomScroll, so it has the same IsLoading and CanLoadMore guards
			// as scrolling.
			if (IsBrowser && PostProvider.CanLoadMore && !IsMasonryGridLoading())
			{
				builder.OpenElement(87, "div");
				builder.AddAttribute(88, "class", "center-container mt-12 mb-12");
				builder.AddAttribute(89, CssScope);
				builder.OpenComponent<AppButton>(90);
				builder.AddAttribute(91, "InnerClass", "b-button_small");
				builder.AddAttribute(92, "Text", "Load more");
				builder.AddAttribute(93, "Click", EventCallback.Factory.Create(this, OnBottomScroll));
				builder.CloseComponent();
				builder.CloseElement();
			}

			// The no-content template appears only after loading has finished and the list is
			// empty.
			if (Posts.Count == 0 && NoContentTemplate is not null)
				builder.AddContent(94, NoContentTemplate);
		}

		builder.CloseElement();
	}
}

/// <summary>
/// Append raises Changed after adding the items. The inherited Clear and Add raise nothing.
/// </summary>
public class PostGridPosts : List<Post>, IPostGridPosts
{
	public event Action? Changed;

	public void Append(List<Post> posts)
	{
		AddRange(posts);
		Changed?.Invoke();
	}
}

/// <summary>
/// BuildRenderTree compares for equality, so only these exact values select a layout branch.
/// </summary>
public enum PostGridLayout
{
    Grid = 1,
    Wall = 2,
    Masonry = 4
}

public interface IPostGridPosts : IList<Post>
{
    event Action Changed;

    void Append(List<Post> posts);
}
