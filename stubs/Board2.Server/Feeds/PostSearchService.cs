// Stand-in for the Board2 back end: the post feeds (home, hot, best, liked, bookmarks, playlist, subscriptions).
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.Server.Feeds;

/// <summary>
/// Each feed builds its posts in a callback that Search runs under the store lock with the current
/// account, then pages and copies them through Feed.Page. The hot feed scores posts over one,
/// thirty or seven days, ten per like and one per view. The liked, bookmarked and playlist feeds
/// keep their list order when sorted by Latest.
/// </summary>
public class PostSearchService(Store store, Session session) : IPostSearchService
{
    public Task<SearchPostsResponse?> SearchRoot(SearchPostsRequest request) =>
        Search(request, caller => Feed.Sort(Feed.Filter(store, caller, request, store.Posts), request));

    /// <summary>The most liked and viewed posts of the period (a like counts as ten views), then the newest published in it.</summary>
    public Task<SearchPostsResponse?> SearchHot(SearchPostsRequest request, PostHotType type) => Search(request, caller =>
    {
        var from = DateTime.UtcNow.AddDays(type switch { PostHotType.Day => -1, PostHotType.Month => -30, _ => -7 });
        var score = new Dictionary<int, int>();
        foreach (var like in store.PostLikes.Where(e => e.Time >= from))
            score[like.PostId] = score.GetValueOrDefault(like.PostId) + 10;
        foreach (var view in store.PostViews.Where(e => e.Time >= from))
            score[view.PostId] = score.GetValueOrDefault(view.PostId) + 1;
        return Feed.Filter(store, caller, request, store.Posts)
            .Where(e => score.ContainsKey(e.Id) || (e.Posted ?? e.Created) >= from)
            .OrderByDescending(e => score.GetValueOrDefault(e.Id))
            .ThenByDescending(e => e.Posted ?? e.Created).ThenByDescending(e => e.Id);
    });

    public Task<SearchPostsResponse?> SearchLiked(SearchPostsRequest request, int userId) => Marked(request, store.PostLikes, userId);

    public Task<SearchPostsResponse?> SearchBookmarks(SearchPostsRequest request, int userId) => Marked(request, store.PostBookmarks, userId);

    /// <summary>The playlist's posts in its order; a private playlist only for its owner and admins.</summary>
    public Task<SearchPostsResponse?> SearchPlaylistItem(SearchPostsRequest request, int playlistId) => Search(request, caller =>
    {
        var playlist = store.Playlists.FirstOrDefault(e => e.Id == playlistId) ?? throw Session.Refuse("Playlist not found");
        if (playlist.IsPrivate && playlist.UserId != caller?.User.Id && !Feed.IsAdmin(caller))
            throw Session.Refuse("This playlist is private");
        var posts = (store.PlaylistPosts.GetValueOrDefault(playlistId) ?? []).Select(id => store.Posts.FirstOrDefault(e => e.Id == id)).OfType<Post>();
        return Feed.SortListed(Feed.Filter(store, caller, request, posts), request);
    });

    /// <summary>Posts carrying any tag of the user's active subscriptions.</summary>
    public async Task<SearchPostsResponse> SearchTagSubscriptions(SearchPostsRequest request, int userId)
    {
        session.RequireSelf(userId);
        return (await Search(request, caller =>
        {
            var tags = store.TagSubscriptions.Where(e => e.UserId == userId).Select(e => e.TagId).ToHashSet();
            var posts = store.Posts.Where(e => e.Tags?.Any(t => tags.Contains(t.Id)) == true);
            return Feed.Sort(Feed.Filter(store, caller, request, posts), request);
        }))!;
    }

    /// <summary>The posts the user liked or bookmarked, the last marked first.</summary>
    private Task<SearchPostsResponse?> Marked(SearchPostsRequest request, List<PostMark> marks, int userId) => Search(request, caller =>
    {
        var posts = marks.Where(e => e.UserId == userId).OrderByDescending(e => e.Time)
            .Select(m => store.Posts.FirstOrDefault(e => e.Id == m.PostId)).OfType<Post>();
        return Feed.SortListed(Feed.Filter(store, caller, request, posts), request);
    });

    private Task<SearchPostsResponse?> Search(SearchPostsRequest request, Func<Account?, IEnumerable<Post>> posts)
    {
        var caller = session.Account;
        lock (store.Lock)
            return Task.FromResult<SearchPostsResponse?>(Feed.Page(store, request, posts(caller)));
    }
}
