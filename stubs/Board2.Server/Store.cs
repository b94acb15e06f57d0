// Stand-in for the Board2 back end: all its data, kept in memory for the life of the process.
using Board2.Shared.Models;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;

namespace Board2.Server;

/// <summary>A user with what only the server knows of it.</summary>
public class Account
{
    public required User User { get; set; }
    public required string Email { get; set; }
    /// <summary>A salted hash of the password (AccountRules.HashPassword); the password itself is not kept.</summary>
    public required string PasswordHash { get; set; }
}

/// <summary>A file the server serves back at its path.</summary>
public record StoredFile(byte[] Data, string ContentType);

/// <summary>
/// One instance for the whole server. Each area keeps its own collections in its own partial
/// file; these are the ones several areas read. Callers lock Store.Lock around changes.
/// </summary>
public partial class Store
{
    private int _lastId;

    public object Lock { get; } = new();
    public int NextId() => Interlocked.Increment(ref _lastId);

    public List<Account> Accounts { get; } = new();
    /// <summary>Bearer token → user id.</summary>
    public Dictionary<string, int> Tokens { get; } = new();
    public List<Post> Posts { get; } = new();
    public List<Tag> Tags { get; } = new();
    public List<Playlist> Playlists { get; } = new();
    /// <summary>Playlist id → its post ids in order.</summary>
    public Dictionary<int, List<int>> PlaylistPosts { get; } = new();
    /// <summary>User id → ids of the tags the user blacklisted.</summary>
    public Dictionary<int, List<int>> Blacklists { get; } = new();
    /// <summary>Tag group id ("blacklist-default", "prohibited") → tag ids.</summary>
    public Dictionary<string, List<int>> TagGroups { get; } = new();
    /// <summary>URL path → file, served by GET at that path.</summary>
    public Dictionary<string, StoredFile> Files { get; } = new();

    public Account? FindAccount(int userId) => Accounts.FirstOrDefault(e => e.User.Id == userId);

    /// <summary>The tag with this value (compared as FormatTagFromUrl gives it, ignoring case), created when missing.</summary>
    public Tag GetOrCreateTag(string value)
    {
        lock (Lock)
        {
            var tag = Tags.FirstOrDefault(e => string.Equals(e.Value, value, StringComparison.OrdinalIgnoreCase));
            if (tag is null)
                Tags.Add(tag = new Tag { Id = NextId(), Value = value });
            return tag;
        }
    }
}
