// Stand-in for the maker's Auth.Common library: the credentials of a sign-in or sign-up.
namespace Auth.Common.Dto;

public class AuthRequest
{
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
}
