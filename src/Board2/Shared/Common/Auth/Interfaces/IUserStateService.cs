using Auth.Common.Dto;
using Auth.Common.Interfaces;
using Board2.Shared.Models;

namespace Board2.Shared.Common.Auth.Interfaces;

/// <summary>The signed-in user and its token, as the client keeps them.</summary>
public interface IUserStateService : IUserStateServiceBase<User>
{
    /// <summary>Raised with the new user (null after sign-out) whenever it changes.</summary>
    event Action<User?>? UserChanged;

    /// <summary>Restores the user and token kept from an earlier visit.</summary>
    Task Init();
    User? GetUser();
    string? GetJwtToken();
    bool IsAdmin();
    bool IsMe(int userId);
    /// <summary>Keeps the user and token a sign-in or sign-up returned.</summary>
    Task SaveUser(AuthResponse<User> auth);
    /// <summary>Replaces the kept user's data, keeping the token.</summary>
    Task SaveUserData(User user);
    Task SignOut();
}
