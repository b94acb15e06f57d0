using Board2.Shared.Enums;

namespace Board2.Shared.Models.Moderation;

/// <summary>A user's vote on a moderation entry.</summary>
public class PostModerationVote
{
    public int PostModerationId { get; set; }
    public int UserId { get; set; }
    public User User { get; set; } = null!;
    public PostModerationVoteType Type { get; set; }
}
