using System.Text.Json;
using Board2.Blazor.ClientApp;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Server;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;
using Board2.Shared.Settings;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Mvc.Testing;
using Renrorix.Blazor.UI.Controls.Services;

namespace Board2.Tests;

/// <summary>Helpers of the feed and post page tests.</summary>
public abstract class FeedTest(WebApplicationFactory<Program> server) : ContentTest(server)
{
    protected static string NewTag() => Unique("t");

    /// <summary>What localStorage answers for the key in the test renderer.</summary>
    protected void Stored(string key, string json) => JSInterop.Setup<string?>("localStorage.getItem", key).SetResult(json);

    /// <summary>The values the client saved under the key, oldest first.</summary>
    protected List<string?> Saved(string key) => JSInterop.Invocations["localStorage.setItem"]
        .Where(e => (string?)e.Arguments[0] == key).Select(e => (string?)e.Arguments[1]).ToList();

    /// <summary>Opens the page with the plain grid layout (the masonry one needs the browser's measures).</summary>
    protected IRenderedComponent<App> OpenGrid(string path)
    {
        Stored("grid_view", "1");
        // Rendered at the address, so no feed of another address is still loading into the grid.
        Navigation.NavigateTo(path);
        return Render<App>();
    }

    /// <summary>Clicks the element with the text, found and clicked on the renderer so no render comes in between.</summary>
    protected static void Tap(IRenderedComponent<App> app, string selector, string text = "")
    {
        Element(app, selector, text);
        app.InvokeAsync(() => app.FindAll(selector).First(e => e.TextContent.Contains(text)).Click()).GetAwaiter().GetResult();
    }

    /// <summary>The ids of the posts the grid shows, in order.</summary>
    protected static int[] Ids(IRenderedComponent<App> app) =>
        app.FindAll("a.box").Select(e => int.Parse(e.GetAttribute("href")!.Split('?')[0]["/post/".Length..])).ToArray();

    protected void Change(int postId, Action<Post> change)
    {
        lock (Store.Lock)
            change(Store.Posts.Single(e => e.Id == postId));
    }
}

public class FeedTests(WebApplicationFactory<Program> server) : FeedTest(server)
{
    private async Task<int[]> Search(SearchPostsRequest request) => (await Get<IPostSearchService>().SearchRoot(request))!.Items.Select(e => e.Id).ToArray();

    /// <summary>Moves the post (and the views it had) days back.</summary>
    private void Age(int postId, int days) => Change(postId, post =>
    {
        post.Posted = post.Created = post.Created.AddDays(-days);
        var views = Store.PostViews.Where(e => e.PostId == postId).ToList();
        Store.PostViews.RemoveAll(views.Contains);
        Store.PostViews.AddRange(views.Select(e => e with { Time = e.Time.AddDays(-days) }));
    });

    [Fact]
    public async Task HomeFeedShowsTheFilteredPostsNewestFirstAndLoadsMoreOnScroll()
    {
        var tag = NewTag();
        var first = await Publish(tag);
        var start = DateTime.UtcNow.AddHours(-1);
        Change(first.Id, e => e.Posted = e.Created = start);
        // 30 newer posts of the tag (none newer than now), set up in the store as copies of the published one.
        var copies = new List<int>();
        lock (Store.Lock)
            for (var i = 1; i <= 30; i++)
            {
                var copy = new Post { Id = Store.NextId(), Type = first.Type, Status = PostStatus.Ready, Width = 1, Height = 1, Created = start.AddSeconds(i),
                    Posted = start.AddSeconds(i), Uploader = first.Uploader, Tags = Store.Posts.Single(e => e.Id == first.Id).Tags, Files = first.Files };
                Store.Posts.Add(copy);
                copies.Insert(0, copy.Id);
            }
        var app = OpenGrid($"/?tags={tag}");

        Until(app, () => Assert.Equal(copies, Ids(app)));
        Get<RenrorixUiEvents>().NotifyBottomScroll();
        Until(app, () => Assert.Equal([.. copies, first.Id], Ids(app)));
    }

