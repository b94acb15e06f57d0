/*
 * Identifiers for seven post sources, with Root as the zero value.
 */
namespace Board2.Blazor.ClientApp.Services.PostProviders;

public enum PostProviderId
{
    Root,
    Playlist,
    Hot,
    Best,
    Subscriptions,
    Likes,
    Bookmarks
}
