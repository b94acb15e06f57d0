/*
 * Reads and changes a user's account, each call keyed by the user's id apart from the lookup by
 * user name. The lookups have nullable results. The name and avatar changes return the saved user.
 */
using Board2.Shared.Dto.Account;
using Board2.Shared.Models;

namespace Board2.Shared.Interfaces;

/// <summary>A user's account; each change returns the user as saved.</summary>
public interface IAccountService
{
    Task<User?> GetById(int userId);
    Task<User?> GetByUserName(string userName);
    Task<string?> GetUserEmail(int userId);
    Task<string?> GetUserPassword(int userId);
    /// <summary>
    /// Takes a request object rather than plain values and returns nothing, as DeleteAccount does.
    /// </summary>
    Task ChangePassword(int userId, ChangePasswordRequest request);
    Task<User> ChangeDisplayName(int userId, string displayName);
    Task<User> ChangeUserName(int userId, string userName);
    Task<User> UploadAvatar(int userId, Stream image);
    Task<User> DeleteAvatar(int userId);
    Task DeleteAccount(int userId, DeleteAccountRequest request);
}
