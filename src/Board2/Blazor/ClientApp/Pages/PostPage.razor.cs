/*
 * Shows one post by its route id. OnParametersSetAsync loads the post, and for a signed-in user
 * that user's action state, through CacheState under per-post keys, and it keeps any failure in
 * Ex. BuildRenderTree then draws the SEO head data, an error panel, the loading indicator, a
 * status card for posts that aren't Ready, and the full post body for Ready posts or admins.
 * OnAfterRender records that a render has reached the browser. OnAfterRenderAsync uses that flag
 * through _reloadVideo to reload the video element when a later parameter change brings in another
 * post. Dispose clears the shared PostNavigationState.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.State;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Posts;
using Board2.Shared.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Board2.Blazor.ClientApp.Shared.Components.Comments;
using Board2.Blazor.ClientApp.Shared.Components.Playlists;
using Board2.Blazor.ClientApp;
using Board2.Blazor.ClientApp.Shared.Components.Posts;
using Core.Models;

namespace Board2.Blazor.ClientApp.Pages;

[Route("/post/{PostId:int}")]
public class PostPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Name-only attribute that ties elements to this page's scoped CSS. The markup strings below
    /// carry the same literal inline, so both must change together.
    /// </summary>
    private const string CssScope = "b-mbfxu2lubu";

    #region Injection
    
    [Inject]
    public required IPostService PostService { get; set; }

    [Inject]
    public required CacheState CacheState { get; set; } 
    
    [Inject]
    public required IPostUserActionService UserActionService { get; set; }

    [Inject]
    public required IUserStateService UserStateService { get; set; }

    [Inject]
    public required IJSRuntime JsRuntime { get; set; }

    [Inject]
    public required ClientAppSettings AppSettings { get; set; }
    
    [Inject]
    public required PostNavigationState PostNavigationState { get; set; }

    #endregion
    
    
    /// <summary>
    /// Bound from the {PostId:int} route segment, and each change runs OnParametersSetAsync again.
    /// </summary>
    [Parameter]
    public int? PostId { get; set; }

    public bool IsLoading { get; set; }
    /// <summary>
    /// Starts empty and is replaced only for a signed-in user, so a guest sees PostActions with the
    /// initial state or with the state from an earlier load.
    /// </summary>
    public UserActionsState UserActionsState { get; set; } = new();
    public Post? Post { get; set; }
    /// <summary>
    /// Holds the last load failure. A successful load is the only thing that clears it, so a
    /// missing PostId leaves an earlier error in place.
    /// </summary>
    public Exception? Ex { get; set; }
    /// <summary>
    /// Set on the first after-render, so it is false during the first load and true for loads that
    /// follow.
    /// </summary>
    public bool IsBrowser { get; set; }
    private bool _reloadVideo;

    protected override async Task OnParametersSetAsync()
    {
        // The finally block resets this flag on every path, including the early return and thrown
        // errors.
        IsLoading = true;
        
        try
        {
            if (!PostId.HasValue)
            {
                Post = null;
                return;
            }

            var postId = PostId.Value;
            // The key embeds the id, so each post is looked up on its own, e.g. post 42 uses
            // "/post/42". The lambda passed with the key is the fetch from PostService.
            var post = await CacheState.Get($"/post/{postId}", async () =>
            {
                return await PostService.Get(PostId.Value);
            });
            // A null result is turned into an exception so that it reaches the catch and shows
            // through PageError like any other failure.
            if (post is null) 
                throw new Exception("Post not found");
            
            var userId = UserStateService.GetUser()?.Id;
            if (userId is not null)
            {
                // The key is per post but not per user, e.g. "/post/42/user-state". The user id
                // goes only to the factory.
                var userState = await CacheState.Get($"/post/{postId}/user-state", async () =>
                {
                    return await UserActionService.GetState(post.Id, userId.Value);
                });
                UserActionsState = userState;
            }
            
            Post = post;
            Ex = null;

            // Once a render has reached the browser (IsBrowser), the video is reloaded after the
            // render that shows this post's source.
            _reloadVideo = IsBrowser;
        }
        catch (Exception ex)
        {
            // Post is not cleared here, so a failed load for a new id keeps the previously loaded
            // post rendered beside the error.
            Ex = ex;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Marks that a render has reached the browser, which gates the video reload of later loads.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        // Only the first render sets the flag, and nothing sets it back to false for the life of
        // the component.
        if (firstRender)
        {
            IsBrowser = true;
        }
        
        base.OnAfterRender(firstRender);
    }

    /// <summary>
    /// Reloads the video after the render that shows a newly loaded post.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The flag is cleared before the interop await, so an after-render that runs in the
        // meantime does not reload the video a second time.
        if (_reloadVideo)
        {
            _reloadVideo = false;
            await JsRuntime.ReloadVideoElement("post-video");
        }
    }

    /// <summary>
    /// The integer arguments are the render tree's sequence numbers, which tie each frame to its
    /// place in this source, so edits must keep them unique.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PostPageSeo>(0);
        builder.AddAttribute(1, "Post", Post);
        builder.CloseComponent();

        // The error panel and the loading indicator render above the post content, so an error and
        // an earlier post can show together.
        if (Ex is not null)
        {
            builder.OpenComponent<PageError>(2);
            builder.AddAttribute(3, "Exception", Ex);
            builder.CloseComponent();
        }

        builder.OpenComponent<PageLoading>(4);
        builder.AddAttribute(5, "IsLoading", IsLoading);
        builder.CloseComponent();

        // With no post loaded, only the SEO component, the error panel and the loading indicator
        // render.
        if (Post is null)
            return;

        // A post that isn't Ready gets a status card with a message for its status. For admins the
        // card appears above the post body instead of in its place.
        if (Post.Status != PostStatus.Ready)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "center-container");
            builder.AddAttribute(8, CssScope);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "b-card status-card");
            builder.AddAttribute(11, CssScope);

            switch (Post.Status)
            {
                case PostStatus.Created:
                    builder.AddMarkupContent(12, "<span class=\"status-title\" b-mbfxu2lubu>Post created and waiting to be processed</span>");
                    break;
                case PostStatus.Deleted:
                    builder.AddMarkupContent(13, "<div b-mbfxu2lubu><span class=\"status-title\" b-mbfxu2lubu>Post was deleted</span></div>");
                    break;
                case PostStatus.Error:
                    builder.AddMarkupContent(14, "<div b-mbfxu2lubu><span class=\"status-title\" b-mbfxu2lubu>A post processing error occurred</span></div>");
                    // The error text goes through AddContent, so it renders as escaped text and
                    // not as markup.
                    if (Post.Error is not null)
                    {
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "mt-8");
                        builder.AddAttribute(17, CssScope);
                        builder.OpenElement(18, "span");
                        builder.AddAttribute(19, "class", "status-title-error");
                        builder.AddAttribute(20, CssScope);
                        builder.AddContent(21, Post.Error);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    break;
                default:
                    builder.OpenElement(22, "span");
                    builder.AddAttribute(23, "class", "status-title");
                    builder.AddAttribute(24, CssScope);
                    builder.AddContent(25, "Post status: ");
                    builder.OpenElement(26, "b");
                    builder.AddAttribute(27, CssScope);
                    // The enum goes through the object overload, so it renders through its name,
                    // e.g. an unlisted status shows its member name.
                    builder.AddContent(28, Post.Status);
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // Admins see the full body for every status, e.g. a Deleted post shows the status card
        // followed by the body.
        if (Post.Status == PostStatus.Ready || UserStateService.IsAdmin())
        {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "container");
            builder.AddAttribute(31, CssScope);

            builder.OpenComponent<PostImage>(32);
            builder.AddAttribute(33, "Post", Post);
            builder.CloseComponent();
            builder.OpenComponent<PostNavigation>(65);
            builder.AddAttribute(66, "PostId", Post.Id);
            builder.CloseComponent();
            builder.AddMarkupContent(34, "\n            ");

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "content pr-8 pl-8");
            builder.AddAttribute(37, CssScope);

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "mt-8 mb-8");
            builder.AddAttribute(40, CssScope);
            builder.OpenComponent<PostActions>(41);
            builder.AddAttribute(42, "Post", Post);
            builder.AddAttribute(43, "State", UserActionsState);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(44, "\n\n                <div class=\"divider mb-12 mt-12\" b-mbfxu2lubu></div>\n                ");

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "mb-8");
            builder.AddAttribute(47, CssScope);
            builder.OpenComponent<PostPageInfo>(48);
            builder.AddAttribute(49, "Post", Post);
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(50, "\n                <div class=\"divider\" b-mbfxu2lubu></div>\n\n                ");

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "mb-16 mt-12");
            builder.AddAttribute(53, CssScope);

            builder.AddMarkupContent(54, "<h2 class=\"section-title pl-4\" b-mbfxu2lubu>Related</h2>\n                    ");
            // The Related, Comments and Playlists sections each receive only the post's id, not
            // the Post object.
            builder.OpenComponent<SuggestedPosts>(55);
            builder.AddAttribute(56, "PostId", Post.Id);
            builder.CloseComponent();
            builder.AddMarkupContent(57, "\n                    ");

            builder.AddMarkupContent(58, "<h2 class=\"section-title pl-4\" b-mbfxu2lubu>Comments</h2>\n\n                    ");
            builder.OpenComponent<AppComments<PostComment>>(59);
            builder.AddAttribute(60, "TargetId", Post.Id);
            builder.CloseComponent();
            builder.AddMarkupContent(61, "\n                    ");

            builder.AddMarkupContent(62, "<h2 class=\"section-title pl-4\" b-mbfxu2lubu>Playlists</h2>\n                    ");
            builder.OpenComponent<PostPlaylists>(63);
            builder.AddAttribute(64, "PostId", Post.Id);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Leaving the page clears the injected PostNavigationState. This is the page's only cleanup.
    /// </summary>
    public void Dispose()
    {
        PostNavigationState.Clear();
    }
}
