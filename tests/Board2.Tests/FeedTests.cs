/*
 * Tests for the home, filtered, hot, best, tag, subscription and bookmark feeds, driven through
 * the rendered client app against the shared server store. Each test publishes posts under fresh
 * tags from Unique, so a feed filtered by that tag holds only its own posts. Store state is
 * changed directly, either through Change or under Store.Lock. The UI renders asynchronously, so
 * each check on the page runs inside WaitForAssertion. Browser storage is checked through Saved
 * and seeded through Stored.
 */
using System.Text.Json;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Server;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;
using Board2.Shared.Settings;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Renrorix.Blazor.UI.Controls.Services;

namespace Board2.Tests;

public class FeedTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    /// <summary>Moves the post (and the views it had) days back.</summary>
    private void Age(int postId, int days) => Change(postId, post =>
    {
        // A chained assignment: Created moves back and Posted takes the same value. For example, a
        // post created now with days = 10 ends with both set to ten days ago.
        post.Posted = post.Created = post.Created.AddDays(-days);
        // ToList takes a snapshot first because Where is lazy. Enumerating it after RemoveAll
        // would find nothing, and no shifted copies would be added back.
        var views = Store.PostViews.Where(e => e.PostId == postId).ToList();
        Store.PostViews.RemoveAll(views.Contains);
        // Each view is replaced by a `with` copy with its time moved back by the same number of
        // days.
        Store.PostViews.AddRange(views.Select(e => e with { Time = e.Time.AddDays(-days) }));
    });

    [Fact]
    public async Task HomeFeedShowsTheFilteredPostsNewestFirstAndLoadsMoreOnScroll()
    {
        // The first post is pinned one hour in the past. The 30 copies then fall between one
        // second and thirty seconds after it, so all of them are older than now.
        var tag = Unique("tag");
        var first = await Publish(tag);
        var start = DateTime.UtcNow.AddHours(-1);
        Change(first.Id, e => e.Posted = e.Created = start);
        // 30 newer posts of the tag (none newer than now), set up in the store as copies of the published one.
        var copies = new List<int>();
        // The server reads the store concurrently, so the copies are added under its lock.
        lock (Store.Lock)
            for (var i = 1; i <= 30; i++)
            {
                // The Tags come from the stored post rather than from the published result, so
                // each copy matches the tag filter exactly as the original does.
                var copy = new Post { Id = Store.NextId(), Type = first.Type, Status = PostStatus.Ready, Width = 1, Height = 1, Created = start.AddSeconds(i),
                    Posted = start.AddSeconds(i), Uploader = first.Uploader, Tags = Store.Posts.Single(e => e.Id == first.Id).Tags, Files = first.Files };
                Store.Posts.Add(copy);
                // Inserting at the front builds the expected list newest first: copy 30, then copy
                // 29, and so on down to copy 1.
                copies.Insert(0, copy.Id);
            }
        var app = Open($"/?tags={tag}");

        // The first load shows exactly the 30 copies, which leaves the older original post for the
        // next page.
        app.WaitForAssertion(() => Assert.Equal(copies, PostIds(app)));
        Get<RenrorixUiEvents>().NotifyBottomScroll();
        // After the bottom-scroll event the original post is appended after the copies, not placed
        // among them.
        app.WaitForAssertion(() => Assert.Equal([.. copies, first.Id], PostIds(app)));
    }

    [Fact]
    public void HomePromoClosesAndIsRemembered()
    {
        // With a promo URL set, the home page renders the promo block that the test then closes.
        Get<ClientAppSettings>().MySitePromoUrl = "https://example.com/new";
        var app = Open("/");

        Tap(app, ".promo-block .close-button");

        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".promo-block")));
        Assert.Equal(["true"], Saved("hide_promo"));
    }

    [Fact]
    public async Task FiltersModalAddsATagAndATypeAndClearAllDropsThem()
    {
        var (tag, other) = (Unique("tag"), Unique("tag"));
        var both = await Publish(tag, other);
        var one = await Publish(tag);
        var app = Open($"/?tags={tag}");
        // Newest first: `one` was published after `both`.
        app.WaitForAssertion(() => Assert.Equal([one.Id, both.Id], PostIds(app)));

        Press(app, "filter_altFilters");
        Press(app, "addAdd", ".b-dialog");
        On(app, "#searchInput", e => e.Input(other));
        Tap(app, ".b-dialog .item", other);
        Press(app, "Pictures", ".b-dialog");
        Press(app, "done", ".b-dialog");

        // Adding `other` narrows the feed to the post that carries both tags. Choosing Pictures
        // shows up in the URL as type=0.
        app.WaitForAssertion(() => Assert.Equal([both.Id], PostIds(app)));
        Assert.EndsWith($"/?tags={tag},{other}&type=0", Navigation.Uri);
        Press(app, "clearClear filters");
        app.WaitForAssertion(() => Assert.Contains(one.Id, PostIds(app)));
        // Clearing the filters drops every query parameter, and the unfiltered feed again includes
        // `one`.
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    [Fact]
    public void LayoutSwitchIsKeptInStorage()
    {
        var app = Open("/");

        Press(app, "appsView");

        Button(app, "dashboardView");
        // The storage value is the integer of the layout enum, written as a string.
        Assert.Equal([$"{(int)PostGridLayout.Masonry}"], Saved("grid_view"));
    }

    [Fact]
    public async Task HotAndBestOrderTheirPeriodByLikesAndViews()
    {
        var tag = Unique("tag");
        var old = await Publish(tag);
        var liked = await Publish(tag);
        var viewed = await Publish(tag);
        // Ten days back puts the old post outside the day and week windows but inside the month
        // and all-time ones.
        Age(old.Id, 10);
        // Looping over a two-character string runs the body twice. Each pass signs up a new user,
        // so the post gets two likes from distinct users.
        foreach (var _ in "ab")
            await Get<IPostUserActionService>().Like(liked.Id, (await SignUp()).Id);
        // Three reads of the post through the service are what give it its three views.
        foreach (var _ in "abc")
            await Get<IPostService>().Get(viewed.Id);
        var app = Open($"/hot/day?tags={tag}");

        // The day window drops the aged post. Likes rank `liked` above `viewed`.
        app.WaitForAssertion(() => Assert.Equal([liked.Id, viewed.Id], PostIds(app)));
        Navigation.NavigateTo($"/hot/month?tags={tag}");
        app.WaitForAssertion(() => Assert.Equal([liked.Id, viewed.Id, old.Id], PostIds(app)));
        Navigation.NavigateTo($"/best/most_viewed/weekly?tags={tag}");
        // Ordered by views, `viewed` comes first; the week window still excludes the aged post.
        app.WaitForAssertion(() => Assert.Equal([viewed.Id, liked.Id], PostIds(app)));
        Navigation.NavigateTo($"/best/top_rated/all_time?tags={tag}");
        app.WaitForAssertion(() => Assert.Equal([liked.Id, viewed.Id, old.Id], PostIds(app)));
    }

    [Fact]
    public async Task TagPageSubscribesAndUnsubscribesAsTheSubscriptionsPageShows()
    {
        var tag = Unique("tag");
        var post = await Publish(tag);
        await SignUp();
        // A user must be signed in for the tag page to offer the subscribe button.
        var app = Open($"/tag/{tag}");

        Press(app, "notification_addSubscribe");
        app.WaitForAssertion(() => Assert.Contains($"You subscribed to the tag '{tag}'", app.Markup));
        Navigation.NavigateTo("/subscriptions");
        app.WaitForAssertion(() => Assert.Equal([post.Id], PostIds(app)));
        Press(app, "bookmarksSubscriptions");
        app.WaitForAssertion(() => Assert.Contains(tag, Dialog(app).TextContent));
        Press(app, "close", ".b-dialog");

        Navigation.NavigateTo($"/tag/{tag}");
        // Pressing the subscribed button unsubscribes. After that the subscriptions page shows a
        // prompt instead of posts.
        Press(app, "notifications_activeSubscribed");
        Button(app, "notification_addSubscribe");
        Navigation.NavigateTo("/subscriptions");
        app.WaitForAssertion(() => Assert.Contains("You must subscribe to the tag", app.Markup));
    }

    [Fact]
    public async Task TagPageFollowsTheRouteToAnotherTag()
    {
        var (owned, plain) = (Unique("tag"), Unique("tag"));
        await Publish(owned);
        await Publish(plain);
        var owner = await SignUp("owner");
        lock (Store.Lock)
            Store.Tags.Single(e => e.Value == owned).UserId = owner.Id;
        // Starting on a missing tag checks that the same page recovers from "Tag not found" when
        // the route changes to an existing tag.
        var app = Open($"/tag/{Unique("none")}");
        app.WaitForAssertion(() => Assert.Contains("Tag not found", app.Markup));

        Navigation.NavigateTo($"/tag/{owned}");
        app.WaitForAssertion(() => Assert.Contains(owner.DisplayName, app.Find(".header .title").TextContent));
        Assert.DoesNotContain("Tag not found", app.Markup);
        Navigation.NavigateTo($"/tag/{plain}");
        // A tag with no owner shows just its own value as the title.
        app.WaitForAssertion(() => Assert.Equal(plain, app.Find(".header .title").TextContent.Trim()));
    }

    [Fact]
    public async Task TagPageShowsRelatedTags()
    {
        var (tag, related) = (Unique("tag"), Unique("tag"));
        // Publishing one post with both tags is what makes `related` appear among the first tag's
        // related tags.
        await Publish(tag, related);
        var app = Open($"/tag/{tag}");

        Press(app, "listRelated tags");
        app.WaitForAssertion(() => Assert.Contains(related, Dialog(app).TextContent));
    }

    [Fact]
    public async Task BookmarksPageListsTheUsersOwnBookmarks()
    {
        var mine = await Publish(Unique("tag"));
        var theirs = await Publish(Unique("tag"));
        // Each SignUp signs in a new user. The page is opened as the last one, whose only bookmark
        // is `mine`.
        await Get<IPostUserActionService>().Bookmark(theirs.Id, (await SignUp()).Id);
        await Get<IPostUserActionService>().Bookmark(mine.Id, (await SignUp()).Id);

        var app = Open("/bookmarks");

        app.WaitForAssertion(() => Assert.Equal([mine.Id], PostIds(app)));
    }

    [Fact]
    public async Task TagSearchDialogOpensThePickedTagAndKeepsTheHistory()
    {
        var tag = Unique("tag");
        await Publish(tag);
        // The history is seeded with one entry so the test can check that the picked tag is put
        // before it.
        Stored(TagSearchDialog.HISTORY_TAGS_KEY, """[{"id":-1,"value":"earlier"}]""");
        var app = Open("/");

        Press(app, "search", "header");
        app.WaitForAssertion(() => Assert.Contains("earlier", Dialog(app).TextContent));
        On(app, "#searchInput", e => e.Input(tag));
        Tap(app, ".b-dialog .item", tag);
        app.WaitForAssertion(() => Assert.EndsWith($"/tag/{tag}", Navigation.Uri));
        // The latest saved history lists the picked tag first and the seeded entry after it.
        Assert.Equal([tag, "earlier"], JsonSerializer.Deserialize<Tag[]>(Saved(TagSearchDialog.HISTORY_TAGS_KEY)[0]!, JsonSerializerOptions.Web)!.Select(e => e.Value));

        Press(app, "search", "header");
        Tap(app, ".b-dialog .delete-history-item");
        // [^1] takes the last value written under the key; after the delete it is an empty JSON
        // array.
        app.WaitForAssertion(() => Assert.Equal("[]", Saved(TagSearchDialog.HISTORY_TAGS_KEY)[^1]));
    }

    [Fact]
    public void DiscoverTagPageOpens()
    {
        var app = Open("/discover/cat");

        // The discover route only has to render its page, which is found by the page name in the
        // markup.
        app.WaitForAssertion(() => Assert.Contains("DiscoverTagPage", app.Markup));
    }
}
