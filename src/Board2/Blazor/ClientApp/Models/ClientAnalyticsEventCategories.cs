/*
 * Analytics category strings, each equal to its constant's own name via nameof.
 */
namespace Board2.Blazor.ClientApp.Models;

public static class ClientAnalyticsEventCategories
{
    public const string System = nameof(System);
    public const string Grid = nameof(Grid);
    public const string Post = nameof(Post);
    public const string Playlist = nameof(Playlist);
}
