using Board2.Shared.Enums;
using Board2.Shared.Models.Posts;

namespace Board2.Shared.Models.Moderation;

/// <summary>An upload waiting for the community's votes before it becomes a post.</summary>
public class PostModeration
{
    public int Id { get; set; }
    public PostModerationStatus Status { get; set; }
    /// <summary>The post it became; set once approved.</summary>
    public int? PostId { get; set; }
    /// <summary>Why it was rejected or failed.</summary>
    public string? Error { get; set; }
    public User Author { get; set; } = null!;
    public PostType Type { get; set; }
    public string[]? Tags { get; set; }
    public string[]? Sources { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    /// <summary>Length of a video in seconds; 0 for a picture.</summary>
    public double Duration { get; set; }
    public int VotesUp { get; set; }
    public int VotesDown { get; set; }
}
