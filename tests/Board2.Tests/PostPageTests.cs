/*
 * Tests for the post page and the post actions, driven through the rendered app against the shared
 * server store. They cover the displayed content, video script calls, feed navigation, likes,
 * bookmarks, comments, downloads, reports and admin status changes. Outcomes are checked in three
 * places: the markup, the JS interop calls recorded by bUnit, and the store, read through Read or
 * through the user action service. The helpers wrap the repeated steps: opening a page again,
 * writing a comment and reading the navigation links.
 */
using Board2.Blazor.ClientApp;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Board2.Shared.Settings;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class PostPageTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    private IPostUserActionService Actions => Get<IPostUserActionService>();
    private int Likes(int postId) => Read(s => s.Posts.Single(e => e.Id == postId).Likes);
    /// <summary>
    /// Reduces the action state to the two flags these tests check.
    /// </summary>
    private static (bool Liked, bool Bookmarked) Pair(UserActionsState state) => (state.IsLiked, state.IsBookmarked);

    /// <summary>The previous and next links of the post navigation.</summary>
    private static (string?, string?) Walk(IRenderedComponent<App> app) => (
        app.FindAll(".post-navigation a.prev").SingleOrDefault()?.GetAttribute("href"),
        app.FindAll(".post-navigation a.next").SingleOrDefault()?.GetAttribute("href"));

    /// <summary>
    /// Passing through the home page makes the post page load again from the current server state,
    /// instead of staying on the same route.
    /// </summary>
    private void Reopen(string path)
    {
        Navigation.NavigateTo("/");
        Navigation.NavigateTo(path);
    }

    /// <summary>Writes the text in the index-th comment form and sends it.</summary>
    private static void Comment(IRenderedComponent<App> app, int index, string text)
    {
        // Waits until at least index + 1 comment forms are on the page; a reply form only appears
        // after the reply button is tapped.
        app.WaitForState(() => app.FindAll("input[aria-label='Comment...']").Count > index);
        var input = app.FindAll("input[aria-label='Comment...']")[index];
        input.Change(text);
        // The input is looked up again after the change, so the submit uses the form from the
        // latest render.
        app.FindAll("input[aria-label='Comment...']")[index].Closest("form")!.Submit();
    }

    /// <summary>Publishes a video as Publish does a picture (the server keeps the bytes as they come).</summary>
    private async Task<int> PublishVideo(string tag) => (await PublishFile("clip.mp4", [0, 0, 0, 24], [tag])).Id;

    [Fact]
    public async Task PostPageShowsThePictureItsInfoSuggestionsAndPlaylists()
    {
        var tag = Unique("tag");
        var post = await Publish(tag);
        var similar = await Publish(tag);
        var owner = await SignUp();
        // Creating the playlist with PostId puts the post in it, so the page can list the
        // playlist.
        var playlist = await Get<IPlaylistService>().Create(new CreatePlaylistRequest { Title = Unique("Holding"), PostId = post.Id }, owner.Id);
        var head = Render<HeadOutlet>();
        var app = Open($"/post/{post.Id}");

        var src = Element(app, ".con img").GetAttribute("src")!;
        Assert.Equal($"/files/posts/{post.Id}/File_1080", src);
        // The served file must be byte for byte the uploaded picture.
        Assert.Equal(Png, await Server.CreateClient().GetByteArrayAsync(src));
        app.WaitForAssertion(() =>
        {
            Assert.Contains(tag, app.Markup);
            Assert.Contains(post.Uploader!.DisplayName, app.Markup);
            Assert.Contains(playlist.Title, app.Markup);
            // The other post with the same tag must appear among the suggestion links.
            Assert.Contains(app.FindAll("a.box"), e => e.GetAttribute("href") == $"/post/{similar.Id}");
        });
        // The og:url meta tag is rendered in the head outlet, which is rendered separately from
        // the app.
        head.WaitForAssertion(() => Assert.Equal($"{Get<ClientAppSettings>().SiteUrl}/post/{post.Id}", head.Find("meta[property='og:url']").GetAttribute("content")));
    }

    [Fact]
    public async Task VideoPostsPlayThroughTheVideoScripts()
    {
        var tag = Unique("tag");
        var first = await PublishVideo(tag);
        var second = await PublishVideo(tag);
        var app = Open($"/?tags={tag}");
        app.WaitForAssertion(() => Assert.Equal([second, first], PostIds(app)));

        // The first grid item is `second`, the newest, so its preview id is what the video scripts
        // receive.
        await app.FindAll(".full-size")[0].TriggerEventAsync("onmouseenter", new MouseEventArgs());
        await app.FindAll(".full-size")[0].TriggerEventAsync("onmouseleave", new MouseEventArgs());
        Assert.Equal($"vpreview_{second}", JSInterop.VerifyInvoke("startVideo").Arguments[0]);
        Assert.Equal($"vpreview_{second}", JSInterop.VerifyInvoke("stopVideo").Arguments[0]);
        Navigation.NavigateTo($"/post/{first}");
        app.WaitForAssertion(() => Assert.Equal($"/files/posts/{first}/Video_720_30_x264", app.Find("#post-video source").GetAttribute("src")));
        // The video is reloaded once the new post's source is on the page.
        var reloaded = new List<string>();
        // The handler records the element id together with the source that is on the page at the
        // moment of the call. This proves the reload runs only after the new source is rendered.
        JSInterop.SetupVoid("reloadVideo", e =>
        {
            reloaded.Add($"{e.Arguments[0]} {app.FindAll("#post-video source").SingleOrDefault()?.GetAttribute("src")}");
            return true;
        }).SetVoidResult();
        Navigation.NavigateTo($"/post/{second}");
        app.WaitForAssertion(() => Assert.Equal($"post-video /files/posts/{second}/Video_720_30_x264", reloaded.LastOrDefault()));
    }

    [Fact]
    public async Task NextAndPreviousWalkTheFeedThePostCameFrom()
    {
        var tag = Unique("tag");
        var (a, b, c) = (await Publish(tag), await Publish(tag), await Publish(tag));
        var app = Open($"/?tags={tag}");
        app.WaitForAssertion(() => Assert.Equal([c.Id, b.Id, a.Id], PostIds(app)));

        // Index 1 is `b`, the middle post, so it has both a previous link and a next link.
        app.FindAll("a.box")[1].Click();
        app.WaitForAssertion(() => Assert.Equal(($"/post/{c.Id}?tags={tag}", $"/post/{a.Id}?tags={tag}"), Walk(app)));
        Navigation.NavigateTo(Walk(app).Item2!);
        // `a` is the last post of the feed, so it has no next link.
        app.WaitForAssertion(() => Assert.Equal(($"/post/{b.Id}?tags={tag}", null), Walk(app)));
        // The last postNavigation call receives the navigation element id, the id of the current
        // post's item and 100.
        app.WaitForAssertion(() => Assert.Equal(["post-navigation", $"pn-{a.Id}", "100"], JSInterop.Invocations["postNavigation"][^1].Arguments));

        // The user's liked posts, the last liked first.
        var user = await app.InvokeAsync(() => SignUp());
        await Actions.Like(b.Id, user.Id);
        await Actions.Like(a.Id, user.Id);
        Navigation.NavigateTo($"/post/{b.Id}?pr=5&d={user.Id}");
        // In the liked feed `a`, liked last, comes first, so `b` gets `a` as its previous post and
        // has no next post.
        app.WaitForAssertion(() => Assert.Equal(($"/post/{a.Id}?&pr=5&d={user.Id}", null), Walk(app)));
        Navigation.NavigateTo($"/post/{c.Id}?pr=99");
        // With this pr value the page shows no navigation at all.
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".post-navigation")));
    }

    [Fact]
    public async Task NavigationSettingsPinTheNavigationToTheBottom()
    {
        var post = await Publish(Unique("tag"));
        var app = Open($"/post/{post.Id}");

        Tap(app, ".post-navigation button");
        On(app, ".b-dialog input[type=checkbox]", e => e.Change(true));
        Submit(app, ".b-dialog form");

        app.WaitForAssertion(() => Assert.Contains("position: fixed", app.Find(".post-navigation").GetAttribute("style")));
        // The pin setting is kept in storage as well as being applied to the style.
        Assert.Equal(["true"], Saved("pv_pin"));
    }

    [Fact]
    public async Task LikeAndBookmarkOnThePageSurviveAReload()
    {
        var post = await Publish(Unique("tag"));
        var user = await SignUp();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "favorite_border");
        Button(app, "favorite1");
        Tap(app, "button.b-chip-button", "bookmark_border");
        Button(app, "bookmark");
        Reopen($"/post/{post.Id}");
        Button(app, "favorite1");
        Button(app, "bookmark");
        // After the reload the state comes from the server, which confirms that both actions were
        // saved for this user.
        Assert.Equal((true, true), Pair(await Actions.GetState(post.Id, user.Id)));

        Tap(app, "button.b-chip-button", "favorite1");
        Button(app, "bookmark_border");
        Reopen($"/post/{post.Id}");
        Button(app, "favorite_border");
        Button(app, "bookmark_border");
        // Taking the like back leaves the post with no likes.
        Assert.Equal(0, Likes(post.Id));
    }

    [Fact]
    public async Task GridPostActionsLikeAndBookmark()
    {
        var tag = Unique("tag");
        var post = await Publish(tag);
        var user = await SignUp();
        // Seeding the grid layout before opening the feed makes the grid show the like and
        // bookmark buttons.
        Stored("grid_view", "2");
        var app = Open($"/?tags={tag}");

        Tap(app, "button.b-chip-button", "favorite_border");
        Button(app, "favorite1");
        Tap(app, "button.b-chip-button", "bookmark_border");
        Button(app, "bookmark");

        Assert.Equal((true, true), Pair(await Actions.GetState(post.Id, user.Id)));
        Assert.Equal(1, Likes(post.Id));
    }

    [Fact]
    public async Task CommentsAreAddedAnsweredLikedAndDeletedByAnAdmin()
    {
        var post = await Publish(Unique("tag"));
        await SignUp();
        var app = Open($"/post/{post.Id}");

        Comment(app, 0, "First words");
        Tap(app, ".actions .b-hover", "reply");
        Comment(app, 1, "An answer");
        app.WaitForAssertion(() =>
        {
            var comments = Read(s => s.Comments.Where(e => e.TargetId == post.Id).OrderBy(e => e.Id).ToList());
            // Each comment is written as "content:parent". The first comment has no parent, so
            // nothing follows its colon. The answer carries the first comment's id.
            Assert.Equal(["First words:", $"An answer:{comments[0].Id}"], comments.Select(e => $"{e.Content}:{e.ParentId}"));
        });
        Tap(app, ".like-container .icon", "favorite_border");
        app.WaitForAssertion(() => Assert.Equal("1", app.Find(".likes-count").TextContent));

        // The admin is signed in through the renderer's dispatcher, then the page is opened again
        // so it shows the admin's delete action.
        await app.InvokeAsync(() => SignInAdmin());
        Reopen($"/post/{post.Id}");
        Tap(app, ".like-container .icon", "delete");
        app.WaitForAssertion(() => Assert.DoesNotContain("First words", app.Markup));
        // Deleting the first comment also removes its answer, so no comments of the post remain in
        // the store.
        Assert.Empty(Read(s => s.Comments.Where(e => e.TargetId == post.Id).ToList()));
        // The post's comment count drops back to zero with them.
        Assert.Equal(0, Read(s => s.Posts.Single(e => e.Id == post.Id).Comments));
    }

    [Fact]
    public async Task PostActionsDialogDownloadsTheFileAndSendsAReport()
    {
        var post = await Publish(Unique("tag"));
        var user = await SignUp();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "more_horiz");
        Tap(app, ".b-dialog button", "Download");
        // The download is handed to the browser script with a file name built from the post id and
        // the URL of the preview file.
        app.WaitForAssertion(() => Assert.Equal([$"post-{post.Id}.png", $"/files/posts/{post.Id}/PreviewFile"], JSInterop.VerifyInvoke("triggerFileDownload").Arguments));
        Tap(app, "button.b-chip-button", "more_horiz");
        Tap(app, ".b-dialog button", "Report");
        Submit(app, ".b-dialog form");
        // An empty report is refused until a message is given.
        app.WaitForAssertion(() => Assert.Contains("Required", Dialog(app).TextContent));
        On(app, ".b-dialog textarea[aria-label=Message]", e => e.Change("A copy of another post"));
        Submit(app, ".b-dialog form");

        app.WaitForAssertion(() => Assert.Contains(Read(s => s.PostReports.ToList()), e => e.PostId == post.Id && e.UserId == user.Id && e.Message == "A copy of another post"));
    }

    [Fact]
    public async Task AnAdminChangesThePostStatus()
    {
        var post = await Publish(Unique("tag"));
        await SignInAdmin();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "settings");
        Tap(app, ".b-dialog button", "Deleted");

        // Choosing Deleted in the settings dialog writes the new status to the stored post.
        app.WaitForAssertion(() => Assert.Equal(PostStatus.Deleted, Read(s => s.Posts.Single(e => e.Id == post.Id).Status)));
        Reopen($"/post/{post.Id}");
        // The page opened again shows the deleted notice instead of the post.
        app.WaitForAssertion(() => Assert.Contains("Post was deleted", app.Markup));
    }
}
