// Stand-in for the Board2 back end: users following users (IUserRelationService<UserFollow>), kept in Store.UserFollows.
using Board2.Shared.Interfaces;
using Board2.Shared.Models.UserRelations;
using Core.Models.Range;

namespace Board2.Server.Accounts;

public class UserFollowService(Store store, Session session) : IUserRelationService<UserFollow>
{
    public Task<bool> Exists(int targetId, int userId)
    {
        lock (store.Lock)
            return Task.FromResult(store.UserFollows.Contains((userId, targetId)));
    }

    public Task Add(int targetId, int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            AccountRules.SetFollow(store, userId, targetId, true);
        return Task.CompletedTask;
    }

    public Task Remove(int targetId, int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            AccountRules.SetFollow(store, userId, targetId, false);
        return Task.CompletedTask;
    }

    /// <summary>Whom the user follows, newest first.</summary>
    public Task<RangeResponse<UserFollow>> ListUser(int userId, RangeRequest request) => List(e => e.UserId == userId, request);

    /// <summary>Who follows the target, newest first.</summary>
    public Task<RangeResponse<UserFollow>> ListTarget(int targetId, RangeRequest request) => List(e => e.TargetId == targetId, request);

    private Task<RangeResponse<UserFollow>> List(Func<(int UserId, int TargetId), bool> filter, RangeRequest request)
    {
        lock (store.Lock)
        {
            var page = store.UserFollows.Where(filter).Reverse().Page(request);
            var items = page.Items.Select(e => new UserFollow
            {
                UserId = e.UserId,
                TargetId = e.TargetId,
                User = store.CopyUser(AccountRules.Get(store, e.UserId).User),
                Target = store.CopyUser(AccountRules.Get(store, e.TargetId).User)
            }).ToList();
            return Task.FromResult(new RangeResponse<UserFollow> { Items = items, Cursor = page.Cursor });
        }
    }
}
