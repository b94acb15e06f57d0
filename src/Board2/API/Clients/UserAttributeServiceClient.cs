/*
 * Reads and replaces a user's attribute list through api/UserAttributeService/{method}.
 */
using Board2.Shared.Interfaces;
using Core.Enums;

namespace Board2.API.Clients;

public class UserAttributeServiceClient : ServiceClient<IUserAttributeService>, IUserAttributeService
{
    public UserAttributeServiceClient(HttpClient http) : base(http) { }

    public Task<List<UserAttribute>> GetAsync(int userId) => Call<List<UserAttribute>>(nameof(GetAsync), userId);
    /// <summary>
    /// Because userId is also passed, the attributes array travels as one nested argument and is
    /// not spread into the params array.
    /// </summary>
    public Task Change(int userId, UserAttribute[] attributes) => Call(nameof(Change), userId, attributes);
}
