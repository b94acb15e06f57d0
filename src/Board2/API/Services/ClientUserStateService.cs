/*
 * Keeps the signed-in user and token in memory, in application storage and as the shared
 * HttpClient's bearer header, so every service client call carries the token. Init restores them
 * from storage, then asks the account service for the user to confirm the token. The save and
 * sign-out methods raise UserChanged after their storage writes finish.
 */
using System.Net.Http.Headers;
using Auth.Common.Dto;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Core.Exceptions;
using Core.Models.Auth;
using LibApplicationStorage.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.API.Services;

/// <summary>
/// The signed-in user and its token, kept in memory and in storage ("jwt", "user"); while signed in
/// the token goes with every API call as the shared HttpClient's bearer header.
/// </summary>
public class ClientUserStateService : IUserStateService
{
    private const string TokenKey = "jwt";
    private const string UserKey = "user";
    private readonly HttpClient _http;
    private readonly IApplicationStorage _storage;
    private readonly IServiceScopeFactory _scopes;
    /// <summary>
    /// Lives in memory and in the Authorization header, while storage keeps its own copy under
    /// TokenKey.
    /// </summary>
    private string? _token;

    public ClientUserStateService(HttpClient http, IApplicationStorage storage, IServiceScopeFactory scopes)
    {
        _http = http;
        _storage = storage;
        _scopes = scopes;
    }

    public User? User { get; private set; }
    public event Action<User?>? UserChanged;

    public async Task Init()
    {
        var token = await _storage.Get<string>(TokenKey);
        var user = token is null ? null : await _storage.Get<User>(UserKey);
        if (token is null || user is null)
            return;
        // The header must be set before GetById so that the check call carries the stored token.
        Set(user, token);
        User? fresh;
        try
        {
            // A fresh scope resolves the scoped IAccountService and is disposed right after the
            // call.
            using var scope = _scopes.CreateScope();
            fresh = await scope.ServiceProvider.GetRequiredService<IAccountService>().GetById(user.Id);
        }
        catch (ApiException)
        {
            fresh = null;
        }
        // A token the server refuses, or a user it no longer has, signs out.
        if (fresh is null)
            await SignOut();
        else
            await SaveUserData(fresh);
    }

    public User? GetUser() => User;
    public string? GetJwtToken() => _token;
    public bool IsAdmin() => User?.Role == UserRole.Admin;
    public bool IsMe(int userId) => User?.Id == userId;
    /// <summary>
    /// This compares the enum name with role, case-sensitively: Role Admin matches "Admin" but not
    /// "admin".
    /// </summary>
    public bool IsInRole(string role) => User is not null && User.Role.ToString() == role;

    public async Task SaveUser(AuthResponse<User> auth)
    {
        Set(auth.User, auth.Token);
        await _storage.Save(TokenKey, auth.Token);
        await _storage.Save(UserKey, auth.User);
        UserChanged?.Invoke(User);
    }

    public async Task SaveUserData(User user)
    {
        User = user;
        await _storage.Save(UserKey, user);
        UserChanged?.Invoke(User);
    }

    public async Task SignOut()
    {
        Set(null, null);
        // This clears the whole storage, not only the jwt and user keys.
        await _storage.Clear();
        UserChanged?.Invoke(null);
    }

    private void Set(User? user, string? token)
    {
        User = user;
        _token = token;
        _http.DefaultRequestHeaders.Authorization = token is null ? null : new AuthenticationHeaderValue("Bearer", token);
    }
}
