/*
 * Extension methods that build site-relative paths for tags, playlists, post moderation entries
 * and users; the user overload that takes a location appends a sub-path to the plain profile path.
 */
using Board2.Blazor.ClientApp.Pages.Profile;
using Board2.Shared.Extensions;
using Board2.Shared.Models;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.Tags;

namespace Board2.Blazor.ClientApp.Helpers;

public static class UrlHelper
{
    public static string GetUrl(this Tag tag)
    {
        // The tag value goes through FormatTagToUrl before it is appended, so the path segment is
        // whatever that formatter returns.
        return $"/tag/" + tag.Value.FormatTagToUrl();
    }

    public static string GetUrl(this Playlist playlist)
    {
        return $"/playlist/{playlist.Id}";
    }

    public static string GetUrl(this PostModeration postModeration)
    {
        return $"/post/moderation/{postModeration.Id}";
    }

    public static string GetUrl(this User user)
    {
        return $"/u/{user.UserName}";
    }

    public static string GetUrl(this User user, UserPageLocation location)
    {
        // For UserName "demo", Followers gives "/u/demo/followers"; a location with no arm here
        // falls back to "/u/demo".
        return location switch
        {
            UserPageLocation.Playlists => user.GetUrl() + "/playlists",
            UserPageLocation.Followers => user.GetUrl() + "/followers",
            UserPageLocation.Following => user.GetUrl() + "/following",
            UserPageLocation.UploadedPosts => user.GetUrl() + "/uploaded",
            UserPageLocation.Liked => user.GetUrl() + "/liked",
            UserPageLocation.PlaylistFollowing => user.GetUrl() + "/playlists-following",
            _ => user.GetUrl()
        };
    }
}
