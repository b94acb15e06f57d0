namespace Board2.Shared.Enums;

/// <summary>Where an upload is in moderation; the number goes into links ("pmSort=").</summary>
public enum PostModerationStatus
{
    /// <summary>Waiting for votes; new uploads start here.</summary>
    Pending,
    /// <summary>Became a post.</summary>
    Approved,
    Rejected,
    /// <summary>Only as a filter: every status.</summary>
    All
}
