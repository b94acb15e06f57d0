// Stand-in for the maker's Auth.Common library: the signed-in user, as the UI library sees it.
namespace Auth.Common.Interfaces;

public interface IUserStateServiceBase<TUser>
{
    TUser? User { get; }

    /// <summary>Whether the signed-in user holds the role named as in [Authorize(Roles = …)].</summary>
    bool IsInRole(string role);
}
