/*
 * Pages of posts for one SearchPostsRequest in different scopes: all posts, hot posts over a
 * PostHotType period, a user's likes or bookmarks, a playlist's items, or a user's tag
 * subscriptions.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;

namespace Board2.Shared.Interfaces;

public interface IPostSearchService
{
    Task<SearchPostsResponse?> SearchRoot(SearchPostsRequest request);
    Task<SearchPostsResponse?> SearchHot(SearchPostsRequest request, PostHotType type);
    Task<SearchPostsResponse?> SearchLiked(SearchPostsRequest request, int userId);
    Task<SearchPostsResponse?> SearchBookmarks(SearchPostsRequest request, int userId);
    Task<SearchPostsResponse?> SearchPlaylistItem(SearchPostsRequest request, int playlistId);
    /// <summary>
    /// Unlike the other searches, this one's result is not nullable.
    /// </summary>
    Task<SearchPostsResponse> SearchTagSubscriptions(SearchPostsRequest request, int userId);
}
