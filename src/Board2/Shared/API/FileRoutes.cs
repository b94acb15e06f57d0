using Board2.Shared.Models.Posts;

namespace Board2.Shared.API;

/// <summary>Where the server serves post files; the file resolver builds its URLs from here.</summary>
public static class FileRoutes
{
    public static string GetPostFile(int postId, PostFileType type) => $"/files/posts/{postId}/{type}";
}
