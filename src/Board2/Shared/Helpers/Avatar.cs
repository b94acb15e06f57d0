using Board2.Shared.Models;

namespace Board2.Shared.Helpers;

public static class Avatar
{
    /// <summary>
    /// The user's avatar in the smallest stored size (64, 128 or 256 px) that covers size, e.g.
    /// "/users/7/avatar-64.jpg?v=20240305140709"; the upload time in the query makes a new upload a
    /// new address.
    /// </summary>
    public static string GetAvatarUrl(User user, int size)
    {
        var stored = size <= 64 ? 64 : size <= 128 ? 128 : 256;
        return $"/users/{user.Id}/avatar-{stored}.jpg?v={user.AvatarModifyDate:yyyyMMddHHmmss}";
    }
}
