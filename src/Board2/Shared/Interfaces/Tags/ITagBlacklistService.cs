using Board2.Shared.Models.Tags;

namespace Board2.Shared.Interfaces.Tags;

/// <summary>The tags a user hides from feeds.</summary>
public interface ITagBlacklistService
{
    Task<List<Tag>> GetTags(int userId);
    Task Save(int userId, List<int> tagIds);
}
