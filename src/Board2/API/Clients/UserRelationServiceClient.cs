/*
 * Checks, adds, removes and lists relations between users and targets of kind T through
 * api/UserRelationService-{T's name}/{method}.
 */
using Board2.Shared.Interfaces;
using Core.Models.Range;

namespace Board2.API.Clients;

public class UserRelationServiceClient<T> : ServiceClient<IUserRelationService<T>>, IUserRelationService<T>
{
    public UserRelationServiceClient(HttpClient http) : base(http) { }

    public Task<bool> Exists(int targetId, int userId) => Call<bool>(nameof(Exists), targetId, userId);
    public Task Add(int targetId, int userId) => Call(nameof(Add), targetId, userId);
    public Task Remove(int targetId, int userId) => Call(nameof(Remove), targetId, userId);
    /// <summary>
    /// ListUser pages by the user and ListTarget by the target. Each puts its id before the range
    /// request.
    /// </summary>
    public Task<RangeResponse<T>> ListUser(int userId, RangeRequest request) => Call<RangeResponse<T>>(nameof(ListUser), userId, request);
    public Task<RangeResponse<T>> ListTarget(int targetId, RangeRequest request) => Call<RangeResponse<T>>(nameof(ListTarget), targetId, request);
}
