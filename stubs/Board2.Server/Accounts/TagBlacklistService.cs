// Stand-in for the Board2 back end: the tags a user hides from feeds (ITagBlacklistService), kept in Store.Blacklists.
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.Server.Accounts;

public class TagBlacklistService(Store store, Session session) : ITagBlacklistService
{
    public Task<List<Tag>> GetTags(int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var ids = store.Blacklists.GetValueOrDefault(userId) ?? [];
            return Task.FromResult(ids.Select(id => store.Tags.FirstOrDefault(e => e.Id == id)).OfType<Tag>().ToList());
        }
    }

    /// <summary>Replaces the list; at most the user's MaxBlockTags.</summary>
    public Task Save(int userId, List<int> tagIds)
    {
        session.RequireSelf(userId);
        var ids = (tagIds ?? []).Distinct().ToList();
        lock (store.Lock)
        {
            var limit = UserLimitationsService.For(AccountRules.Get(store, userId).User).MaxBlockTags;
            if (ids.Count > limit)
                throw Session.Refuse($"Maximum {limit} tags");
            store.Blacklists[userId] = ids;
        }
        return Task.CompletedTask;
    }
}
