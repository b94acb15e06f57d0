using AngleSharp.Dom;
using Board2.API;
using Board2.API.Dto;
using Board2.Blazor.ClientApp;
using Board2.Server;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Posts;
using Bunit;
using Core.Enums;
using Core.Exceptions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Tests;

/// <summary>Helpers of the upload, moderation and playlist tests.</summary>
public abstract class ContentTest(WebApplicationFactory<Program> server) : ClientTest(server)
{

    // The first render of a page in a run may take seconds while the code warms up.
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected static void Until(IRenderedComponent<App> app, Action assertion) => app.WaitForAssertion(assertion, Wait);

    /// <summary>Waits for the first element of the selector whose text (whitespace dropped) holds this text, or is it when exact.</summary>
    protected static IElement Element(IRenderedComponent<App> app, string selector, string text = "", bool exact = false)
    {
        IElement? found = null;
        app.WaitForState(() => (found = app.FindAll(selector).FirstOrDefault(e =>
        {
            var content = string.Concat(e.TextContent.Where(c => !char.IsWhiteSpace(c)));
            return exact ? content == text.Replace(" ", "") : content.Contains(text.Replace(" ", ""));
        })) is not null, Wait);
        return found!;
    }

    protected static IElement Button(IRenderedComponent<App> app, string text, string scope = "") => Element(app, scope + " button", text, true);

    /// <summary>The newest open dialog.</summary>
    protected static IElement Dialog(IRenderedComponent<App> app) => app.WaitForElements(".b-dialog", Wait).Last();

}

public class UploadModerationTests(WebApplicationFactory<Program> server) : ContentTest(server)
{
    private IPostModerationService Moderation => Get<IPostModerationService>();
    private PostModeration Entry(int id) => Read(s => s.Moderations.Single(e => e.Id == id));

