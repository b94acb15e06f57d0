namespace Board2.Shared.Models.Comments;

/// <summary>A comment on a target (a post, a playlist); ParentId is the comment it answers.</summary>
public abstract class Comment
{
    public int Id { get; set; }
    public int TargetId { get; set; }
    public int? ParentId { get; set; }
    public int UserId { get; set; }
    public User User { get; set; } = null!;
    public string Content { get; set; } = "";
    public DateTime Created { get; set; }
    public int Likes { get; set; }
}

public class PostComment : Comment;

public class PlaylistComment : Comment;
