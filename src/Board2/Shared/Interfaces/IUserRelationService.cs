using Core.Models.Range;

namespace Board2.Shared.Interfaces;

/// <summary>A user's relation of type T (follow, like) to a target: another user or a playlist.</summary>
public interface IUserRelationService<T>
{
    Task<bool> Exists(int targetId, int userId);
    Task Add(int targetId, int userId);
    Task Remove(int targetId, int userId);
    /// <summary>The relations the user holds.</summary>
    Task<RangeResponse<T>> ListUser(int userId, RangeRequest request);
    /// <summary>The relations held to the target.</summary>
    Task<RangeResponse<T>> ListTarget(int targetId, RangeRequest request);
}
