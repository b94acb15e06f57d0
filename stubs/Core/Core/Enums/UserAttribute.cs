// Stand-in for the maker's Core library: marks an admin sets on a user account.
namespace Core.Enums;

public enum UserAttribute
{
    Artist,
    Premium1,
    Private,
    Deleted
}
