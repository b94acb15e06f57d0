// Stand-in for the Board2 back end: a post's page (the post, likes and bookmarks, suggestions); the subscriptions feed marked as viewed.
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.Server.Feeds;

public class PostService(Store store, Session session) : IPostService
{
    /// <summary>The post with its tags and data; each call on a published post counts a view.</summary>
    public Task<Post?> Get(int id)
    {
        var caller = session.Account;
        lock (store.Lock)
        {
            var post = store.Posts.FirstOrDefault(e => e.Id == id);
            if (post is null)
                return Task.FromResult<Post?>(null);
            if (Feed.IsPublished(post))
            {
                store.PostViews.Add(new PostMark(caller?.User.Id, id, DateTime.UtcNow));
                post.Views++;
            }
            return Task.FromResult<Post?>(Feed.Copy(store, post, Feed.TagCounts(store), true));
        }
    }

    public Task ChangeStatus(int postId, PostStatus status)
    {
        session.RequireAdmin();
        lock (store.Lock)
        {
            var post = Feed.FindPost(store, postId);
            post.Status = status;
            if (Feed.IsPublished(post))
                post.Posted ??= DateTime.UtcNow;
        }
        return Task.CompletedTask;
    }
}

/// <summary>Likes and bookmarks per user; unliking drops the bookmark too (as the client shows it).</summary>
public class PostUserActionService(Store store, Session session) : IPostUserActionService
{
    public Task<UserActionsState> GetState(int postId, int userId) => Run(userId, () => State(postId, userId));

    public Task<Dictionary<int, UserActionsState>> GetStates(List<int> postIds, int userId) =>
        Run(userId, () => postIds.Distinct().ToDictionary(e => e, e => State(e, userId)));

    public Task<UserActionsState> Like(int postId, int userId) => Run(userId, () =>
    {
        Mark(store.PostLikes, postId, userId, true);
        return State(postId, userId);
    });

    public Task Unlike(int postId, int userId)
    {
        Run(userId, () =>
        {
            Mark(store.PostLikes, postId, userId, false);
            Mark(store.PostBookmarks, postId, userId, false);
            return 0;
        });
        return Task.CompletedTask;
    }

    public Task<UserActionsState> Bookmark(int postId, int userId) => Run(userId, () =>
    {
        Mark(store.PostBookmarks, postId, userId, true);
        return State(postId, userId);
    });

    public Task<UserActionsState> UnBookmark(int postId, int userId) => Run(userId, () =>
    {
        Mark(store.PostBookmarks, postId, userId, false);
        return State(postId, userId);
    });

    private UserActionsState State(int postId, int userId) => new()
    {
        IsLiked = store.PostLikes.Any(e => e.PostId == postId && e.UserId == userId),
        IsBookmarked = store.PostBookmarks.Any(e => e.PostId == postId && e.UserId == userId)
    };

    /// <summary>Sets or clears the user's mark on the post, keeping Post.Likes the count of its likes.</summary>
    private void Mark(List<PostMark> marks, int postId, int userId, bool set)
    {
        var post = Feed.FindPost(store, postId);
        if (set && !marks.Any(e => e.PostId == postId && e.UserId == userId))
            marks.Add(new PostMark(userId, postId, DateTime.UtcNow));
        else if (!set)
            marks.RemoveAll(e => e.PostId == postId && e.UserId == userId);
        post.Likes = store.PostLikes.Count(e => e.PostId == postId);
    }

    private Task<T> Run<T>(int userId, Func<T> action)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            return Task.FromResult(action());
    }
}

public class PostSuggestionsService(Store store, Session session) : IPostSuggestionsService
{
    /// <summary>Up to 30 published posts sharing the most tags with the post, outside the caller's blacklist.</summary>
    public Task<List<Post>> Get(int postId)
    {
        var caller = session.Account;
        lock (store.Lock)
        {
            var tags = (Feed.FindPost(store, postId).Tags ?? []).Select(e => e.Id).ToHashSet();
            var blocked = Feed.Blocked(store, caller, BlacklistType.Replace);
            var counts = Feed.TagCounts(store);
            return Task.FromResult(store.Posts
                .Where(e => e.Id != postId && Feed.IsPublished(e) && e.Tags?.Any(t => blocked.Contains(t.Id)) != true)
                .Select(e => (Post: e, Shared: e.Tags?.Count(t => tags.Contains(t.Id)) ?? 0))
                .Where(e => e.Shared > 0)
                .OrderByDescending(e => e.Shared).ThenByDescending(e => e.Post.Likes).ThenByDescending(e => e.Post.Id)
                .Take(30).Select(e => Feed.Copy(store, e.Post, counts, false)).ToList());
        }
    }
}

public class UserFeedService(Session session) : IUserFeedService
{
    /// <summary>Nothing reads when the feed was viewed, so nothing is kept.</summary>
    public Task MarkSubscriptionsAsViewed(int userId)
    {
        session.RequireSelf(userId);
        return Task.CompletedTask;
    }
}
