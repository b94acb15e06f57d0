using Board2.Shared.Models.Posts;

namespace Board2.Shared.Models.Files;

/// <summary>One file of a post.</summary>
public class PostFile
{
    public PostFileType Type { get; set; }
    /// <summary>The file's extension without the dot, e.g. "mp4".</summary>
    public string Extension { get; set; } = "";
}
