namespace Board2.Shared.Enums;

/// <summary>Which blocked tags a post search hides.</summary>
public enum BlacklistType
{
    /// <summary>The user's own list when signed in and not empty, else the system list.</summary>
    Replace,
    /// <summary>The system list (tag group "blacklist-default").</summary>
    System,
    /// <summary>The user's own list.</summary>
    User,
    None
}
