using Board2.API;
using Board2.API.Dto;
using Board2.Blazor.ClientApp;
using Board2.Server;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Posts;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class PostPageTests(WebApplicationFactory<Program> server) : FeedTest(server)
{
    private IPostUserActionService Actions => Get<IPostUserActionService>();
    private int Likes(int postId) => Read(s => s.Posts.Single(e => e.Id == postId).Likes);
    private static (bool Liked, bool Bookmarked) Pair(UserActionsState state) => (state.IsLiked, state.IsBookmarked);

    /// <summary>The previous and next links of the post navigation.</summary>
    private static (string?, string?) Walk(IRenderedComponent<App> app) => (
        app.FindAll(".post-navigation a.prev").SingleOrDefault()?.GetAttribute("href"),
        app.FindAll(".post-navigation a.next").SingleOrDefault()?.GetAttribute("href"));

    private void Reopen(string path)
    {
        Navigation.NavigateTo("/");
        Navigation.NavigateTo(path);
    }

    /// <summary>Writes the text in the index-th comment form and sends it.</summary>
    private static void Comment(IRenderedComponent<App> app, int index, string text)
    {
        app.WaitForState(() => app.FindAll("input[aria-label='Comment...']").Count > index);
        var input = app.FindAll("input[aria-label='Comment...']")[index];
        input.Change(text);
        app.FindAll("input[aria-label='Comment...']")[index].Closest("form")!.Submit();
    }

    /// <summary>Publishes a video as Publish does a picture (the server keeps the bytes as they come).</summary>
    private async Task<int> PublishVideo(string tag)
    {
        await SignUp("uploader");
        var moderation = await Get<IApiClient>().PostUpload.Upload(new CreatePostWithFileRequest
        {
            Tags = [tag], Stream = new MemoryStream([0, 0, 0, 24]), FileName = "clip.mp4"
        });
        await SignInAdmin();
        await Get<IPostModerationService>().SetStatus(moderation.Id, PostModerationStatus.Approved);
        await UserState.SignOut();
        return Read(s => s.Moderations.Single(e => e.Id == moderation.Id).PostId!.Value);
    }

    [Fact]
    public async Task PostPageShowsThePictureItsInfoSuggestionsAndPlaylists()
    {
        var tag = NewTag();
        var post = await Publish(tag);
        var similar = await Publish(tag);
        var owner = await SignUp();
        var playlist = await Get<IPlaylistService>().Create(new CreatePlaylistRequest { Title = Unique("Holding"), PostId = post.Id }, owner.Id);
        var app = Open($"/post/{post.Id}");

        var src = Element(app, ".con img").GetAttribute("src")!;
        Assert.Equal($"/files/posts/{post.Id}/File_1080", src);
        Assert.Equal(Png, await Server.CreateClient().GetByteArrayAsync(src));
        Until(app, () =>
        {
            Assert.Contains(tag, app.Markup);
            Assert.Contains(post.Uploader!.DisplayName, app.Markup);
            Assert.Contains(playlist.Title, app.Markup);
            Assert.Contains(app.FindAll("a.box"), e => e.GetAttribute("href") == $"/post/{similar.Id}");
        });
    }

    [Fact]
    public async Task VideoPostsPlayThroughTheVideoScripts()
    {
        var tag = NewTag();
        var first = await PublishVideo(tag);
        var second = await PublishVideo(tag);
        var app = OpenGrid($"/?tags={tag}");
        Until(app, () => Assert.Equal([second, first], Ids(app)));

        await app.FindAll(".full-size")[0].TriggerEventAsync("onmouseenter", new MouseEventArgs());
        await app.FindAll(".full-size")[0].TriggerEventAsync("onmouseleave", new MouseEventArgs());
        Assert.Equal($"vpreview_{second}", JSInterop.VerifyInvoke("startVideo").Arguments[0]);
        Assert.Equal($"vpreview_{second}", JSInterop.VerifyInvoke("stopVideo").Arguments[0]);
        Navigation.NavigateTo($"/post/{first}");
        Until(app, () => Assert.Equal($"/files/posts/{first}/Video_720_30_x264", app.Find("#post-video source").GetAttribute("src")));
        Navigation.NavigateTo($"/post/{second}");
        Until(app, () => Assert.Equal("post-video", JSInterop.VerifyInvoke("reloadVideo").Arguments[0]));
    }

    [Fact]
    public async Task NextAndPreviousWalkTheFeedThePostCameFrom()
    {
        var tag = NewTag();
        var (a, b, c) = (await Publish(tag), await Publish(tag), await Publish(tag));
        var app = OpenGrid($"/?tags={tag}");
        Until(app, () => Assert.Equal([c.Id, b.Id, a.Id], Ids(app)));

        app.FindAll("a.box")[1].Click();
        Until(app, () => Assert.Equal(($"/post/{c.Id}?tags={tag}", $"/post/{a.Id}?tags={tag}"), Walk(app)));
        Navigation.NavigateTo(Walk(app).Item2!);
        Until(app, () => Assert.Equal(($"/post/{b.Id}?tags={tag}", null), Walk(app)));
        Until(app, () => Assert.Equal(["post-navigation", $"pn-{a.Id}", "100"], JSInterop.Invocations["postNavigation"][^1].Arguments));

        // The user's liked posts, the last liked first.
        var user = await app.InvokeAsync(() => SignUp());
        await Actions.Like(b.Id, user.Id);
        await Actions.Like(a.Id, user.Id);
        Navigation.NavigateTo($"/post/{b.Id}?pr=5&d={user.Id}");
        Until(app, () => Assert.Equal(($"/post/{a.Id}?&pr=5&d={user.Id}", null), Walk(app)));
        Navigation.NavigateTo($"/post/{c.Id}?pr=99");
        Until(app, () => Assert.Empty(app.FindAll(".post-navigation")));
    }

    [Fact]
    public async Task NavigationSettingsPinTheNavigationToTheBottom()
    {
        var post = await Publish(NewTag());
        var app = OpenGrid($"/post/{post.Id}");

        Tap(app, ".post-navigation button");
        Element(app, ".b-dialog input[type=checkbox]").Change(true);
        Dialog(app).QuerySelector("form")!.Submit();

        Until(app, () => Assert.Contains("position: fixed", app.Find(".post-navigation").GetAttribute("style")));
        Assert.Equal(["true"], Saved("pv_pin"));
    }

    [Fact]
    public async Task LikeAndBookmarkOnThePageSurviveAReload()
    {
        var post = await Publish(NewTag());
        var user = await SignUp();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "favorite_border");
        Button(app, "favorite1");
        Tap(app, "button.b-chip-button", "bookmark_border");
        Button(app, "bookmark");
        Reopen($"/post/{post.Id}");
        Button(app, "favorite1");
        Button(app, "bookmark");
        Assert.Equal((true, true), Pair(await Actions.GetState(post.Id, user.Id)));

        Tap(app, "button.b-chip-button", "favorite1");
        Button(app, "bookmark_border");
        Reopen($"/post/{post.Id}");
        Button(app, "favorite_border");
        Button(app, "bookmark_border");
        Assert.Equal(0, Likes(post.Id));
    }

    [Fact]
    public async Task GridPostActionsLikeAndBookmark()
    {
        var tag = NewTag();
        var post = await Publish(tag);
        var user = await SignUp();
        Stored("grid_view", "2");
        Navigation.NavigateTo($"/?tags={tag}");
        var app = Render<App>();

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
        var post = await Publish(NewTag());
        await SignUp();
        var app = Open($"/post/{post.Id}");

        Comment(app, 0, "First words");
        Tap(app, ".actions .b-hover", "reply");
        Comment(app, 1, "An answer");
        Until(app, () =>
        {
            var comments = Read(s => s.Comments.Where(e => e.TargetId == post.Id).OrderBy(e => e.Id).ToList());
            Assert.Equal(["First words:", $"An answer:{comments[0].Id}"], comments.Select(e => $"{e.Content}:{e.ParentId}"));
        });
        Tap(app, ".like-container .icon", "favorite_border");
        Until(app, () => Assert.Equal("1", app.Find(".likes-count").TextContent));

        await app.InvokeAsync(() => SignInAdmin());
        Reopen($"/post/{post.Id}");
        Tap(app, ".like-container .icon", "delete");
        Until(app, () => Assert.DoesNotContain("First words", app.Markup));
        Assert.Empty(Read(s => s.Comments.Where(e => e.TargetId == post.Id).ToList()));
        Assert.Equal(0, Read(s => s.Posts.Single(e => e.Id == post.Id).Comments));
    }

    [Fact]
    public async Task PostActionsDialogDownloadsTheFileAndSendsAReport()
    {
        var post = await Publish(NewTag());
        var user = await SignUp();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "more_horiz");
        Tap(app, ".b-dialog button", "Download");
        Until(app, () => Assert.Equal([$"post-{post.Id}.png", $"/files/posts/{post.Id}/PreviewFile"], JSInterop.VerifyInvoke("triggerFileDownload").Arguments));
        Tap(app, "button.b-chip-button", "more_horiz");
        Tap(app, ".b-dialog button", "Report");
        Dialog(app).QuerySelector("form")!.Submit();
        Until(app, () => Assert.Contains("Required", Dialog(app).TextContent));
        Element(app, ".b-dialog textarea[aria-label=Message]").Change("A copy of another post");
        Dialog(app).QuerySelector("form")!.Submit();

        Until(app, () => Assert.Contains(Read(s => s.PostReports.ToList()), e => e.PostId == post.Id && e.UserId == user.Id && e.Message == "A copy of another post"));
    }

    [Fact]
    public async Task AnAdminChangesThePostStatus()
    {
        var post = await Publish(NewTag());
        await SignInAdmin();
        var app = Open($"/post/{post.Id}");

        Tap(app, "button.b-chip-button", "settings");
        Tap(app, ".b-dialog button", "Deleted");

        Until(app, () => Assert.Equal(PostStatus.Deleted, Read(s => s.Posts.Single(e => e.Id == post.Id).Status)));
        Reopen($"/post/{post.Id}");
        Until(app, () => Assert.Contains("Post was deleted", app.Markup));
    }

    [Fact]
    public async Task LikesAndBookmarksAreKeptPerUserWhereTheRulesAllow()
    {
        var post = await Publish(NewTag());
        var first = await SignUp();
        await Actions.Like(post.Id, first.Id);
        await Actions.Like(post.Id, first.Id);
        var second = await SignUp();

        Assert.Equal((false, true), Pair(await Actions.Bookmark(post.Id, second.Id)));
        Assert.Equal(1, Likes(post.Id));
        Assert.Equal((true, true), Pair(await Actions.Like(post.Id, second.Id)));
        Assert.Equal(2, Likes(post.Id));
        await Actions.Unlike(post.Id, second.Id);
        Assert.Equal((false, false), Pair(await Actions.GetState(post.Id, second.Id)));
        Assert.Equal(1, Likes(post.Id));
        Assert.Equal("Access denied", await Refused(() => Actions.Like(post.Id, first.Id)));
        Change(post.Id, e => e.Status = PostStatus.Deleted);
        Assert.Equal("The post is not published", await Refused(() => Actions.Bookmark(post.Id, second.Id)));
    }

    [Fact]
    public async Task CommentsAndReportsRefuseWhatTheirRulesForbid()
    {
        var post = await Publish(NewTag());
        var comments = Get<ICommentService<PostComment>>();
        var reports = Get<IPostReportService>();
        var author = await SignUp();

        Assert.Equal("A comment has 1 to 2000 characters", await Refused(() => comments.Add(post.Id, null, author.Id, "  ")));
        Assert.Equal("Comment not found", await Refused(() => comments.Add(post.Id, -1, author.Id, "Hello")));
        await comments.Add(post.Id, null, author.Id, "Mine");
        var id = Read(s => s.Comments.Single(e => e.TargetId == post.Id)).Id;
        await SignUp();
        Assert.Equal("Access denied", await Refused(() => comments.Delete(id)));
        Assert.Equal("A report has 1 to 1000 characters", await Refused(() => reports.Create(new CreatePostReportDto { PostId = post.Id, Message = " " }, null)));
        Assert.Equal("Post not found", await Refused(() => reports.Create(new CreatePostReportDto { PostId = -1, Message = "Bad" }, null)));
        Assert.Equal("Access denied", await Refused(() => reports.Create(new CreatePostReportDto { PostId = post.Id, Message = "Bad" }, author.Id)));
    }

    [Fact]
    public async Task SuggestionsArePostsSharingTheMostTagsOutsideTheBlacklist()
    {
        var (a, b, hidden) = (NewTag(), NewTag(), NewTag());
        var post = await Publish(a, b);
        var one = await Publish(a);
        var two = await Publish(a, b);
        await Publish(a, hidden);
        await Publish(NewTag());
        var user = await SignUp();
        lock (Store.Lock)
            Store.Blacklists[user.Id] = [Store.Tags.Single(e => e.Value == hidden).Id];

        Assert.Equal([two.Id, one.Id], (await Get<IPostSuggestionsService>().Get(post.Id)).Select(e => e.Id));
    }
}
