namespace Board2.Shared.Dto.Tags;

/// <summary>The outcome of a subscribe and the subscription state after it.</summary>
public class TagSubscribeResult
{
    public TagSubscribeResultType Type { get; set; }
    public TagSubscriptionStateDto State { get; set; } = new();
}

public enum TagSubscribeResultType
{
    Success,
    /// <summary>The user holds as many subscriptions as allowed; nothing was added.</summary>
    LimitReached
}
