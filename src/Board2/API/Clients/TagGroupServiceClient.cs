/*
 * Reads and saves the tags of a group, keyed by a string id, through api/TagGroupService/{method}.
 */
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.API.Clients;

public class TagGroupServiceClient : ServiceClient<ITagGroupService>, ITagGroupService
{
    public TagGroupServiceClient(HttpClient http) : base(http) { }

    public Task<List<Tag>> GetTags(string groupId) => Call<List<Tag>>(nameof(GetTags), groupId);
    public Task Save(string groupId, List<int> tagIds) => Call(nameof(Save), groupId, tagIds);
}
