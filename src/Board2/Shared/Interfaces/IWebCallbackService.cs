using Board2.Shared.Models;

namespace Board2.Shared.Interfaces;

/// <summary>One-time actions sent by mail as /callback/{guid} links.</summary>
public interface IWebCallbackService
{
    Task<WebCallback?> Get(Guid guid);
    /// <summary>Carries the callback out; data holds its inputs, e.g. "Password" to restore one.</summary>
    Task Apply(Guid guid, Dictionary<string, string>? data);
}
