using Board2.Shared.Enums;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;

namespace Board2.Shared.Extensions;

public static class PostModerationExtensions
{
    /// <summary>
    /// Where the server serves the entry's file: "/files/moderation/{id}/{type}" from the site's
    /// root, or without the leading "/" (relative to the page's base) when fromRoot is false.
    /// </summary>
    public static string GetFilePath(this PostModeration item, PostModerationFileType type, bool fromRoot)
    {
        var path = $"files/moderation/{item.Id}/{type}";
        return fromRoot ? "/" + path : path;
    }

    /// <summary>E.g. "Image 1920x1080" or "Video 1280x720 1:05".</summary>
    public static string GetMediaInfoAsString(this PostModeration item)
    {
        var info = $"{item.Type} {item.Width}x{item.Height}";
        return item.Type == PostType.Video && item.Duration > 0 ? $"{info} {item.Duration.ToDuration()}" : info;
    }
}
