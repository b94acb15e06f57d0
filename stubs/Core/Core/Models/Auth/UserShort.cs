// Stand-in for the maker's Core library: the least a signed-in user is known by.
namespace Core.Models.Auth;

public class UserShort
{
    public int Id { get; set; }
}
