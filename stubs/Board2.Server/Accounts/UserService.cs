// Stand-in for the Board2 back end: sign-up and sign-in (IUserService<User>), answering a fresh bearer token.
using System.Security.Cryptography;
using Auth.Common.Dto;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;

namespace Board2.Server.Accounts;

public class UserService(Store store) : IUserService<User>
{
    public Task<AuthResponse<User>> SignIn(AuthRequest request)
    {
        lock (store.Lock)
        {
            var account = store.FindAccountByEmail(request.Email ?? "");
            if (account is null || !AccountRules.PasswordMatches(account, request.Password))
                throw Session.Refuse("Wrong email or password");
            return Task.FromResult(SignedIn(account));
        }
    }

    /// <summary>A new account: its user name (and display name) comes from the email.</summary>
    public Task<AuthResponse<User>> SignUp(AuthRequest request)
    {
        var email = AccountRules.CheckEmail(request.Email);
        var hash = AccountRules.HashPassword(AccountRules.CheckPassword(request.Password));
        lock (store.Lock)
        {
            if (store.FindAccountByEmail(email) is not null)
                throw Session.Refuse("This email is already taken");
            var name = AccountRules.FreeUserName(store, email);
            var account = new Account
            {
                Email = email,
                PasswordHash = hash,
                User = new User { Id = store.NextId(), UserName = name, DisplayName = name, Data = new() }
            };
            store.Accounts.Add(account);
            return Task.FromResult(SignedIn(account));
        }
    }

    private AuthResponse<User> SignedIn(Account account)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        store.Tokens[token] = account.User.Id;
        return new AuthResponse<User> { User = store.CopyUser(account.User), Token = token };
    }
}
