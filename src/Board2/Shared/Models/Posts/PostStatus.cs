namespace Board2.Shared.Models.Posts;

/// <summary>
/// A post's state. The values are flags so a search can ask for several at once
/// (e.g. Normal | Summary: posts that match either).
/// </summary>
[Flags]
public enum PostStatus
{
    /// <summary>Uploaded, waiting to be processed.</summary>
    Created = 1,
    /// <summary>Listed in the feeds.</summary>
    Normal = 2,
    /// <summary>Listed in the summaries (hot, best).</summary>
    Summary = 4,
    /// <summary>Processed and published: listed everywhere and open to everyone.</summary>
    Ready = Normal | Summary,
    /// <summary>Same as Ready; the name the admin status filter shows.</summary>
    Posted = Ready,
    Deleted = 8,
    /// <summary>Processing failed; the post's Error says why.</summary>
    Error = 16
}
