using Board2.Shared.Enums;

namespace Board2.Shared.Models;

/// <summary>A one-time action mailed to a user as a /callback/{Guid} link.</summary>
public class WebCallback
{
    public Guid Guid { get; set; }
    public WebCallbackType Type { get; set; }
    public int UserId { get; set; }
    /// <summary>What the action needs besides the user, e.g. the new address of an email change.</summary>
    public string? Value { get; set; }
}
