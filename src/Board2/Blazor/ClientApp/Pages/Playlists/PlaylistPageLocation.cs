/*
 * Sections of a playlist page: posts, comments and followers.
 */
namespace Board2.Blazor.ClientApp.Pages.Playlists;

public enum PlaylistPageLocation
{
    Posts,
    Comments,
    Followers
}
