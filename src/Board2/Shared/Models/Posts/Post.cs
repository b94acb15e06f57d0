using Board2.Shared.Models.Files;
using Board2.Shared.Models.Tags;

namespace Board2.Shared.Models.Posts;

/// <summary>A published picture or video.</summary>
public class Post
{
    public int Id { get; set; }
    public PostType Type { get; set; }
    public PostStatus Status { get; set; }
    /// <summary>Why processing failed, when Status is Error.</summary>
    public string? Error { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    /// <summary>Length of a video in seconds; 0 for a picture.</summary>
    public double Duration { get; set; }
    public long Views { get; set; }
    public int Likes { get; set; }
    public int Comments { get; set; }
    public DateTime Created { get; set; }
    /// <summary>When it was published; null while it has not been.</summary>
    public DateTime? Posted { get; set; }
    public User? Uploader { get; set; }
    /// <summary>Null when the search did not ask for tags.</summary>
    public Tag[]? Tags { get; set; }
    /// <summary>Null when the search did not ask for post data.</summary>
    public PostData? Data { get; set; }
    /// <summary>The files the post has, one per type.</summary>
    public List<PostFile> Files { get; set; } = new();

    public bool Has(PostFileType type) => Files.Any(e => e.Type == type);

    /// <summary>The name a downloaded file gets, e.g. "post-42.mp4".</summary>
    public string GetFileName(PostFileType type)
    {
        var extension = Files.FirstOrDefault(e => e.Type == type)?.Extension?.TrimStart('.');
        return string.IsNullOrEmpty(extension) ? $"post-{Id}" : $"post-{Id}.{extension}";
    }
}

public class PostData
{
    /// <summary>Links to where the work was first published.</summary>
    public string[]? Sources { get; set; }
}
