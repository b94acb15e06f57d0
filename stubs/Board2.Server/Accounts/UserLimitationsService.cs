// Stand-in for the Board2 back end: how many tags a user may include in a search and block (IUserLimitationsService).
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.Server.Accounts;

public class UserLimitationsService(Store store) : IUserLimitationsService
{
    /// <summary>A guest may include 3 tags and keeps no blacklist; a user 5 and 30.</summary>
    public static UserLimitationsStrict For(User? user) => user is null
        ? new() { MaxIncludeTags = 3, MaxBlockTags = 0 }
        : new() { MaxIncludeTags = 5, MaxBlockTags = 30 };

    public Task<UserLimitationsStrict> GetAsync(int? userId)
    {
        lock (store.Lock)
            return Task.FromResult(For(userId is { } id ? AccountRules.Get(store, id).User : null));
    }
}
