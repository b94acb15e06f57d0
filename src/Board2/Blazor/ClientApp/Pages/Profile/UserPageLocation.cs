/*
 * Sections of a user page, with Default as the zero value.
 */
namespace Board2.Blazor.ClientApp.Pages.Profile;

public enum UserPageLocation
{
    Default,
    Liked,
    Playlists,
    Followers,
    Following,
    UploadedPosts,
    PlaylistFollowing
}
