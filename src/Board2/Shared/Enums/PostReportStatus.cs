namespace Board2.Shared.Enums;

/// <summary>What an admin did with a report.</summary>
public enum PostReportStatus
{
    /// <summary>Not looked at yet.</summary>
    None,
    /// <summary>The post was deleted.</summary>
    Delete,
    /// <summary>The report was unfounded.</summary>
    Reject,
    /// <summary>Left for later.</summary>
    Postpone
}
