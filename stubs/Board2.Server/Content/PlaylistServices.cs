// Stand-in for the Board2 back end: playlists, their search, followers and likes, in memory.
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Core.Models.Auth;
using Core.Models.Range;

namespace Board2.Server.Content;

internal static class PlaylistRules
{
    /// <summary>Only the owner and admins see a private playlist.</summary>
    public static bool CanSee(this Playlist playlist, Account? viewer) =>
        !playlist.IsPrivate || viewer is not null && (viewer.User.Id == playlist.UserId || viewer.User.Role == UserRole.Admin);

    /// <summary>The playlist's post ids in order.</summary>
    public static List<int> PostsOf(this Store store, int id) =>
        store.PlaylistPosts.TryGetValue(id, out var items) ? items : store.PlaylistPosts[id] = new List<int>();

    public static Playlist FindPlaylist(this Store store, int id) => store.Playlists.FirstOrDefault(e => e.Id == id) ?? throw Session.Refuse("Playlist not found");

    /// <summary>The playlist, when the caller is its owner (or an admin acting for the owner).</summary>
    public static Playlist OwnPlaylist(this Store store, Session session, int id, int userId)
    {
        session.RequireSelf(userId);
        var playlist = store.FindPlaylist(id);
        return playlist.UserId == userId ? playlist : throw Session.Refuse("You have no permissions to edit this");
    }

    /// <summary>Keeps the owner's playlist counts.</summary>
    public static void CountPlaylists(this Store store, User user)
    {
        user.Data ??= new UserData();
        user.Data.Playlists = store.Playlists.Count(e => e.UserId == user.Id);
        user.Data.PublicPlaylists = store.Playlists.Count(e => e.UserId == user.Id && !e.IsPrivate);
    }

    public static IEnumerable<Playlist> Sort(this IEnumerable<Playlist> items, PlaylistSortBy sort) => sort switch
    {
        PlaylistSortBy.TopRated => items.OrderByDescending(e => e.Likes).ThenByDescending(e => e.Updated),
        PlaylistSortBy.MostFollowed => items.OrderByDescending(e => e.Followers).ThenByDescending(e => e.Updated),
        PlaylistSortBy.All => items.OrderByDescending(e => e.Id),
        _ => items.OrderByDescending(e => e.Updated)
    };
}

public class PlaylistService(Store store, Session session) : IPlaylistService
{
    /// <summary>Null when there is no such playlist; refused when it is private to someone else.</summary>
    public Task<Playlist?> Get(int id, int? userId)
    {
        var viewer = session.Account;
        lock (store.Lock)
        {
            var playlist = store.Playlists.FirstOrDefault(e => e.Id == id);
            if (playlist is not null && !playlist.CanSee(viewer))
                throw Session.Refuse("This playlist is private, you have no access");
            return Task.FromResult(playlist);
        }
    }

    public Task<Playlist> Create(CreatePlaylistRequest request, int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var owner = store.FindAccount(userId)?.User ?? throw Session.Refuse("User not found");
            var playlist = new Playlist
            {
                Id = store.NextId(),
                Title = request.Title.Trim(),
                Description = request.Description,
                IsPrivate = request.IsPrivate,
                UserId = userId,
                User = owner,
                Updated = DateTime.UtcNow
            };
            store.Playlists.Add(playlist);
            store.PlaylistPosts[playlist.Id] = new List<int>();
            // The dialog opened from a post makes that post the first item.
            if (request.PostId is { } postId && store.Posts.Any(e => e.Id == postId))
                Add(playlist, postId, true);
            store.CountPlaylists(owner);
            return Task.FromResult(playlist);
        }
    }

    public Task Update(UpdatePlaylistRequest request, int userId)
    {
        lock (store.Lock)
        {
            var playlist = store.OwnPlaylist(session, request.Id, userId);
            playlist.Title = request.Title.Trim();
            playlist.Description = request.Description;
            playlist.IsPrivate = request.IsPrivate;
            playlist.Updated = DateTime.UtcNow;
            store.CountPlaylists(playlist.User);
        }
        return Task.CompletedTask;
    }

    /// <summary>Removes the playlist with its items, followers and likes.</summary>
    public Task Delete(int id, int userId)
    {
        lock (store.Lock)
        {
            var playlist = store.OwnPlaylist(session, id, userId);
            store.Playlists.Remove(playlist);
            store.PlaylistPosts.Remove(id);
            foreach (var follow in store.PlaylistRelations.OfType<PlaylistFollow>().Where(e => e.TargetId == id))
                if (store.FindAccount(follow.UserId)?.User.Data is { } data)
                    data.FollowingPlaylists--;
            store.PlaylistRelations.RemoveAll(e => e.TargetId == id);
            store.CountPlaylists(playlist.User);
        }
        return Task.CompletedTask;
    }

    public Task AddItem(int postId, int playlistId, int userId, bool addToTop)
    {
        lock (store.Lock)
        {
            var playlist = store.OwnPlaylist(session, playlistId, userId);
            if (!store.Posts.Any(e => e.Id == postId))
                throw Session.Refuse("Post not found");
            if (store.PostsOf(playlistId).Contains(postId))
                throw Session.Refuse("The post is already in this playlist");
            Add(playlist, postId, addToTop);
        }
        return Task.CompletedTask;
    }

    public Task RemoveItem(RemovePlaylistItemRequest request, int userId)
    {
        lock (store.Lock)
        {
            var playlist = store.OwnPlaylist(session, request.PlaylistId, userId);
            var items = store.PostsOf(playlist.Id);
            if (!items.Remove(request.PostId))
                throw Session.Refuse("The post is not in this playlist");
            // When the preview post goes, the first one left stands for the playlist.
            if (playlist.LastPost?.Id == request.PostId)
                playlist.LastPost = items.Select(id => store.Posts.FirstOrDefault(e => e.Id == id)).FirstOrDefault(e => e is not null);
            playlist.Items = items.Count;
            playlist.Updated = DateTime.UtcNow;
        }
        return Task.CompletedTask;
    }

    public Task<List<int>> IsPostIncluded(IsPostIncludedInPlaylistsRequest request)
    {
        var viewer = session.Account;
        lock (store.Lock)
            return Task.FromResult(store.Playlists
                .Where(e => request.PlaylistIds.Contains(e.Id) && e.CanSee(viewer) && store.PostsOf(e.Id).Contains(request.PostId))
                .Select(e => e.Id).ToList());
    }

    private void Add(Playlist playlist, int postId, bool addToTop)
    {
        var items = store.PostsOf(playlist.Id);
        items.Insert(addToTop ? 0 : items.Count, postId);
        playlist.Items = items.Count;
        playlist.LastPost = store.Posts.First(e => e.Id == postId);
        playlist.Updated = DateTime.UtcNow;
    }
}

