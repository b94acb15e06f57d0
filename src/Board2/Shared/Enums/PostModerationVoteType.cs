namespace Board2.Shared.Enums;

/// <summary>A vote, valued as it counts: up +1, down -1.</summary>
public enum PostModerationVoteType
{
    Down = -1,
    Up = 1
}
