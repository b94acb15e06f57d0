using Board2.Shared.Models.Posts;

namespace Board2.Shared.Interfaces;

public interface IPostFileResolver
{
    /// <summary>The URL of the post's file of that type; absolute prefixes the site's address.</summary>
    string GetUrl(Post post, PostFileType type, bool absolute = false);
}