public class PlaylistSearchService(Store store, Session session) : IPlaylistSearchService
{
    /// <summary>The community's public playlists; every sort but All skips empty ones.</summary>
    public Task<RangeResponse<Playlist>> SearchRoot(SearchPlaylistsRequest request) =>
        Search(request, e => !e.IsPrivate && (request.SortBy == PlaylistSortBy.All || e.Items > 0));

    public Task<RangeResponse<Playlist>> SearchForUser(SearchPlaylistsRequest request, int userId) =>
        Search(request, e => e.UserId == userId);

    public Task<RangeResponse<Playlist>> SearchForPost(SearchPlaylistsRequest request, int postId) =>
        Search(request, e => store.PostsOf(e.Id).Contains(postId));

    private Task<RangeResponse<Playlist>> Search(SearchPlaylistsRequest request, Func<Playlist, bool> filter)
    {
        var viewer = session.Account;
        lock (store.Lock)
            return Task.FromResult(store.Playlists.Where(e => e.CanSee(viewer) && filter(e)).Sort(request.SortBy).Page(request));
    }
}

/// <summary>Follows or likes of playlists (T is PlaylistFollow or PlaylistLike), with the playlists' counts kept.</summary>
public class PlaylistRelationService<T>(Store store, Session session) : IUserRelationService<T> where T : UserRelation<Playlist>, new()
{
    private static readonly bool IsFollow = typeof(T) == typeof(PlaylistFollow);

    public Task<bool> Exists(int targetId, int userId)
    {
        lock (store.Lock)
            return Task.FromResult(Relations.Any(e => e.TargetId == targetId && e.UserId == userId));
    }

    public Task Add(int targetId, int userId)
    {
        var account = session.RequireSelf(userId);
        lock (store.Lock)
        {
            var playlist = store.FindPlaylist(targetId);
            if (!playlist.CanSee(account))
                throw Session.Refuse("This playlist is private, you have no access");
            if (Relations.Any(e => e.TargetId == targetId && e.UserId == userId))
                return Task.CompletedTask;
            var user = store.FindAccount(userId)?.User ?? throw Session.Refuse("User not found");
            store.PlaylistRelations.Add(new T { UserId = userId, User = user, TargetId = targetId, Target = playlist });
            Count(playlist, user, 1);
        }
        return Task.CompletedTask;
    }

    public Task Remove(int targetId, int userId)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
        {
            var relation = Relations.FirstOrDefault(e => e.TargetId == targetId && e.UserId == userId);
            if (relation is not null)
            {
                store.PlaylistRelations.Remove(relation);
                Count(relation.Target, relation.User, -1);
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>The user's relations, newest first, to the playlists the caller may see.</summary>
    public Task<RangeResponse<T>> ListUser(int userId, RangeRequest request)
    {
        var viewer = session.Account;
        lock (store.Lock)
            return Task.FromResult(Relations.Where(e => e.UserId == userId && e.Target.CanSee(viewer)).Reverse().Page(request));
    }

    public Task<RangeResponse<T>> ListTarget(int targetId, RangeRequest request)
    {
        var viewer = session.Account;
        lock (store.Lock)
        {
            if (!store.FindPlaylist(targetId).CanSee(viewer))
                throw Session.Refuse("This playlist is private, you have no access");
            return Task.FromResult(Relations.Where(e => e.TargetId == targetId).Reverse().Page(request));
        }
    }

    private IEnumerable<T> Relations => store.PlaylistRelations.OfType<T>();

    private static void Count(Playlist playlist, User user, int delta)
    {
        if (!IsFollow)
        {
            playlist.Likes += delta;
            return;
        }
        playlist.Followers += delta;
        user.Data ??= new UserData();
        user.Data.FollowingPlaylists += delta;
    }
}
