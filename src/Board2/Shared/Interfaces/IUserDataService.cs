/*
 * Reads and edits a user's public profile, meaning its description, links and background image;
 * each call is keyed by the user's id.
 */
using Board2.Shared.Models;

namespace Board2.Shared.Interfaces;

/// <summary>A user's public profile data.</summary>
public interface IUserDataService
{
    Task<User> Get(int userId);
    /// <summary>
    /// A null description is accepted.
    /// </summary>
    Task SetDescription(int userId, string? description);
    Task SetUrls(int userId, string[] urls);
    Task UploadBackgroundImage(int userId, Stream image);
    Task DeleteBackgroundImage(int userId);
}
