using Board2.Shared.Models.Tags;

namespace Board2.Shared.Interfaces.Tags;

/// <summary>Named tag lists an admin keeps, e.g. "blacklist-default", "prohibited".</summary>
public interface ITagGroupService
{
    Task<List<Tag>> GetTags(string groupId);
    Task Save(string groupId, List<int> tagIds);
}
