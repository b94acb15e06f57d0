// Stand-in for the Board2 back end: mailed one-time actions (IWebCallbackService), opened at /callback/{guid}.
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.Server.Accounts;

public class WebCallbackService(Store store) : IWebCallbackService
{
    /// <summary>Whoever holds the mailed link may open it; null once used or unknown.</summary>
    public Task<WebCallback?> Get(Guid guid)
    {
        lock (store.Lock)
            return Task.FromResult(store.WebCallbacks.FirstOrDefault(e => e.Guid == guid));
    }

    /// <summary>Carries the action out once: a new password (data["Password"]), the new email, or a verified address.</summary>
    public Task Apply(Guid guid, Dictionary<string, string>? data)
    {
        var password = data?.GetValueOrDefault("Password");
        lock (store.Lock)
        {
            var callback = store.WebCallbacks.FirstOrDefault(e => e.Guid == guid) ?? throw Session.Refuse("This link is invalid or was already used");
            var account = AccountRules.Get(store, callback.UserId);
            switch (callback.Type)
            {
                case WebCallbackType.RestorePassword:
                    account.PasswordHash = AccountRules.HashPassword(AccountRules.CheckPassword(password));
                    // A restored password signs the account out everywhere.
                    foreach (var token in store.Tokens.Where(e => e.Value == account.User.Id).Select(e => e.Key).ToList())
                        store.Tokens.Remove(token);
                    break;
                case WebCallbackType.VerifyEmailChange:
                    var email = AccountRules.CheckEmail(callback.Value);
                    if (store.FindAccountByEmail(email) is { } other && other != account)
                        throw Session.Refuse("This email is already taken");
                    account.Email = email;
                    break;
                // VerifyEmail: following the link is the verification; nothing else is kept.
            }
            store.WebCallbacks.Remove(callback);
        }
        return Task.CompletedTask;
    }
}
