// Stand-in for the maker's Core library: a user's role; its name is the role [Authorize(Roles = …)] names.
namespace Core.Models.Auth;

public enum UserRole
{
    User,
    Admin
}
