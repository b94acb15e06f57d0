// Stand-in for the Board2 back end: comments on posts and on playlists, threaded by the comment they answer.
using Board2.Shared.Dto.Comments;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Core.Models.Range;

namespace Board2.Server.Feeds;

/// <summary>One service for both kinds: T tells the target (a post or a playlist), whose Comments count is kept.</summary>
public class CommentService<T>(Store store, Session session) : ICommentService<T> where T : Comment, new()
{
    private static readonly bool OnPlaylist = typeof(T) == typeof(PlaylistComment);

    /// <summary>The newest first; the answers to parentId, or the comments answering none when it is null.</summary>
    public Task<RangeResponse<T>> List(CommentsRangeRequest request, int? targetId, int? parentId)
    {
        lock (store.Lock)
        {
            var page = store.Comments.OfType<T>()
                .Where(e => (targetId is null || e.TargetId == targetId) && e.ParentId == parentId)
                .OrderByDescending(e => e.Created).ThenByDescending(e => e.Id).Page(request);
            return Task.FromResult(new RangeResponse<T> { Items = page.Items.Select(Copy).ToList(), Cursor = page.Cursor });
        }
    }

    public Task Add(int targetId, int? parentId, int userId, string text)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var exists = OnPlaylist ? store.Playlists.Any(e => e.Id == targetId) : store.Posts.Any(e => e.Id == targetId && Feed.IsPublished(e));
            if (!exists)
                throw Session.Refuse(OnPlaylist ? "Playlist not found" : "Post not found");
            if (parentId is not null && !store.Comments.OfType<T>().Any(e => e.Id == parentId && e.TargetId == targetId))
                throw Session.Refuse("Comment not found");
            store.Comments.Add(new T { Id = store.NextId(), TargetId = targetId, ParentId = parentId, UserId = userId, Content = text, Created = DateTime.UtcNow });
            Recount(targetId);
        }
        return Task.CompletedTask;
    }

    /// <summary>A user likes a comment once.</summary>
    public Task<int?> Like(int commentId, int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var comment = Find(commentId);
            if (!store.CommentLikes.TryGetValue(commentId, out var users))
                store.CommentLikes[commentId] = users = new HashSet<int>();
            users.Add(userId);
            comment.Likes = users.Count;
            return Task.FromResult<int?>(comment.Likes);
        }
    }

    /// <summary>Its author or an admin deletes a comment, with the answers to it.</summary>
    public Task Delete(int commentId)
    {
        var caller = session.RequireUser();
        lock (store.Lock)
        {
            var comment = Find(commentId);
            if (comment.UserId != caller.User.Id && !Feed.IsAdmin(caller))
                throw Session.Refuse("Access denied");
            var removed = new HashSet<int> { commentId };
            while (store.Comments.OfType<T>().FirstOrDefault(e => e.ParentId is { } parent && removed.Contains(parent) && !removed.Contains(e.Id)) is { } answer)
                removed.Add(answer.Id);
            store.Comments.RemoveAll(e => e is T && removed.Contains(e.Id));
            foreach (var id in removed)
                store.CommentLikes.Remove(id);
            Recount(comment.TargetId);
        }
        return Task.CompletedTask;
    }

    private T Find(int commentId) => store.Comments.OfType<T>().FirstOrDefault(e => e.Id == commentId) ?? throw Session.Refuse("Comment not found");

    private T Copy(T comment) => new()
    {
        Id = comment.Id, TargetId = comment.TargetId, ParentId = comment.ParentId, UserId = comment.UserId,
        User = Feed.UserOf(store, comment.UserId), Content = comment.Content, Created = comment.Created, Likes = comment.Likes
    };

    private void Recount(int targetId)
    {
        var count = store.Comments.OfType<T>().Count(e => e.TargetId == targetId);
        if (OnPlaylist && store.Playlists.FirstOrDefault(e => e.Id == targetId) is { } playlist)
            playlist.Comments = count;
        else if (!OnPlaylist && store.Posts.FirstOrDefault(e => e.Id == targetId) is { } post)
            post.Comments = count;
    }
}
