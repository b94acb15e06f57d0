/*
 * Contract for signing in and signing up, each returning the user together with its token.
 */
using Auth.Common.Dto;

namespace Board2.Shared.Common.Auth.Interfaces;

public interface IUserService<TUser>
{
    Task<AuthResponse<TUser>> SignIn(AuthRequest request);
    Task<AuthResponse<TUser>> SignUp(AuthRequest request);
}
