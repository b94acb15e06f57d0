/*
 * Forwards each IAccountService call to the server as POST api/AccountService/{method}, with the
 * route name taken from ServiceRoute and the arguments sent as a JSON array in parameter order. An
 * error status raises ApiException, and an empty response body yields null.
 */
using Board2.Shared.Dto.Account;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class AccountServiceClient : ServiceClient<IAccountService>, IAccountService
{
    public AccountServiceClient(HttpClient http) : base(http) { }

    public Task<User?> GetById(int userId) => Call<User?>(nameof(GetById), userId);
    public Task<User?> GetByUserName(string userName) => Call<User?>(nameof(GetByUserName), userName);
    public Task<string?> GetUserEmail(int userId) => Call<string?>(nameof(GetUserEmail), userId);
    public Task<string?> GetUserPassword(int userId) => Call<string?>(nameof(GetUserPassword), userId);
    public Task ChangePassword(int userId, ChangePasswordRequest request) => Call(nameof(ChangePassword), userId, request);
    public Task<User> ChangeDisplayName(int userId, string displayName) => Call<User>(nameof(ChangeDisplayName), userId, displayName);
    public Task<User> ChangeUserName(int userId, string userName) => Call<User>(nameof(ChangeUserName), userId, userName);
    /// <summary>
    /// The Stream is read to its end from its current position and sent as a byte array.
    /// </summary>
    public Task<User> UploadAvatar(int userId, Stream image) => Call<User>(nameof(UploadAvatar), userId, image);
    public Task<User> DeleteAvatar(int userId) => Call<User>(nameof(DeleteAvatar), userId);
    public Task DeleteAccount(int userId, DeleteAccountRequest request) => Call(nameof(DeleteAccount), userId, request);
}
