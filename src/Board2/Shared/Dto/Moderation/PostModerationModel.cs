using Board2.Shared.Models.Moderation;

namespace Board2.Shared.Dto.Moderation;

/// <summary>A moderation entry with its neighbours in the pending list; null where there is none.</summary>
public class PostModerationModel
{
    public PostModeration Current { get; set; } = null!;
    public PostModeration? Prev { get; set; }
    public PostModeration? Next { get; set; }
}
