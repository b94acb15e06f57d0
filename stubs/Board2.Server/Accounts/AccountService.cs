// Stand-in for the Board2 back end: a user's account (IAccountService): names, email, password, avatar, deletion.
using Board2.Shared.Dto.Account;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.Server.Accounts;

public class AccountService(Store store, Session session, ILogger<AccountService> logger) : IAccountService
{
    private static readonly int[] AvatarSizes = [64, 128, 256];

    public Task<User?> GetById(int userId) => Task.FromResult(store.UserCopy(userId));

    public Task<User?> GetByUserName(string userName)
    {
        lock (store.Lock)
            return Task.FromResult(store.FindAccountByUserName(userName) is { } account ? store.CopyUser(account.User) : null);
    }

    public Task<string?> GetUserEmail(int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            return Task.FromResult<string?>(AccountRules.Get(store, userId).Email);
    }

    /// <summary>Passwords are kept only as salted hashes, so none can be given back.</summary>
    public Task<string?> GetUserPassword(int userId) => throw Session.Refuse("Your password is kept only as a hash and can't be shown");

    /// <summary>Sets a new password once the current one is given.</summary>
    public Task ChangePassword(int userId, ChangePasswordRequest request)
    {
        session.RequireSelf(userId);
        var hash = AccountRules.HashPassword(AccountRules.CheckPassword(request.Password));
        lock (store.Lock)
        {
            var account = AccountRules.Get(store, userId);
            if (!AccountRules.PasswordMatches(account, request.OldPassword))
                throw Session.Refuse("Wrong current password");
            account.PasswordHash = hash;
        }
        return Task.CompletedTask;
    }

    public Task<User> ChangeDisplayName(int userId, string displayName) => Change(userId, user => user.DisplayName = displayName);

    public Task<User> ChangeUserName(int userId, string userName) => Change(userId, user =>
    {
        if (store.FindAccountByUserName(userName) is { } other && other.User.Id != userId)
            throw Session.Refuse("This user name is already taken");
        user.UserName = userName;
    });

    /// <summary>The same image is served at each avatar size; the upload time makes a new address.</summary>
    public async Task<User> UploadAvatar(int userId, Stream image)
    {
        session.RequireSelf(userId);
        var file = await AccountRules.ReadImage(image);
        return await Change(userId, user =>
        {
            foreach (var size in AvatarSizes)
                store.Files[$"/users/{userId}/avatar-{size}.jpg"] = file;
            user.AvatarModifyDate = DateTime.UtcNow;
        });
    }

    public Task<User> DeleteAvatar(int userId) => Change(userId, user =>
    {
        foreach (var size in AvatarSizes)
            store.Files.Remove($"/users/{userId}/avatar-{size}.jpg");
        user.AvatarModifyDate = null;
    });

    public Task DeleteAccount(int userId, DeleteAccountRequest request)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            AccountRules.Delete(store, AccountRules.Get(store, userId));
        logger.LogInformation("Account {UserId} deleted; reason: {Reason}", userId, request.Reason ?? "(none)");
        return Task.CompletedTask;
    }

    /// <summary>Changes the user's own account (or an admin's change) and answers the user as saved.</summary>
    private Task<User> Change(int userId, Action<User> change)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var user = AccountRules.Get(store, userId).User;
            change(user);
            return Task.FromResult(store.CopyUser(user));
        }
    }
}
