// Stand-in for the Board2 back end: a user's public profile (IUserDataService): description, links, background.
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.Server.Accounts;

public class UserDataService(Store store, Session session) : IUserDataService
{
    public Task<User> Get(int userId) => Task.FromResult(store.UserCopy(userId) ?? throw Session.Refuse("User not found"));

    /// <summary>Descriptions have at most 256 characters; an empty one removes it.</summary>
    public Task SetDescription(int userId, string? description)
    {
        var text = string.IsNullOrWhiteSpace(description) ? null : description.Trim();
        if (text?.Length > 256)
            throw Session.Refuse("Maximum 256 characters");
        return Change(userId, data => data.Description = text);
    }

    public Task SetUrls(int userId, string[] urls)
    {
        var links = AccountRules.CheckLinks(urls);
        return Change(userId, data => data.Urls = links);
    }

    public async Task UploadBackgroundImage(int userId, Stream image)
    {
        session.RequireSelf(userId);
        var file = await AccountRules.ReadImage(image);
        await Change(userId, data =>
        {
            store.Files[$"/users/{userId}/bg-600.jpg"] = file;
            data.ProfileImageDate = DateTime.UtcNow;
        });
    }

    public Task DeleteBackgroundImage(int userId) => Change(userId, data =>
    {
        store.Files.Remove($"/users/{userId}/bg-600.jpg");
        data.ProfileImageDate = null;
    });

    private Task Change(int userId, Action<UserData> change)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            change(AccountRules.Get(store, userId).User.Data ??= new());
        return Task.CompletedTask;
    }
}
