/*
 * Sends sign-in and sign-up requests to api/UserService-{TUser's name}/{method} and returns the
 * server's AuthResponse. A non-success status raises ApiException.
 */
using Auth.Common.Dto;
using Board2.Shared.Common.Auth.Interfaces;

namespace Board2.API.Clients;

public class UserServiceClient<TUser> : ServiceClient<IUserService<TUser>>, IUserService<TUser>
{
    public UserServiceClient(HttpClient http) : base(http) { }

    public Task<AuthResponse<TUser>> SignIn(AuthRequest request) => Call<AuthResponse<TUser>>(nameof(SignIn), request);
    public Task<AuthResponse<TUser>> SignUp(AuthRequest request) => Call<AuthResponse<TUser>>(nameof(SignUp), request);
}
