namespace Board2.Shared.Models.Tags;

/// <summary>A user's subscription to a tag's new posts.</summary>
public class TagSubscription
{
    public int UserId { get; set; }
    public int TagId { get; set; }
    public Tag Tag { get; set; } = null!;
}
