// Stand-in for the Board2 back end: the data of the feeds, tags, comments and reports area.
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;

namespace Board2.Server;

/// <summary>A user's like or bookmark of a post, or a view of it (UserId null for a guest), with its time.</summary>
public record PostMark(int? UserId, int PostId, DateTime Time);

public partial class Store
{
    public List<PostMark> PostLikes { get; } = new();
    public List<PostMark> PostBookmarks { get; } = new();
    public List<PostMark> PostViews { get; } = new();
    public List<TagSubscription> TagSubscriptions { get; } = new();
    /// <summary>Post and playlist comments; the comment's type tells its target.</summary>
    public List<Comment> Comments { get; } = new();
    /// <summary>Comment id → ids of the users who liked it.</summary>
    public Dictionary<int, HashSet<int>> CommentLikes { get; } = new();
    /// <summary>Reports as sent; Post, User and TotalReports are filled when listed.</summary>
    public List<PostReport> PostReports { get; } = new();
}
