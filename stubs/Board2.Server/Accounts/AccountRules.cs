// Stand-in for the Board2 back end: the accounts area's rules (checks of input, images, follows, deletion).
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Identity;
using Board2.Shared.Enums;
using Board2.Shared.Models;
using Core.Enums;

namespace Board2.Server.Accounts;

public static partial class AccountRules
{
    /// <summary>The largest image a user may upload (the client crops to at most this).</summary>
    public const int MaxImageBytes = 2048000;

    [GeneratedRegex(@"^[\w-\.+]+@([\w-]+\.)+[\w-]{2,}$")]
    private static partial Regex EmailPattern();
    // The link pattern of the client's AddLinkDialog.
    [GeneratedRegex(@"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$")]
    private static partial Regex LinkPattern();


    /// <summary>The account of this id; refuses an unknown id.</summary>
    public static Account Get(Store store, int userId) => store.FindAccount(userId) ?? throw Session.Refuse("User not found");

    public static string CheckEmail(string? email) =>
        email?.Trim() is { } value && EmailPattern().IsMatch(value) ? value : throw Session.Refuse("Invalid email");

    /// <summary>Passwords have 8 to 32 characters, as the client's forms say.</summary>
    public static string CheckPassword(string? password) =>
        password is { Length: >= 8 and <= 32 } ? password : throw Session.Refuse("Password must have 8 to 32 characters");

    private static readonly PasswordHasher<Account> Hasher = new();

    /// <summary>The form a password is stored in: a salted hash, from which it can't be read back.</summary>
    public static string HashPassword(string password) => Hasher.HashPassword(null!, password);

    public static bool PasswordMatches(Account account, string? password) =>
        password is not null && Hasher.VerifyHashedPassword(account, account.PasswordHash, password) != PasswordVerificationResult.Failed;

    public static string[] CheckLinks(string[]? urls)
    {
        var links = (urls ?? []).Select(e => e.Trim()).Where(e => e.Length > 0).Distinct().ToArray();
        return links.FirstOrDefault(e => e.Length > 256 || !LinkPattern().IsMatch(e)) is { } bad ? throw Session.Refuse($"Invalid link: {bad}") : links;
    }

    /// <summary>A free user name made from an email's local part, e.g. "john.doe@x.org" → "john_doe" (or "john_doe2" when taken).</summary>
    public static string FreeUserName(Store store, string email)
    {
        var name = Regex.Replace(email.Split('@')[0], "[^A-Za-z0-9_-]", "_");
        if (name.Length < 3)
            name = "user_" + name;
        name = name[..Math.Min(name.Length, 28)];
        var free = name;
        for (var i = 2; store.FindAccountByUserName(free) is not null; i++)
            free = name + i;
        return free;
    }

    /// <summary>The uploaded bytes and their image type; refuses what is no JPEG, PNG, GIF or WebP image, or is too large.</summary>
    public static async Task<StoredFile> ReadImage(Stream stream)
    {
        using var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer);
        var b = buffer.ToArray();
        if (b.Length > MaxImageBytes)
            throw Session.Refuse("Image is too large");
        var type = b switch
        {
            [0xFF, 0xD8, 0xFF, ..] => "image/jpeg",
            [0x89, 0x50, 0x4E, 0x47, ..] => "image/png",
            [0x47, 0x49, 0x46, 0x38, ..] => "image/gif",
            [0x52, 0x49, 0x46, 0x46, _, _, _, _, 0x57, 0x45, 0x42, 0x50, ..] => "image/webp",
            _ => throw Session.Refuse("Not an image")
        };
        return new StoredFile(b, type);
    }

    /// <summary>Starts or ends a follow and keeps both users' counters; does nothing when already so.</summary>
    public static void SetFollow(Store store, int userId, int targetId, bool follow)
    {
        if (store.UserFollows.Contains((userId, targetId)) == follow)
            return;
        if (follow)
            store.UserFollows.Add((userId, targetId));
        else
            store.UserFollows.Remove((userId, targetId));
        var change = follow ? 1 : -1;
        (Get(store, userId).User.Data ??= new()).Following += change;
        (Get(store, targetId).User.Data ??= new()).Followers += change;
    }

    /// <summary>A new mailed action for the user; an earlier one of the same type stops working.</summary>
    public static WebCallback NewCallback(Store store, int userId, WebCallbackType type, string? value = null)
    {
        store.WebCallbacks.RemoveAll(e => e.UserId == userId && e.Type == type);
        var callback = new WebCallback { Guid = Guid.NewGuid(), Type = type, UserId = userId, Value = value };
        store.WebCallbacks.Add(callback);
        return callback;
    }

    /// <summary>
    /// Deleting keeps the account (marked Deleted, so its profile says so and its posts keep their
    /// uploader) but signs it out everywhere, frees its email and ends its follows, callbacks and blacklist.
    /// </summary>
    public static void Delete(Store store, Account account)
    {
        var id = account.User.Id;
        account.User.Attributes = [.. (account.User.Attributes ?? []).Append(UserAttribute.Deleted).Distinct()];
        foreach (var token in store.Tokens.Where(e => e.Value == id).Select(e => e.Key).ToList())
            store.Tokens.Remove(token);
        foreach (var (user, target) in store.UserFollows.Where(e => e.UserId == id || e.TargetId == id).ToList())
            SetFollow(store, user, target, false);
        store.WebCallbacks.RemoveAll(e => e.UserId == id);
        store.Blacklists.Remove(id);
    }
}
