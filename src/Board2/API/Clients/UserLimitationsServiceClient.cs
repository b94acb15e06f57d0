/*
 * Fetches a user's limitations from api/UserLimitationsService/GetAsync. A null userId is sent as
 * JSON null.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class UserLimitationsServiceClient : ServiceClient<IUserLimitationsService>, IUserLimitationsService
{
    public UserLimitationsServiceClient(HttpClient http) : base(http) { }

    public Task<UserLimitationsStrict> GetAsync(int? userId) => Call<UserLimitationsStrict>(nameof(GetAsync), userId);
}
