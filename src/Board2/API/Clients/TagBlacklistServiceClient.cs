/*
 * Reads and saves a user's blacklisted tags through api/TagBlacklistService/{method}.
 */
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.API.Clients;

public class TagBlacklistServiceClient : ServiceClient<ITagBlacklistService>, ITagBlacklistService
{
    public TagBlacklistServiceClient(HttpClient http) : base(http) { }

    public Task<List<Tag>> GetTags(int userId) => Call<List<Tag>>(nameof(GetTags), userId);
    /// <summary>
    /// The id list goes as one nested array after the user id.
    /// </summary>
    public Task Save(int userId, List<int> tagIds) => Call(nameof(Save), userId, tagIds);
}
