/*
 * Pages the playlists a user follows, twenty at a time. Each page fetches that user's
 * playlist-follow relations from a new DI scope and maps them to their target playlists.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public class UserFollowingPlaylists : LoadableItemsProviderBase<Playlist>
{
    private readonly IServiceScopeFactory _factory;
    private readonly int _userId;

    public UserFollowingPlaylists(IServiceScopeFactory factory, int userId) : base(20)
    {
        _factory = factory;
        _userId = userId;
    }

    protected override async Task<RangeResponse<Playlist>> Load(RangeRequest request)
    {
        using var scope = _factory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IUserRelationService<PlaylistFollow>>();

        var response = await service.ListUser(_userId, request);
        // Only the cursor and targets are copied. The mapped list has as many items as relations
        // were returned, so the base's full-page check still applies.
        return new RangeResponse<Playlist>
        {
            Cursor = response.Cursor,
            Items = response.Items.Select(e => e.Target).ToList()
        };
    }
}
