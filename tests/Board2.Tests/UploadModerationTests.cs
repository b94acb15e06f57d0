/*
 * Covers the upload page and the moderation flow that follows it: sending a file with tags and
 * sources, voting, approving, rejecting, setting a status, stepping between entries and the
 * community moderation list. Tests drive the rendered App through helpers such as Press, Tap and
 * Submit, then check results in the server Store through Read or under Store.Lock. Whoever is
 * signed in when Upload, Press or a service call runs is the author, voter or admin for that step.
 */
using Board2.Server;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Posts;
using Bunit;
using Core.Enums;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Tests;

public class UploadModerationTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    private IPostModerationService Moderation => Get<IPostModerationService>();
    /// <summary>
    /// Reads the entry straight from the Store; Single throws if no entry has that id.
    /// </summary>
    private PostModeration Entry(int id) => Read(s => s.Moderations.Single(e => e.Id == id));

    [Fact]
    public async Task UploadPageSendsTheFileTagsAndSourcesAndOpensTheNewEntry()
    {
        var user = await SignUp();
        var app = Open("/upload");
        Press(app, "UPLOAD");
        // Uploading before a file is chosen only shows this message and sends nothing.
        app.WaitForAssertion(() => Assert.Contains("You have to browse file first", app.Markup));

        app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "red.png"));
        // Two unique tags are made, and the second is put into the "prohibited" group, which is
        // replaced by a list holding only its id.
        var (tag, banned) = (Store.GetOrCreateTag(Unique("tag")).Value, Store.GetOrCreateTag(Unique("banned")));
        lock (Store.Lock)
            Store.TagGroups["prohibited"] = [banned.Id];
        // Each tag is added through the search dialog: open it, type the value, pick the matching
        // item.
        foreach (var value in new[] { tag, banned.Value })
        {
            Press(app, "addAdd");
            On(app, "#searchInput", e => e.Input(value));
            Tap(app, ".item-container .item", value);
        }
        Press(app, "Add source");
        On(app, "input[aria-label=Url]", e => e.Change("https://example.com/art"));
        Submit(app, ".b-dialog form");
        app.WaitForAssertion(() => Assert.Contains("example.com/art", app.Markup));
        Press(app, "UPLOAD");
        // The server refuses the upload while the banned tag is attached. Its chip is then removed
        // by its close button, whose text is the tag value followed by the icon name.
        app.WaitForAssertion(() => Assert.Contains($"The tag \"{banned.Value}\" is prohibited", app.Markup));
        Press(app, $"{banned.Value}close");
        Press(app, "UPLOAD");

        // A successful upload opens the new entry; its id is the last path segment.
        app.WaitForAssertion(() => Assert.Matches(@"/post/moderation/\d+$", Navigation.Uri));
        var entry = Entry(int.Parse(Navigation.Uri.Split('/')[^1]));
        // The 1 by 1 size is read from the uploaded Png, and the entry starts as Pending under the
        // uploader.
        Assert.Equal((user.Id, PostModerationStatus.Pending, 1, 1), (entry.Author.Id, entry.Status, entry.Width, entry.Height));
        // Only the allowed tag remains, since the banned one was removed before the last upload.
        Assert.Equal([tag], entry.Tags!);
        Assert.Equal(["https://example.com/art"], entry.Sources!);
        // The stored original must hold exactly the uploaded bytes.
        Assert.Equal(Png, Read(s => s.Files[$"/files/moderation/{entry.Id}/Original"].Data));
    }

    [Fact]
    public async Task VotingKeepsOneVotePerUserAndMovesItBetweenUpAndDown()
    {
        await SignUp();
        var entry = await Upload("cat");
        var voter = await SignUp("voter");
        var app = Open($"/post/moderation/{entry.Id}");

        // Labels join the icon name and the text with its count. Voting up gives up (1); voting
        // down then moves that same vote, giving down (1) and up (0).
        Press(app, "thumb_upVote up (0)");
        Button(app, "thumb_upVote up (1)");
        Press(app, "thumb_downVote down (0)");
        Button(app, "thumb_downVote down (1)");
        Button(app, "thumb_upVote up (0)");

        Assert.Equal((0, 1), (Entry(entry.Id).VotesUp, Entry(entry.Id).VotesDown));
        // Single proves the switch left one vote row for this entry, not two.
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

        Press(app, "Approve");

        app.WaitForAssertion(() => Assert.Contains("Status was changed", app.Markup));
        // Approval fills PostId with the id of the post created from the entry.
        var post = (await Get<IPostService>().Get(Entry(entry.Id).PostId!.Value))!;
        Assert.Equal((PostModerationStatus.Approved, PostStatus.Ready, author.Id), (Entry(entry.Id).Status, post.Status, post.Uploader.Id));
        Assert.Equal([tag], post.Tags!.Select(e => e.Value));
        // The approved post must be findable among the first 100 root search results.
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

        Press(app, "Reject");
        Submit(app, ".b-dialog form");
        // An empty reason is refused in the dialog before anything is sent.
        app.WaitForAssertion(() => Assert.Contains("You must provide message", Dialog(app).TextContent));
        // A refused reject (the session ended) leaves the reason open for another try.
        lock (Store.Lock)
            Store.Tokens.Remove(UserState.GetJwtToken()!);
        On(app, "textarea[aria-label=Message]", e => e.Change("Blurry"));
        Submit(app, ".b-dialog form");
        app.WaitForAssertion(() => Assert.Contains("Sign in again", app.Markup));
        app.WaitForAssertion(() => Assert.False(app.Find(".b-dialog textarea").HasAttribute("disabled")));
        // After signing in again, the same form is resubmitted with "Blurry" still filled in.
        await app.InvokeAsync(() => SignInAdmin());
        Submit(app, ".b-dialog form");

        // The reason typed in the dialog is stored in Error.
        app.WaitForAssertion(() => Assert.Equal((PostModerationStatus.Rejected, "Blurry"), (Entry(entry.Id).Status, Entry(entry.Id).Error)));
        var again = Open($"/post/moderation/{entry.Id}");
        again.WaitForAssertion(() => Assert.Contains("Reason: Blurry", again.Markup));
    }

    [Fact]
    public async Task StatusDialogSetsTheChosenStatus()
    {
        await SignUp();
        var entry = await Upload("cat");
        await SignInAdmin();
        var app = Open($"/post/moderation/{entry.Id}");

        // The label joins the "settings" icon name with "Set status".
        Press(app, "settingsSet status");
        // The rows render again once the current status has loaded (it is then the primary one).
        Element(app, ".b-dialog-content div.b-text-primary", "Pending");
        Tap(app, ".b-dialog-content div", "Rejected", true);

        app.WaitForAssertion(() => Assert.Equal(PostModerationStatus.Rejected, Entry(entry.Id).Status));
        // Choosing a status in this dialog sets no reason.
        Assert.Null(Entry(entry.Id).Error);
    }

    [Fact]
    public async Task PreviousAndNextWalkThePendingEntriesAndBackOpensTheList()
    {
        await SignUp();
        var older = await Upload("a");
        var newer = await Upload("b");
        var app = Open($"/post/moderation/{newer.Id}");

        // Entries run newest first, so Next goes from the newer upload to the older one, and
        // Previous goes back.
        Press(app, "Next");
        app.WaitForAssertion(() => Assert.EndsWith($"/post/moderation/{older.Id}", Navigation.Uri));
        app.WaitForAssertion(() => Assert.Contains($"Post moderation: {older.Id}", app.Markup));
        Press(app, "Previous");
        app.WaitForAssertion(() => Assert.EndsWith($"/post/moderation/{newer.Id}", Navigation.Uri));
        Press(app, "arrow_back");
        app.WaitForAssertion(() => Assert.EndsWith("/community/moderation", Navigation.Uri));
    }

    [Fact]
    public async Task CommunityModerationListsByStatusAndApprovesAllOfTheArtistsWorks()
    {
        var artist = await SignUp("artist");
        var works = new[] { await Upload("art"), await Upload("art") };
        await SignUp("plain");
        var other = await Upload("plain");
        await SignInAdmin();
        // The artist attribute is set after the uploads, and "Approve all artists" still approves
        // those earlier works.
        await Get<IUserAttributeService>().Change(artist.Id, [UserAttribute.Artist]);
        var app = Open("/community/moderation");
        // Waiting for the plain user's pending entry shows the list has loaded before the button
        // is pressed.
        app.WaitForAssertion(() => Assert.NotNull(app.Find($"a[href='/post/moderation/{other.Id}']")));

        Press(app, "Approve all artists");
        app.WaitForAssertion(() => Assert.All(works, e => Assert.Equal(PostModerationStatus.Approved, Entry(e.Id).Status)));
        Assert.Equal(PostModerationStatus.Pending, Entry(other.Id).Status);

        Press(app, "Approved");
        // Once approved, the list links to the published post at /post/{PostId} instead of the
        // moderation page.
        app.WaitForAssertion(() => Assert.All(works, e => Assert.NotNull(app.Find($"a[href='/post/{Entry(e.Id).PostId}']"))));
        // The "Approved" filter leaves out the plain user's entry, which is still pending.
        Assert.Empty(app.FindAll($"a[href='/post/moderation/{other.Id}']"));
    }
}
