// Stand-in for the Board2 back end: the marks an admin sets on users (IUserAttributeService).
using Board2.Shared.Interfaces;
using Core.Enums;

namespace Board2.Server.Accounts;

public class UserAttributeService(Store store, Session session) : IUserAttributeService
{
    /// <summary>Anyone may read them: profiles show them anyway.</summary>
    public Task<List<UserAttribute>> GetAsync(int userId)
    {
        lock (store.Lock)
            return Task.FromResult(AccountRules.Get(store, userId).User.Attributes?.ToList() ?? []);
    }

    public Task Change(int userId, UserAttribute[] attributes)
    {
        session.RequireAdmin();
        lock (store.Lock)
            AccountRules.Get(store, userId).User.Attributes = (attributes ?? []).Distinct().ToArray();
        return Task.CompletedTask;
    }
}
