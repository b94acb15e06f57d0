namespace Board2.Shared.Dto.Tags;

/// <summary>Whether the user is subscribed to a tag, and whether that subscription brings posts.</summary>
public class TagSubscriptionStateDto
{
    public bool IsSubscribed { get; set; }
    public bool IsSubscriptionActive { get; set; }

    /// <summary>Not subscribed.</summary>
    public static TagSubscriptionStateDto Empty => new();
}
