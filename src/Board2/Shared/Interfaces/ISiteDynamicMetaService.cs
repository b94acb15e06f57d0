using Board2.Shared.Models;

namespace Board2.Shared.Interfaces;

/// <summary>Site meta entries an admin edits, shown on conditions (domain, geo, user attributes).</summary>
public interface ISiteDynamicMetaService
{
    Task<List<SiteDynamicMeta>> GetAllAsync();
    Task AddOrUpdate(SiteDynamicMeta meta);
    Task Remove(int id);
    Task<string[]> GetDomains();
}
