using Auth.Common.Dto;
using Board2.Shared.Common.Auth.Interfaces;

namespace Board2.API.Clients;

public class UserServiceClient<TUser>(HttpClient http) : ServiceClient<IUserService<TUser>>(http), IUserService<TUser>
{
    public Task<AuthResponse<TUser>> SignIn(AuthRequest request) => Call<AuthResponse<TUser>>(nameof(SignIn), request);
    public Task<AuthResponse<TUser>> SignUp(AuthRequest request) => Call<AuthResponse<TUser>>(nameof(SignUp), request);
}
