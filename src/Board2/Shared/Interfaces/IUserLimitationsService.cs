using Board2.Shared.Models;

namespace Board2.Shared.Interfaces;

public interface IUserLimitationsService
{
    /// <summary>The limits for the user; a null id asks for a guest's.</summary>
    Task<UserLimitationsStrict> GetAsync(int? userId);
}
