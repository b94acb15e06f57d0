using Board2.Shared.Enums;

namespace Board2.Shared.Models.Posts;

/// <summary>A complaint about a post.</summary>
public class PostReport
{
    public int Id { get; set; }
    public int PostId { get; set; }
    public Post? Post { get; set; }
    /// <summary>Null for a guest.</summary>
    public int? UserId { get; set; }
    public User? User { get; set; }
    public string Message { get; set; } = "";
    public DateTime Created { get; set; }
    public PostReportStatus Status { get; set; }
    /// <summary>How many reports the post has in all.</summary>
    public int TotalReports { get; set; }
}
