namespace Board2.Shared.Interfaces;

/// <summary>Ids of the saved searches the user opened last.</summary>
public interface IRecentSearchesService
{
    Task Save(int searchId);
    Task<List<int>?> GetRecent();
}