    [Fact]
    public void HomePromoClosesAndIsRemembered()
    {
        Get<ClientAppSettings>().MySitePromoUrl = "https://example.com/new";
        var app = Open("/");

        Element(app, ".promo-block .close-button").Click();

        Until(app, () => Assert.Empty(app.FindAll(".promo-block")));
        Assert.Equal(["true"], Saved("hide_promo"));
    }

    [Fact]
    public async Task FiltersModalAddsATagAndATypeAndClearAllDropsThem()
    {
        var (tag, other) = (NewTag(), NewTag());
        var both = await Publish(tag, other);
        var one = await Publish(tag);
        var app = OpenGrid($"/?tags={tag}");
        Until(app, () => Assert.Equal([one.Id, both.Id], Ids(app)));

        Button(app, "filter_altFilters").Click();
        Button(app, "addAdd", ".b-dialog").Click();
        Element(app, "#searchInput").Input(other);
        Tap(app, ".b-dialog .item", other);
        Button(app, "Pictures", ".b-dialog").Click();
        Button(app, "done", ".b-dialog").Click();

        Until(app, () => Assert.Equal([both.Id], Ids(app)));
        Assert.EndsWith($"/?tags={tag},{other}&type=0", Navigation.Uri);
        Button(app, "clearClear filters").Click();
        Until(app, () => Assert.Contains(one.Id, Ids(app)));
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    [Fact]
    public void LayoutSwitchIsKeptInStorage()
    {
        var app = OpenGrid("/");

        Button(app, "appsView").Click();

        Until(app, () => Button(app, "dashboardView"));
        Assert.Equal([$"{(int)PostGridLayout.Masonry}"], Saved("grid_view"));
    }

    [Fact]
    public async Task HotAndBestOrderTheirPeriodByLikesAndViews()
    {
        var tag = NewTag();
        var old = await Publish(tag);
        var liked = await Publish(tag);
        var viewed = await Publish(tag);
        Age(old.Id, 10);
        foreach (var _ in "ab")
            await Get<IPostUserActionService>().Like(liked.Id, (await SignUp()).Id);
        foreach (var _ in "abc")
            await Get<IPostService>().Get(viewed.Id);
        var app = OpenGrid($"/hot/day?tags={tag}");

        Until(app, () => Assert.Equal([liked.Id, viewed.Id], Ids(app)));
        Navigation.NavigateTo($"/hot/month?tags={tag}");
        Until(app, () => Assert.Equal([liked.Id, viewed.Id, old.Id], Ids(app)));
        Navigation.NavigateTo($"/best/most_viewed/weekly?tags={tag}");
        Until(app, () => Assert.Equal([viewed.Id, liked.Id], Ids(app)));
        Navigation.NavigateTo($"/best/top_rated/all_time?tags={tag}");
        Until(app, () => Assert.Equal([liked.Id, viewed.Id, old.Id], Ids(app)));
    }

    [Fact]
    public async Task TagPageSubscribesAndUnsubscribesAsTheSubscriptionsPageShows()
    {
        var tag = NewTag();
        var post = await Publish(tag);
        await SignUp();
        var app = OpenGrid($"/tag/{tag}");

        Button(app, "notification_addSubscribe").Click();
        Until(app, () => Assert.Contains($"You subscribed to the tag '{tag}'", app.Markup));
        Navigation.NavigateTo("/subscriptions");
        Until(app, () => Assert.Equal([post.Id], Ids(app)));
        Button(app, "bookmarksSubscriptions").Click();
        Until(app, () => Assert.Contains(tag, Dialog(app).TextContent));
        Button(app, "close", ".b-dialog").Click();

        Navigation.NavigateTo($"/tag/{tag}");
        Button(app, "notifications_activeSubscribed").Click();
        Button(app, "notification_addSubscribe");
        Navigation.NavigateTo("/subscriptions");
        Until(app, () => Assert.Contains("You must subscribe to the tag", app.Markup));
    }

    [Fact]
    public async Task TagPageShowsRelatedTagsAndAnAdminEditsTheTag()
    {
        var (tag, related) = (NewTag(), NewTag());
        await Publish(tag, related);
        await SignInAdmin();
        var app = OpenGrid($"/tag/{tag}");

        Button(app, "listRelated tags").Click();
        Until(app, () => Assert.Contains(related, Dialog(app).TextContent));
        Button(app, "close", ".b-dialog").Click();
        Button(app, "settingsEdit").Click();
        Button(app, "Character", ".b-dialog").Click();
        Button(app, "done", ".b-dialog").Click();

        Until(app, () => Assert.Equal(TagType.Character, Read(s => s.Tags.Single(e => e.Value == tag).Type)));
    }

    [Fact]
    public async Task BookmarksPageListsTheUsersOwnBookmarks()
    {
        var mine = await Publish(NewTag());
        var theirs = await Publish(NewTag());
        await Get<IPostUserActionService>().Bookmark(theirs.Id, (await SignUp()).Id);
        await Get<IPostUserActionService>().Bookmark(mine.Id, (await SignUp()).Id);

        var app = OpenGrid("/bookmarks");

        Until(app, () => Assert.Equal([mine.Id], Ids(app)));
    }

    [Fact]
    public async Task TagSearchDialogOpensThePickedTagAndKeepsTheHistory()
    {
        var tag = NewTag();
        await Publish(tag);
        Stored(TagSearchDialog.HISTORY_TAGS_KEY, """[{"id":-1,"value":"earlier"}]""");
        var app = Open("/");

        Button(app, "search", "header").Click();
        Until(app, () => Assert.Contains("earlier", Dialog(app).TextContent));
        Element(app, "#searchInput").Input(tag);
        Tap(app, ".b-dialog .item", tag);
        Until(app, () => Assert.EndsWith($"/tag/{tag}", Navigation.Uri));
        Assert.Equal([tag, "earlier"], JsonSerializer.Deserialize<Tag[]>(Saved(TagSearchDialog.HISTORY_TAGS_KEY)[0]!, JsonSerializerOptions.Web)!.Select(e => e.Value));

        Button(app, "search", "header").Click();
        Tap(app, ".b-dialog .delete-history-item");
        Until(app, () => Assert.Equal("[]", Saved(TagSearchDialog.HISTORY_TAGS_KEY)[^1]));
    }

    [Fact]
    public async Task TagSearchDialogCreatesACustomTag()
    {
        await SignUp();
        var value = NewTag();
        var app = Open("/upload");

        Button(app, "addAdd").Click();
        Element(app, "#searchInput").Input(value);
        Tap(app, ".b-dialog .item", $"Create tag '{value}'");
        Button(app, "Artist", ".b-dialog").Click();
        Button(app, "done", ".b-dialog").Click();

        Until(app, () => Assert.Equal(TagType.Artist, Read(s => s.Tags.Single(e => e.Value == value).Type)));
        Until(app, () => Assert.Empty(app.FindAll(".b-dialog")));
    }

    [Fact]
    public void DiscoverTagPageOpens()
    {
        var app = Open("/discover/cat");

        Until(app, () => Assert.Contains("DiscoverTagPage", app.Markup));
    }

    [Fact]
    public async Task SearchFiltersByTagsTypeStatusAndTheBlacklistItIsAskedFor()
    {
        var (tag, marked) = (NewTag(), NewTag());
        var plain = await Publish(tag);
        var both = await Publish(tag, marked);
        var video = await Publish(tag);
        var deleted = await Publish(tag);
        Change(video.Id, e => e.Type = PostType.Video);
        Change(deleted.Id, e => e.Status = PostStatus.Deleted);
        var user = await SignUp();
        lock (Store.Lock)
            Store.Blacklists[user.Id] = [Read(s => s.Tags.Single(e => e.Value == marked).Id)];
        SearchPostsRequest Request(BlacklistType blacklist = BlacklistType.None, PostType? type = null, PostStatus? status = null, string? exclude = null) =>
            new() { IncludeTags = [tag], ExcludeTags = exclude is null ? null : [exclude], BlacklistType = blacklist, Type = type, Status = status };

        Assert.Equal([video.Id, both.Id, plain.Id], await Search(Request(status: PostStatus.Deleted)));
        Assert.Equal([video.Id, plain.Id], await Search(Request(exclude: marked)));
        Assert.Equal([video.Id], await Search(Request(type: PostType.Video)));
        Assert.Equal([video.Id, plain.Id], await Search(Request(BlacklistType.User)));
        Assert.Equal([video.Id, plain.Id], await Search(Request(BlacklistType.Replace)));
        Assert.Equal([video.Id, both.Id, plain.Id], await Search(Request(BlacklistType.System)));
        // A tag the search asks for is not hidden by the blacklist.
        Assert.Equal([both.Id], await Search(new SearchPostsRequest { IncludeTags = [tag, marked], BlacklistType = BlacklistType.User }));
        await SignInAdmin();
        Assert.Equal([deleted.Id], await Search(Request(status: PostStatus.Deleted)));
    }

    [Fact]
    public async Task SearchPagesByCursorUntilTheLastPage()
    {
        var tag = NewTag();
        var posts = new List<int>();
        for (var i = 0; i < 5; i++)
            posts.Insert(0, (await Publish(tag)).Id);
        var pages = new List<(int[] Ids, string? Cursor)>();
        string Show(IEnumerable<int> ids, string? next) => $"{string.Join(",", ids)}|{next}";
        string? cursor = null;
        do
        {
            var page = (await Get<IPostSearchService>().SearchRoot(new SearchPostsRequest { IncludeTags = [tag], Take = 2, Cursor = cursor }))!;
            pages.Add((page.Items.Select(e => e.Id).ToArray(), cursor = page.Cursor));
        } while (pages[^1].Ids.Length == 2);

        Assert.Equal([Show(posts[..2], "2"), Show(posts[2..4], "4"), Show(posts[4..], "5")], pages.Select(e => Show(e.Ids, e.Cursor)));
    }

    [Fact]
    public async Task TagsAndSubscriptionsRefuseWhatTheirRulesForbid()
    {
        var user = await SignUp();
        var tags = Get<ITagService>();
        var subscriptions = Get<ITagSubscriptionService>();
        var tag = await tags.Create(new CreateTagRequest { Value = NewTag() }, user.Id);

        Assert.Equal(tag.Id, (await tags.Create(new CreateTagRequest { Value = tag.Value.ToUpperInvariant() }, user.Id)).Id);
        Assert.Equal("Enter the tag", await Refused(() => tags.Create(new CreateTagRequest { Value = " _ " }, user.Id)));
        Assert.Equal("Tag not found", await Refused(() => subscriptions.Subscribe(-1, user.Id)));
        Assert.Equal("Access denied", await Refused(() => subscriptions.Subscribe(tag.Id, user.Id + 1)));
        Assert.Equal("Access denied", await Refused(() => tags.Change(new ChangeTagRequest { TagId = tag.Id, Type = TagType.Artist })));
        await SignInAdmin();
        Assert.Equal("User not found", await Refused(() => tags.Change(new ChangeTagRequest { TagId = tag.Id, UserId = -1 })));
        lock (Store.Lock)
            Store.TagGroups["prohibited"] = [tag.Id];
        Assert.Equal("This tag is prohibited", await Refused(() => tags.Create(new CreateTagRequest { Value = tag.Value }, user.Id)));
    }
}
