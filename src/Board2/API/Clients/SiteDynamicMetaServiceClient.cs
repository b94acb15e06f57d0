/*
 * Lists, adds or updates and removes site meta entries, and fetches domain names, through
 * api/SiteDynamicMetaService/{method}.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class SiteDynamicMetaServiceClient : ServiceClient<ISiteDynamicMetaService>, ISiteDynamicMetaService
{
    public SiteDynamicMetaServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// With no arguments, the call sends an empty JSON array.
    /// </summary>
    public Task<List<SiteDynamicMeta>> GetAllAsync() => Call<List<SiteDynamicMeta>>(nameof(GetAllAsync));
    public Task AddOrUpdate(SiteDynamicMeta meta) => Call(nameof(AddOrUpdate), meta);
    public Task Remove(int id) => Call(nameof(Remove), id);
    public Task<string[]> GetDomains() => Call<string[]>(nameof(GetDomains));
}
