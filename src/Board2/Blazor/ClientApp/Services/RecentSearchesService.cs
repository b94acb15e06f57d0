/*
 * Keeps the five most recent search ids in application storage, newest first.
 */
using Board2.Shared.Interfaces;
using LibApplicationStorage.Common;

namespace Board2.Blazor.ClientApp.Services;

public class RecentSearchesService : IRecentSearchesService
{
    private readonly IApplicationStorage _storage;

    public RecentSearchesService(IApplicationStorage storage)
    {
        _storage = storage;
    }
    
    public async Task Save(int searchId)
    {
        var previous = await GetRecent() ?? new List<int>();

        previous.Insert(0, searchId);
        
        // Distinct keeps first occurrences, so a repeated id moves to the front: [3,7,9] plus 7
        // gives [7,3,9]. A sixth distinct id drops the oldest one.
        previous = previous.Distinct().Take(5).ToList();

        await _storage.Save("recent_searches", previous, false);
    }

    public Task<List<int>?> GetRecent() => _storage.Get<List<int>>("recent_searches");
}