    [Fact]
    public async Task UploadPageSendsTheFileTagsAndSourcesAndOpensTheNewEntry()
    {
        var user = await SignUp();
        var app = Open("/upload");
        Button(app, "UPLOAD").Click();
        Until(app, () => Assert.Contains("You have to browse file first", app.Markup));

        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "red.png"));
        var tag = Unique("tag");
        Button(app, "addAdd").Click();
        Element(app, "#searchInput").Input(tag);
        Element(app, ".item-container .item", "Create tag").Click();
        Button(app, "done", ".b-dialog-actions").Click();
        Button(app, "Add source").Click();
        Element(app, "input[aria-label=Url]").Change("https://example.com/art");
        Dialog(app).QuerySelector("form")!.Submit();
        Until(app, () => Assert.Contains("example.com/art", app.Markup));
        Button(app, "UPLOAD").Click();

        Until(app, () => Assert.Matches(@"/post/moderation/\d+$", Navigation.Uri));
        var entry = Entry(int.Parse(Navigation.Uri.Split('/')[^1]));
        Assert.Equal((user.Id, PostModerationStatus.Pending, 1, 1), (entry.Author.Id, entry.Status, entry.Width, entry.Height));
        Assert.Equal([tag], entry.Tags!);
        Assert.Equal(["https://example.com/art"], entry.Sources!);
        Assert.Equal(Png, Read(s => s.Files[$"/files/moderation/{entry.Id}/Original"].Data));
    }

    [Fact]
    public async Task UploadRefusesGuestsEmptyFilesOtherFileTypesAndProhibitedTags()
    {
        Assert.Equal("Sign in first", await Refused(() => Upload("a")));
        await SignUp();
        var api = Get<IApiClient>().PostUpload;
        Assert.Equal("The file is empty", await Refused(() => api.Upload(new CreatePostWithFileRequest { Stream = new MemoryStream(), FileName = "a.png" })));
        Assert.Equal("Only pictures and videos can be uploaded",
            await Refused(() => api.Upload(new CreatePostWithFileRequest { Stream = new MemoryStream([1, 2]), FileName = "a.txt" })));

        var banned = await Get<ITagService>().Create(new CreateTagRequest { Value = Unique("banned"), Type = TagType.General }, UserState.GetUser()!.Id);
        await SignInAdmin();
        await Get<ITagGroupService>().Save("prohibited", [banned.Id]);
        Assert.Equal($"The tag \"{banned.Value}\" is prohibited", await Refused(() => Upload("fine", banned.Value.ToUpper())));
        await Get<ITagGroupService>().Save("prohibited", []);
    }

    [Fact]
    public async Task VotingKeepsOneVotePerUserAndMovesItBetweenUpAndDown()
    {
        await SignUp();
        var entry = await Upload("cat");
        var voter = await SignUp("voter");
        var app = Open($"/post/moderation/{entry.Id}");

        Button(app, "thumb_upVote up (0)").Click();
        Button(app, "thumb_upVote up (1)");
        Button(app, "thumb_downVote down (0)").Click();
        Button(app, "thumb_downVote down (1)");
        Button(app, "thumb_upVote up (0)");

        Assert.Equal((0, 1), (Entry(entry.Id).VotesUp, Entry(entry.Id).VotesDown));
        Assert.Equal(PostModerationVoteType.Down, Read(s => s.ModerationVotes.Single(e => e.PostModerationId == entry.Id)).Type);
        Assert.Equal(voter.Id, (await Moderation.GetUserVote(entry.Id, voter.Id))!.UserId);
    }

    [Fact]
    public async Task ApproveTurnsTheEntryIntoAPublishedPost()
    {
        var tag = Unique("cat");
        var author = await SignUp();
        var entry = await Upload(tag);
        await SignInAdmin();
        var app = Open($"/post/moderation/{entry.Id}");

        Button(app, "Approve").Click();

        Until(app, () => Assert.Contains("Status was changed", app.Markup));
        var post = (await Get<IPostService>().Get(Entry(entry.Id).PostId!.Value))!;
        Assert.Equal((PostModerationStatus.Approved, PostStatus.Ready, author.Id), (Entry(entry.Id).Status, post.Status, post.Uploader.Id));
        Assert.Equal([tag], post.Tags!.Select(e => e.Value));
        var found = await Get<IPostSearchService>().SearchRoot(new() { Take = 100 });
        Assert.Contains(found!.Items, e => e.Id == post.Id);
    }

    [Fact]
    public async Task RejectAsksForAReasonAndKeepsIt()
    {
        await SignUp();
        var entry = await Upload("cat");
        await SignInAdmin();
        var app = Open($"/post/moderation/{entry.Id}");

        Button(app, "Reject").Click();
        Dialog(app).QuerySelector("form")!.Submit();
        Until(app, () => Assert.Contains("You must provide message", Dialog(app).TextContent));
        Element(app, "textarea[aria-label=Message]").Change("Blurry");
        Dialog(app).QuerySelector("form")!.Submit();

        Until(app, () => Assert.Equal((PostModerationStatus.Rejected, "Blurry"), (Entry(entry.Id).Status, Entry(entry.Id).Error)));
        var again = Open($"/post/moderation/{entry.Id}");
        Until(again, () => Assert.Contains("Reason: Blurry", again.Markup));
    }

    [Fact]
    public async Task StatusDialogSetsTheChosenStatus()
    {
        await SignUp();
        var entry = await Upload("cat");
        await SignInAdmin();
        var app = Open($"/post/moderation/{entry.Id}");

        Button(app, "settingsSet status").Click();
        // The rows render again once the current status has loaded (it is then the primary one).
        Element(app, ".b-dialog-content div.b-text-primary", "Pending");
        Element(app, ".b-dialog-content div", "Rejected", true).Click();

        Until(app, () => Assert.Equal(PostModerationStatus.Rejected, Entry(entry.Id).Status));
        Assert.Null(Entry(entry.Id).Error);
    }

    [Fact]
    public async Task PreviousAndNextWalkThePendingEntriesAndBackOpensTheList()
    {
        await SignUp();
        var older = await Upload("a");
        var newer = await Upload("b");
        var app = Open($"/post/moderation/{newer.Id}");

        Button(app, "Next").Click();
        Until(app, () => Assert.EndsWith($"/post/moderation/{older.Id}", Navigation.Uri));
        Until(app, () => Assert.Contains($"Post moderation: {older.Id}", app.Markup));
        Button(app, "Previous").Click();
        Until(app, () => Assert.EndsWith($"/post/moderation/{newer.Id}", Navigation.Uri));
        Button(app, "arrow_back").Click();
        Until(app, () => Assert.EndsWith("/community/moderation", Navigation.Uri));
    }

    [Fact]
    public async Task CommunityModerationListsByStatusAndApprovesAllOfTheArtistsWorks()
    {
        var artist = await SignUp("artist");
        var works = new[] { await Upload("art"), await Upload("art") };
        await SignUp("plain");
        var other = await Upload("plain");
        await SignInAdmin();
        await Get<IUserAttributeService>().Change(artist.Id, [UserAttribute.Artist]);
        var app = Open("/community/moderation");
        Until(app, () => Assert.NotNull(app.Find($"a[href='/post/moderation/{other.Id}']")));

        Button(app, "Approve all artists").Click();
        Until(app, () => Assert.All(works, e => Assert.Equal(PostModerationStatus.Approved, Entry(e.Id).Status)));
        Assert.Equal(PostModerationStatus.Pending, Entry(other.Id).Status);

        Button(app, "Approved").Click();
        Until(app, () => Assert.All(works, e => Assert.NotNull(app.Find($"a[href='/post/{Entry(e.Id).PostId}']"))));
        Assert.Empty(app.FindAll($"a[href='/post/moderation/{other.Id}']"));
    }

    [Fact]
    public async Task OnlyAdminsDecideAndOnlyPendingEntriesTakeVotes()
    {
        var user = await SignUp();
        var entry = await Upload("cat");
        Assert.Equal("Access denied", await Refused(() => Moderation.SetStatus(entry.Id, PostModerationStatus.Approved)));
        Assert.Equal("Access denied", await Refused(() => Moderation.Reject(entry.Id, "no")));
        Assert.Equal("Access denied", await Refused(() => Moderation.ApproveAllArtistWorks()));
        Assert.Equal("Access denied", await Refused(() => Moderation.Vote(entry.Id, user.Id + 1000, PostModerationVoteType.Up)));

        await SignInAdmin();
        Assert.Equal("You must provide reason", await Refused(() => Moderation.Reject(entry.Id, " ")));
        await Moderation.Reject(entry.Id, "no");
        await SignUp();
        Assert.Equal("Voting is closed for this post", await Refused(() => Moderation.Vote(entry.Id, UserState.GetUser()!.Id, PostModerationVoteType.Up)));
    }

    [Fact]
    public async Task LeavingApprovedHidesThePostAndApprovingAgainShowsTheSameOne()
    {
        await SignUp();
        var entry = await Upload("cat");
        await SignInAdmin();
        await Moderation.SetStatus(entry.Id, PostModerationStatus.Approved);
        var postId = Entry(entry.Id).PostId!.Value;

        await Moderation.SetStatus(entry.Id, PostModerationStatus.Rejected);
        Assert.Equal(PostStatus.Deleted, Read(s => s.Posts.Single(e => e.Id == postId).Status));
        await Moderation.SetStatus(entry.Id, PostModerationStatus.Approved);

        Assert.Equal(postId, Entry(entry.Id).PostId);
        Assert.Equal(PostStatus.Ready, Read(s => s.Posts.Single(e => e.Id == postId).Status));
        Assert.Single(Read(s => s.Posts.Where(e => e.Id == postId).ToList()));
    }
}
