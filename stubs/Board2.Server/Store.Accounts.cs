// Stand-in for the Board2 back end: the accounts area's own data (mailed callbacks, user follows) and user look-ups.
using System.Text.Json;
using Board2.Shared.Extensions;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using Core.Enums;

namespace Board2.Server;

public partial class Store
{
    /// <summary>Mailed one-time actions not carried out yet.</summary>
    public List<WebCallback> WebCallbacks { get; } = new();
    /// <summary>Who follows whom, oldest first; counted in both users' UserData (Following, Followers).</summary>
    public List<(int UserId, int TargetId)> UserFollows { get; } = new();

    /// <summary>The live account with this email, ignoring case; deleted accounts free their email.</summary>
    public Account? FindAccountByEmail(string email) => Accounts.FirstOrDefault(e =>
        !e.User.HasAttribute(UserAttribute.Deleted) && string.Equals(e.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>The account with this user name, ignoring case (deleted ones too: they keep their name).</summary>
    public Account? FindAccountByUserName(string userName) => Accounts.FirstOrDefault(e =>
        string.Equals(e.User.UserName, userName.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>A copy of the user to hand out, so later changes do not race its serialization; null when unknown.</summary>
    public User? UserCopy(int userId)
    {
        lock (Lock)
            return FindAccount(userId) is { } account ? CopyUser(account.User) : null;
    }

    /// <summary>A copy whose post counts (published uploads, likes of published posts) are counted now; callers hold Lock.</summary>
    public User CopyUser(User user)
    {
        var copy = JsonSerializer.Deserialize<User>(JsonSerializer.SerializeToUtf8Bytes(user))!;
        var published = Posts.Where(e => (e.Status & PostStatus.Ready) != 0).ToDictionary(e => e.Id);
        copy.Data ??= new();
        copy.Data.PostsUploaded = published.Values.Count(e => e.Uploader?.Id == user.Id);
        copy.Data.Likes = PostLikes.Count(e => e.UserId == user.Id && published.ContainsKey(e.PostId));
        return copy;
    }
}
