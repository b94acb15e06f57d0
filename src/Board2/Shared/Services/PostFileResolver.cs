/*
 * Maps a post and file type to a URL: FileRoutes supplies the site-relative path, and the site
 * address goes in front only on request.
 */
using Board2.Shared.API;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Board2.Shared.Settings;

namespace Board2.Shared.Services;

/// <summary>Post file URLs are relative to the site; absolute ones start with ClientAppSettings.SiteUrl.</summary>
public class PostFileResolver : IPostFileResolver
{
    private readonly ClientAppSettings _settings;

    public PostFileResolver(ClientAppSettings settings)
    {
        _settings = settings;
    }

    public string GetUrl(Post post, PostFileType type, bool absolute = false)
    {
        var path = FileRoutes.GetPostFile(post.Id, type);
        // An empty SiteUrl keeps the path relative even when absolute is true.
        return absolute && !string.IsNullOrEmpty(_settings.SiteUrl) ? _settings.SiteUrl.TrimEnd('/') + path : path;
    }
}
