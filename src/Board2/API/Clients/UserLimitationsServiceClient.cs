using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class UserLimitationsServiceClient(HttpClient http) : ServiceClient<IUserLimitationsService>(http), IUserLimitationsService
{
    public Task<UserLimitationsStrict> GetAsync(int? userId) => Call<UserLimitationsStrict>(nameof(GetAsync), userId);
}
