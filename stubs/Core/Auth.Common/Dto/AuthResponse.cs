// Stand-in for the maker's Auth.Common library: what a sign-in or sign-up returns, the user and its token.
namespace Auth.Common.Dto;

public class AuthResponse<TUser>
{
    public TUser User { get; set; } = default!;
    /// <summary>The bearer token the client sends with its API calls.</summary>
    public string Token { get; set; } = "";
}
