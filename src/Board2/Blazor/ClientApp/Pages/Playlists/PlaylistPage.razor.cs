/*
 * Routed page for a single playlist, reached as /playlist/{id-slug}/{sub page}.
 * OnParametersSetAsync takes the number before the first dash, loads the playlist through the
 * cache, enforces private access and reads whether the current user liked it, leaving the outcome
 * in Model, Ex and the flags. BuildRenderTree turns that state into a loading view, an error, or a
 * header card with edit or follow and like buttons plus tabs. Below the card it adds the posts,
 * comments or followers component chosen from UrlData. Like and UnLike change the like relation on
 * the server, then update IsLiked and the like count locally and send an analytics event.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Models;
using Board2.Blazor.ClientApp.Pages.Playlists.Components;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Comments;
using Core.Models.Range;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Files;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.UserRelations;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls.Models;
using Board2.Shared.Interfaces.UI;

namespace Board2.Blazor.ClientApp.Pages.Playlists
{
    [Route("/playlist/{PlaylistIdStr}/{urlData?}")]
    public class PlaylistPage : ComponentBase
    {
        /// <summary>
        /// Scope attribute added to each element this class emits so the page's isolated CSS rules
        /// apply to it; the inline markup in the subtitle carries the same attribute in its string.
        /// </summary>
        private const string CssScope = "b-o294p0jbls";

        /// <summary>
        /// Route segment such as 75-slug; only the part before the first dash is parsed as the id.
        /// </summary>
        [Parameter] public string? PlaylistIdStr { get; set; }
        /// <summary>
        /// Optional second route segment naming the sub page, read by GetCurrentLocation.
        /// </summary>
        [Parameter] public string? UrlData { get; set; }

        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IPlaylistService PlaylistService { get; set; }
        [Inject] public required CacheState Cache { get; set; }
        [Inject] public required NavigationManager NavigationManager { get; set; }
        [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
        [Inject] public required IToastService ToastService { get; set; }
        [Inject] public required IPostFileResolver PostFileResolver { get; set; }
        [Inject] public required IClientAnalytics ClientAnalytics { get; set; }

        public Playlist? Model { get; set; } = null;
        public bool IsLoading { get; set; } = false;
        public bool CanEdit { get; set; } = false;
        public Exception? Ex { get; set; } = null;
        /// <summary>
        /// Shown when loading ends with neither a Model nor an Ex, and always without a reload
        /// option.
        /// </summary>
        public Exception NotFoundEx { get; set; } = new Exception("Playlist not found");
        /// <summary>
        /// Turned off only when access to a private playlist is refused.
        /// </summary>
        public bool CanReloadPage { get; set; } = true;
        /// <summary>
        /// Set only after the playlist loaded and passed the private check; LikeCore and the sub
        /// page components do nothing without it.
        /// </summary>
        public int? PlaylistId { get; set; } = null;
        public bool IsLiked { get; set; } = false;

        private async Task Like()
        {
            await LikeCore(isLike: true);

            // IsLiked stays false when no like was saved, e.g. for a guest sent to sign in.
            if (Model != null && IsLiked)
                await ClientAnalytics.TrackEvent("playlist_like", ClientAnalyticsEventCategories.Playlist, new Dictionary<string, object?>
                {
                    { "playlist_id", Model.Id }
                });
        }

        /// <summary>
        /// The unlike event is sent whenever Model is set; IsLiked is not checked here.
        /// </summary>
        private async Task UnLike()
        {
            await LikeCore(isLike: false);

            if (Model != null)
                await ClientAnalytics.TrackEvent("playlist_unlike", ClientAnalyticsEventCategories.Playlist, new Dictionary<string, object?>
                {
                    { "playlist_id", Model.Id }
                });
        }

        /// <summary>
        /// Shared by Like and UnLike. It does nothing before PlaylistId is set and sends guests to
        /// sign in. Otherwise it adds or removes the like on the server and mirrors the change
        /// locally without reloading the playlist.
        /// </summary>
        private async Task LikeCore(bool isLike)
        {
            if (!PlaylistId.HasValue)
                return;

            var currentUser = UserStateService.GetUser();
            if (currentUser == null)
            {
                NavigationManager.NavigateToAuth();
                return;
            }

            #region Server call

            // A new scope gives the relation service its own lifetime, and the scope is disposed
            // as soon as the call completes.
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var playlistLikeService = scope.ServiceProvider.GetRequiredService<IUserRelationService<PlaylistLike>>();

                if (isLike)
                    await playlistLikeService.Add(PlaylistId.Value, currentUser.Id);
                else
                    await playlistLikeService.Remove(PlaylistId.Value, currentUser.Id);
            }

            #endregion

            #region Update Ui

            // Reached only after Add or Remove returned; if either throws, the exception leaves
            // this method and the flag and count keep their old values.
            IsLiked = isLike;
            if (Model != null)
            {
                // Example: Likes 4 becomes 5 after a like and goes back to 4 after an unlike; the
                // header shows the number only while it is above zero.
                if (isLike)
                    Model.Likes += 1;
                else
                    Model.Likes -= 1;
            }

            #endregion
        }

        /// <summary>
        /// Returns an inline style in the format <code>background-image: url("link")</code>
        /// </summary>
        private string? GetPlaylistImageBackground()
        {
            var link = GetPlaylistImage();

            // Returns null rather than an empty url() rule when there is no image.
            if (string.IsNullOrWhiteSpace(link))
                return null;

            return $"background-image: url(\"{link}\")";
        }

        /// <summary>
        /// Uses the preview of the playlist's last post and prefers the big preview over the medium
        /// one. Returns null when there is no Model, no last post, or neither preview file.
        /// </summary>
        private string? GetPlaylistImage()
        {
            if (Model == null)
                return null;

            var lastPost = Model.LastPost;
            if (lastPost == null)
                return null;

            if (lastPost.Has(PostFileType.PreviewImageBig))
                return PostFileResolver.GetUrl(lastPost, PostFileType.PreviewImageBig);

            if (lastPost.Has(PostFileType.PreviewImageMedium))
                return PostFileResolver.GetUrl(lastPost, PostFileType.PreviewImageMedium);

            return null;
        }

        /// <summary>
        /// Assigned before loading starts, so a failed load for a given route value is not retried
        /// on a later parameter change with the same value.
        /// </summary>
        private string? _loadedIdStr;

        /// <summary>
        /// Any early return leaves Model null, which the renderer turns into the not-found error;
        /// thrown exceptions land in Ex and win over that. Runs again when the route moves to
        /// another playlist; a change of the sub page alone keeps what was loaded.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // While no value has been stored, every call loads, so a null route value is checked
            // again each time.
            if (_loadedIdStr is not null && _loadedIdStr == PlaylistIdStr)
                return;

            _loadedIdStr = PlaylistIdStr;
            // Clears all state from the previous playlist so its model, rights and like state
            // cannot show on the new one.
            Model = null;
            Ex = null;
            PlaylistId = null;
            CanEdit = false;
            IsLiked = false;
            CanReloadPage = true;
            // The renderer shows PageLoading while the awaits below are pending; the finally block
            // clears the flag on every path, including the early returns.
            IsLoading = true;

            try
            {
                if (PlaylistIdStr == null)
                    return;

                // Example: "75-my-list" yields "75"; "abc" fails to parse, Model stays null and
                // the page shows not found.
                var idPart = PlaylistIdStr.Split("-")[0]; // 75-slug
                if (!int.TryParse(idPart, out int id))
                    return;

                var currentUser = UserStateService.User;

                #region Model

                // Cached per id.
                Model = await Cache.Get($"/playlist/{id}", async () => await PlaylistService.Get(id, currentUser?.Id));
                // Ends as not found, with CanEdit false and PlaylistId null.
                if (Model == null)
                    return;

                #endregion

                #region Can edit

                // Guests keep CanEdit false, so they get the follow button instead of Edit.
                if (currentUser != null)
                    CanEdit = Model.UserId == currentUser.Id;

                #endregion

                #region Private check

                // Admins and the owner pass. Anyone else, guests included, hits the throw, which
                // the outer catch stores in Ex. Model stays set, but Ex is what renders.
                if (Model.IsPrivate && !UserStateService.IsAdmin())
                {
                    if (currentUser == null || currentUser.Id != Model.UserId)
                    {
                        CanReloadPage = false;
                        throw new Exception("This playlist is private, you have no access");
                    }
                }

                #endregion

                // Assigned only after the private check passed, so a refused viewer gets no sub
                // page content and no working like button.
                PlaylistId = id;

                #region IsLiked
                // Inner try: a failure here is only logged, IsLiked stays false and the page still
                // renders.
                try
                {
                    if (currentUser != null)
                    {
                        using (var scope = ServiceScopeFactory.CreateScope())
                        {
                            var playlistLikeService = scope.ServiceProvider.GetRequiredService<IUserRelationService<PlaylistLike>>();
                            // Also cached per id, as the playlist entry.
                            IsLiked = await Cache.Get($"/playlist_IsLiked/{id}", async () => await playlistLikeService.Exists(id, currentUser.Id));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{nameof(PlaylistPage)}->{nameof(OnParametersSetAsync)}->get_playlist_like : {ex.Message}");
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure above, including the private refusal, becomes the error that
                // BuildRenderTree shows.
                Ex = ex;
                Console.WriteLine($"{nameof(PlaylistPage)}->{nameof(OnParametersSetAsync)} : {ex.Message}");
            }
            finally
            {
                IsLoading = false;
            }

            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Tab labels carry counts: posts show theirs whenever Model is loaded, even "(0)", while
        /// comments and followers show theirs only above zero. Example: Items 12 and Comments 0
        /// give "Posts (12)" and "Comments". Links are built from the raw PlaylistIdStr, so the
        /// slug is kept.
        /// </summary>
        public List<AppTabsItem> GetNavLinks()
        {
            var postsCountText = Model != null ? $" ({Model.Items})" : "";
            var commentsCountText = Model != null && Model.Comments > 0 ? $" ({Model.Comments})" : "";
            var followersCountText = Model != null && Model.Followers > 0 ? $" ({Model.Followers})" : "";

            return new List<AppTabsItem>
            {
                new($"Posts{postsCountText}", $"/playlist/{PlaylistIdStr}"),
                new($"Comments{commentsCountText}", $"/playlist/{PlaylistIdStr}/comments"),
                new($"Followers{followersCountText}", $"/playlist/{PlaylistIdStr}/followers"),
            };
        }

        /// <summary>
        /// Location is a sub page of PlaylistPage, e.g. /playlist/3/comments - Comments is the location
        /// </summary>
        public PlaylistPageLocation GetCurrentLocation()
        {
            // The match ignores case; a missing or unknown sub page falls back to Posts.
            switch (UrlData?.ToLower())
            {
                case "comments":
                    return PlaylistPageLocation.Comments;
                case "followers":
                    return PlaylistPageLocation.Followers;
                default:
                    return PlaylistPageLocation.Posts;
            }
        }

        private void Edit()
        {
            if (Model == null)
                return;

            // The edit link uses Model.Id alone, without the slug.
            NavigationManager.NavigateTo($"/playlist/{Model.Id}/edit");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Order matters: loading comes first, then a stored exception, then not found. A
            // private refusal leaves Model set, so Ex must be checked before Model for its message
            // to show.
            if (IsLoading)
            {
                builder.OpenComponent<PageLoading>(0);
                builder.CloseComponent();
                return;
            }

            if (Ex != null)
            {
                builder.OpenComponent<PageError>(1);
                builder.AddAttribute(2, "Exception", Ex);
                builder.AddAttribute(3, "CanReloadPage", CanReloadPage);
                builder.CloseComponent();
                return;
            }

            if (Model == null)
            {
                builder.OpenComponent<PageError>(4);
                builder.AddAttribute(5, "Exception", NotFoundEx);
                builder.AddAttribute(6, "CanReloadPage", false);
                builder.CloseComponent();
                return;
            }

            #region Seo

            // The canonical URL drops the slug and the sub page, so every variant of the route
            // points at one address.
            var canonical = $"/playlist/{Model.Id}";
            builder.OpenComponent<SeoBase>(7);
            builder.AddAttribute(8, "Canonical", canonical);
            builder.AddAttribute(9, "Title", Model.Title);
            builder.AddAttribute(10, "Description", Model.Description);
            builder.AddAttribute(11, "Img", GetPlaylistImage());
            builder.CloseComponent();

            #endregion

            #region Header

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "center-container");
            builder.AddAttribute(14, CssScope);
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "container-600");
            builder.AddAttribute(17, CssScope);

            builder.OpenComponent<ImageCard>(18);
            builder.AddAttribute(19, "User", Model.User);
            builder.AddAttribute(20, "BackgroundImageRatio", 40);
            builder.AddAttribute(21, "BackgroundImage", GetPlaylistImage());
            builder.AddAttribute(22, "Actions", (RenderFragment)(actionsBuilder =>
            {
                // The owner sees Edit; everyone else, guests included, gets the follow button.
                if (CanEdit)
                {
                    actionsBuilder.OpenComponent<AppButton>(23);
                    actionsBuilder.AddAttribute(24, "Style", AppButtonStyle.Secondary);
                    actionsBuilder.AddAttribute(25, "Text", "Edit");
                    actionsBuilder.AddAttribute(26, "Click", EventCallback.Factory.Create(this, Edit));
                    actionsBuilder.CloseComponent();
                }
                else
                {
                    actionsBuilder.OpenComponent<FollowButton<PlaylistFollow>>(27);
                    actionsBuilder.AddAttribute(28, "TargetId", Model.Id);
                    actionsBuilder.CloseComponent();
                }

                // With zero likes the chip gets a null title instead of "0".
                var likes = Model.Likes > 0 ? Model.Likes.ToString() : null;
                // The filled icon calls UnLike and the outline icon calls Like, so each click
                // flips the state that IsLiked holds.
                if (IsLiked)
                {
                    actionsBuilder.OpenComponent<AppChipButton>(29);
                    actionsBuilder.AddAttribute(30, "Icon", "favorite");
                    actionsBuilder.AddAttribute(31, "Title", likes);
                    actionsBuilder.AddAttribute(32, "CssClass", "mr-12");
                    actionsBuilder.AddAttribute(33, "Click", EventCallback.Factory.Create(this, UnLike));
                    actionsBuilder.CloseComponent();
                }
                else
                {
                    actionsBuilder.OpenComponent<AppChipButton>(34);
                    actionsBuilder.AddAttribute(35, "Icon", "favorite_border");
                    actionsBuilder.AddAttribute(36, "Title", likes);
                    actionsBuilder.AddAttribute(37, "CssClass", "mr-12");
                    actionsBuilder.AddAttribute(38, "Click", EventCallback.Factory.Create(this, Like));
                    actionsBuilder.CloseComponent();
                }
            }));
            builder.AddAttribute(39, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(40, Model.Title);
            }));
            builder.AddAttribute(41, "SubTitle", (RenderFragment)(subTitleBuilder =>
            {
                subTitleBuilder.AddContent(42, "By ");
                // This markup string skips AddAttribute, so it carries the scope attribute inside
                // the string itself.
                subTitleBuilder.AddMarkupContent(43, "<span class=\"b-text-primary\" b-o294p0jbls>@</span>");
                subTitleBuilder.OpenElement(44, "a");
                subTitleBuilder.AddAttribute(45, "class", "b-text-primary");
                subTitleBuilder.AddAttribute(46, "href", UrlHelper.GetUrl(Model.User));
                subTitleBuilder.AddAttribute(47, CssScope);
                subTitleBuilder.AddContent(48, Model.User.DisplayName);
                subTitleBuilder.CloseElement();
            }));
            builder.AddAttribute(49, "Description", (RenderFragment)(descriptionBuilder =>
            {
                // No wrapper div is emitted when the description is empty or only whitespace.
                if (!string.IsNullOrWhiteSpace(Model.Description))
                {
                    descriptionBuilder.OpenElement(50, "div");
                    descriptionBuilder.AddAttribute(51, "class", "mb-8");
                    descriptionBuilder.AddAttribute(52, CssScope);
                    descriptionBuilder.AddContent(53, Model.Description);
                    descriptionBuilder.CloseElement();
                }
            }));
            builder.AddAttribute(54, "BottomActions", (RenderFragment)(bottomActionsBuilder =>
            {
                bottomActionsBuilder.OpenComponent<AppTabs>(55);
                bottomActionsBuilder.AddAttribute(56, "Tabs", GetNavLinks());
                bottomActionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            #endregion

            #region Location

            // Each sub component below is added only while PlaylistId has a value; an unknown
            // UrlData has already fallen back to Posts.
            var location = GetCurrentLocation();

            if (location == PlaylistPageLocation.Posts && PlaylistId.HasValue)
            {
                builder.OpenComponent<PlaylistPosts>(57);
                builder.AddAttribute(58, "PlaylistId", PlaylistId.Value);
                builder.CloseComponent();
            }

            if (location == PlaylistPageLocation.Comments && PlaylistId.HasValue)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "center-container");
                builder.AddAttribute(61, CssScope);
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "container-600 mt-8");
                builder.AddAttribute(64, CssScope);
                builder.OpenComponent<AppComments<PlaylistComment>>(65);
                builder.AddAttribute(66, "TargetId", PlaylistId.Value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (location == PlaylistPageLocation.Followers && PlaylistId.HasValue)
            {
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "center-container");
                builder.AddAttribute(69, CssScope);
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "container-600 mt-8");
                builder.AddAttribute(72, CssScope);
                builder.OpenComponent<PlaylistFollowers>(73);
                builder.AddAttribute(74, "PlaylistId", PlaylistId.Value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            #endregion
        }
    }
}
