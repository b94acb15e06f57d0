namespace Board2.Shared.Enums;

public enum PostModerationFileType
{
    /// <summary>The uploaded file.</summary>
    Original,
    /// <summary>A still picture of it for lists.</summary>
    Thumbnail
}
