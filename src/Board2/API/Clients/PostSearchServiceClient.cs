/*
 * Forwards the post search variants (root, hot, liked, bookmarks, playlist items, tag
 * subscriptions) to api/PostSearchService/{method}. Each sends the SearchPostsRequest first and
 * any extra key second.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;

namespace Board2.API.Clients;

public class PostSearchServiceClient : ServiceClient<IPostSearchService>, IPostSearchService
{
    public PostSearchServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// An empty body returns null, which the nullable result type allows.
    /// </summary>
    public Task<SearchPostsResponse?> SearchRoot(SearchPostsRequest request) => Call<SearchPostsResponse?>(nameof(SearchRoot), request);
    public Task<SearchPostsResponse?> SearchHot(SearchPostsRequest request, PostHotType type) => Call<SearchPostsResponse?>(nameof(SearchHot), request, type);
    public Task<SearchPostsResponse?> SearchLiked(SearchPostsRequest request, int userId) => Call<SearchPostsResponse?>(nameof(SearchLiked), request, userId);
    public Task<SearchPostsResponse?> SearchBookmarks(SearchPostsRequest request, int userId) => Call<SearchPostsResponse?>(nameof(SearchBookmarks), request, userId);
    public Task<SearchPostsResponse?> SearchPlaylistItem(SearchPostsRequest request, int playlistId) => Call<SearchPostsResponse?>(nameof(SearchPlaylistItem), request, playlistId);
    /// <summary>
    /// Unlike the others, this result is declared non-null, but an empty body still comes back as
    /// null through Call's default.
    /// </summary>
    public Task<SearchPostsResponse> SearchTagSubscriptions(SearchPostsRequest request, int userId) => Call<SearchPostsResponse>(nameof(SearchTagSubscriptions), request, userId);
}
