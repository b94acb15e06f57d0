/*
 * Drives the admin pages and admin dialogs through the rendered client against the in-process
 * server, and checks each effect in the server's Store and, where it applies, through the client's
 * services. SignInAdmin signs in with the credentials from the server's Admin configuration
 * section, and Publish uploads as a fresh user and approves as the admin before restoring whoever
 * was signed in. Because of this, the order of SignUp and SignInAdmin calls within a test decides
 * which user is signed in when a page opens. Unique names keep the tests apart on the shared
 * server, and the last test checks that every admin page and call is refused to an ordinary user.
 */
using BackgroundJobs.Shared.Interfaces;
using Board2.API;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Dto;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;
using Bunit;
using Core.Enums;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Tests;

public class AdminTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    [Fact]
    public async Task SettingsPageAddsAndRemovesTagsOfTheDefaultBlacklistWhichHidesPostsFromFeeds()
    {
        // Unique cuts the name, a dash and a Guid to twenty characters; for example "common" keeps
        // thirteen hex characters.
        string common = Unique("common"), banned = Unique("banned");
        var kept = await Publish(common);
        // The second post carries both tags, and only the banned tag's id is kept for the Store
        // checks.
        var bannedId = (await Publish(common, banned)).Tags!.Single(e => e.Value == banned).Id;
        await SignInAdmin();
        var app = Open("/admin/settings");

        // Buttons are searched only inside a .b-card.card that holds the group's text, so
        // identical buttons on other cards are skipped.
        const string card = ".b-card.card", group = "blacklist-default";
        // The add button's text is its icon ligature followed by its label, compared without
        // spaces.
        Press(app, "addAdd", card, group);
        On(app, "#searchInput", e => e.Input(banned));
        Tap(app, ".item-container .item", banned);
        Press(app, "Save changes", card, group);
        app.WaitForAssertion(() => Assert.Contains(bannedId, Read(s => s.TagGroups["blacklist-default"])));
        // The admin has no blacklist of its own, so the default one applies.
        var feed = await Get<IPostSearchService>().SearchRoot(new() { IncludeTags = [common], BlacklistType = BlacklistType.Replace, Take = 10 });
        // Only the post without the banned tag is listed, so the saved default blacklist filters
        // the feed.
        Assert.Equal([kept.Id], feed!.Items.Select(e => e.Id));

        // Removing the chip and saving again takes the tag's id back out of the group.
        Press(app, $"{banned}close", card, group);
        Press(app, "Save changes", card, group);
        app.WaitForAssertion(() => Assert.DoesNotContain(bannedId, Read(s => s.TagGroups["blacklist-default"])));
    }

    [Fact]
    public async Task JobsPageListsTheServersBackgroundJobsWhoseRunKeepsLiveUsersSignedIn()
    {
        await SignInAdmin();
        // Only tokens of deleted accounts are dropped: the admin, who has no attributes, stays signed in.
        Server.Services.GetRequiredService<Board2.Server.Content.ContentJobs>().RunAll();
        // The page opens after the jobs have run, so the admin must still be signed in for it to
        // load.
        var app = Open("/admin/jobs");

        app.WaitForAssertion(() =>
        {
            // The row texts are collected again on each retry, and each job name must appear in
            // some row.
            var rows = app.FindAll("table.background-jobs tbody tr").Select(e => e.TextContent).ToList();
            Assert.Contains(rows, e => e.Contains("Drop tokens of deleted accounts"));
            Assert.Contains(rows, e => e.Contains("Drop deleted posts from playlists"));
        });
    }

    [Fact]
    public async Task MetaPageAddsEditsAndRemovesAnEntry()
    {
        var description = Unique("meta");
        await SignInAdmin();
        var app = Open("/admin/meta");

        Press(app, "add", ".inner-container .center-container");
        Type(app, "Description", description, ".b-dialog");
        // The domain is typed with surrounding spaces and mixed case, and the check below expects
        // it trimmed and lower-cased.
        Type(app, "Domain", " Shop.Example.COM ", ".b-dialog");
        // Every dialog step is scoped to the .b-dialog that holds this text.
        const string dialog = "Use geo conditions";
        Press(app, "Body top", ".b-dialog", dialog);
        // The change is made on the input inside the checkbox label that holds "geo", because that
        // input is what raises the change event.
        On(app, ".b-dialog label.b-checkbox", e => e.QuerySelector("input")!.Change(true), "geo");
        On(app, ".b-dialog .b-autocomplete input", e => e.Input("germ"));
        // Typing "germ" offers the country, and the item whose text holds "DE" is chosen.
        Tap(app, ".b-autocomplete-item", "DE");
        Press(app, "done", ".b-dialog", dialog);
        // Reads the entry anew on each call, using the unique description, and gives null once the
        // entry is removed.
        SiteDynamicMeta? Entry() => Read(s => s.SiteMetas.SingleOrDefault(e => e.Description == description));
        app.WaitForAssertion(() => Assert.Equal(["DE"], Entry()?.GeoConditions?.Countries!));
        // The condition mode was never touched in the dialog, so AllExcept is the value the dialog
        // saves unchanged.
        Assert.Equal(("shop.example.com", SiteDynamicMetaPosition.BodyTop, SiteDynamicMetaConditionMode.AllExcept),
            (Entry()!.Domain, Entry()!.Position, Entry()!.GeoConditions!.Mode));

        // The settings button of the row that holds the description reopens the same dialog on the
        // existing entry.
        Press(app, "settings", ".b-card_row", description);
        On(app, ".b-dialog label.b-checkbox", e => e.QuerySelector("input")!.Change(true), "user attribute");
        Press(app, "Artist", ".b-dialog", dialog);
        Press(app, "done", ".b-dialog", dialog);
        app.WaitForAssertion(() => Assert.Equal([UserAttribute.Artist], Entry()?.Conditions?.UserAttributes!));
        // Adding a user-attribute condition in the edit keeps the geo countries saved earlier.
        Assert.Equal(["DE"], Entry()!.GeoConditions!.Countries!);

        Press(app, "delete", ".b-card_row", description);
        Press(app, "done", ".b-dialog", "Are you sure?");
        app.WaitForAssertion(() => Assert.Null(Entry()));
    }

    [Fact]
    public async Task ContactRequestsPageMarksARequestProcessedAndFiltersByStatus()
    {
        string first = Unique("first"), second = Unique("second");
        // The requests are sent before the admin signs in, so they are created by a guest.
        foreach (var subject in new[] { first, second })
            await Get<IContactService>().Submit(new ContactUsDtoRequest { Email = "guest@example.com", Subject = subject, Message = "Hello" });
        await SignInAdmin();
        var app = Open("/admin/contact-requests");

        // Only the card that holds the first subject is marked, so the second request stays
        // unprocessed.
        Press(app, "Mark as processed", ".b-card", first);
        app.WaitForAssertion(() => Assert.Equal(ContactUsRequestStatus.Processed, Read(s => s.ContactRequests.Single(e => e.Subject == first).Status)));

        // Presses a status filter and waits until the markup shows or hides each subject as
        // expected.
        void Shows(string filter, bool withFirst, bool withSecond)
        {
            Press(app, filter);
            app.WaitForAssertion(() => Assert.Equal((withFirst, withSecond), (app.Markup.Contains(first), app.Markup.Contains(second))));
        }
        Shows("Processed", true, false);
        Shows("Non processed", false, true);
        Shows("All", true, true);
    }

    [Fact]
    public async Task PostReportsPageDeletesPostponesAndRejects()
    {
        var deleted = await Publish(Unique("reported"));
        var kept = await Publish(Unique("reported"));
        string gone = Unique("gone"), again = Unique("again"), later = Unique("later"), unfounded = Unique("unfounded");
        // The post to be deleted gets two reports and the kept post two, so one decision can be
        // checked against a report it did not touch.
        foreach (var (post, message) in new[] { (deleted, gone), (deleted, again), (kept, later), (kept, unfounded) })
            await Get<IPostReportService>().Create(new CreatePostReportDto { PostId = post.Id, Message = message }, null);
        await SignInAdmin();
        var app = Open("/admin/post-reports");

        PostReportStatus Status(string message) => Read(s => s.PostReports.Single(e => e.Message == message).Status);
        // The first card's Delete is pressed, yet both reports of that post are expected to reach
        // Delete, because deleting the post resolves every report on it.
        Press(app, "deleteDelete", ".card", gone);
        Press(app, "Postpone", ".card", later);
        Press(app, "cancelReject", ".card", unfounded);
        app.WaitForAssertion(() => Assert.Equal(
            (PostReportStatus.Delete, PostReportStatus.Delete, PostReportStatus.Postpone, PostReportStatus.Reject),
            (Status(gone), Status(again), Status(later), Status(unfounded))));
        // The reported post is now Deleted, while the kept post stays Ready after postpone and
        // reject.
        Assert.Equal((PostStatus.Deleted, PostStatus.Ready), Read(s => (s.Posts.Single(e => e.Id == deleted.Id).Status, s.Posts.Single(e => e.Id == kept.Id).Status)));

        // With no scope, the first button reading exactly "Postpone" is pressed, and the list then
        // shows the postponed report but not the rejected one.
        Press(app, "Postpone");
        app.WaitForAssertion(() => Assert.Equal((true, false), (app.Markup.Contains(later), app.Markup.Contains(unfounded))));
    }

    [Fact]
    public async Task EditTagDialogSetsTheTypeAndTheUserAndRefusesABadUserId()
    {
        var value = Unique("artist");
        var tag = (await Publish(value)).Tags!.Single();
        // SignInAdmin comes after the artist's SignUp, so the tag page opens as the admin.
        var artist = await SignUp("artist");
        await SignInAdmin();
        var app = Open($"/tag/{value}");
        (TagType?, int?) Saved() => Read(s => (s.Tags.Single(e => e.Id == tag.Id).Type, s.Tags.Single(e => e.Id == tag.Id).UserId));

        // This local Submit hides ClientTest's Submit: it types the user id and presses done in
        // the dialog that holds "Edit:".
        void Submit(string userId)
        {
            On(app, ".b-dialog input[placeholder='User id']", e => e.Input(userId));
            Press(app, "done", ".b-dialog", "Edit:");
        }
        Press(app, "settingsEdit");
        Press(app, "Artist", ".b-dialog", "Edit:");
        // "12a" cannot be parsed as an id, so the dialog shows the parse error.
        Submit("12a");
        app.WaitForAssertion(() => Assert.Contains("Can't parse user id", Dialog(app).TextContent));
        // A well-formed id of a user who does not exist is refused by the server.
        Submit("999999");
        app.WaitForAssertion(() => Assert.Contains("User not found", app.Markup));
        // Neither refusal saved anything, so the tag's type and user are both still null.
        Assert.Equal((null, null), Saved());

        Submit(artist.Id.ToString());
        app.WaitForAssertion(() => Assert.Contains("Tag was changed", app.Markup));
        Assert.Equal((TagType.Artist, artist.Id), Saved());
    }

    [Fact]
    public async Task CreateTagDialogCreatesTheTagWithTheChosenTypeButNotAProhibitedOne()
    {
        var prohibited = (await Publish(Unique("prohibited"))).Tags!.Single();
        await SignInAdmin();
        // The prohibited group is saved while the admin is signed in, and the SignUp that follows
        // opens the upload page as an ordinary user.
        await Get<ITagGroupService>().Save("prohibited", [prohibited.Id]);
        await SignUp();
        var app = Open("/upload");
        const string dialog = "Create Tag";

        var value = Unique("new tag");
        Press(app, "addAdd");
        On(app, "#searchInput", e => e.Input(value));
        // The "Create tag" item is offered for a search value that matches no existing tag.
        Tap(app, ".item-container .item", "Create tag");
        Press(app, "Character", ".b-dialog", dialog);
        Press(app, "done", ".b-dialog", dialog);
        app.WaitForAssertion(() => Assert.Contains(app.FindAll(".b-chip"), e => e.TextContent.Contains(value)));
        // The created tag is stored with the Character type chosen in the dialog.
        Assert.Equal(TagType.Character, Read(s => s.Tags.Single(e => e.Value == value).Type));

        Tag? created = null;
        // Opens the dialog directly with the prohibited value as its data; this runs on the
        // renderer's dispatcher because opening a dialog raises Changed, which makes the app
        // render.
        await app.InvokeAsync(() => Get<IDialogService>().Open<CreateTagDialog, string, Tag>(prohibited.Value, tag => created = tag));
        Press(app, "done", ".b-dialog", dialog);
        app.WaitForAssertion(() => Assert.Contains("This tag is prohibited", app.Markup));
        // The refused creation never calls the callback, so created is still null.
        Assert.Null(created);
    }

    [Fact]
    public async Task UserAdminSettingsDialogSetsAttributesOpensLinkTagAndDeletesTheAccount()
    {
        var user = await SignUp("member");
        await SignInAdmin();
        var app = Open($"/u/{user.UserName}");
        const string settings = "User Id:", attributes = "User attributes:";

        // The "..." button opens the settings dialog that holds "User Id:".
        Press(app, "...");
        Press(app, "Attributes", ".b-dialog", settings);
        Press(app, "Artist", ".b-dialog", attributes);
        Press(app, "Premium1", ".b-dialog", attributes);
        Press(app, "done", ".b-dialog", attributes);
        // The attributes are stored in the order they were chosen, Artist then Premium1.
        app.WaitForAssertion(() => Assert.Equal([UserAttribute.Artist, UserAttribute.Premium1], Read(s => s.FindAccount(user.Id)!.User.Attributes!)));

        Press(app, "Link tag", ".b-dialog", settings);
        // The link-tag dialog's title holds the user's id, which is why the close button is scoped
        // to it.
        Press(app, "close", ".b-dialog", $"Link tag for : {user.Id}");

        Press(app, "Delete account", ".b-dialog", settings);
        Press(app, "done", ".b-dialog", "Are you sure?");
        // A successful deletion shows a toast, and the user gets the Deleted attribute.
        app.WaitForAssertion(() => Assert.Contains("Deleted", app.Find(".b-toasts").TextContent));
        Assert.Contains(UserAttribute.Deleted, Read(s => s.FindAccount(user.Id)!.User.Attributes!));
    }

    [Fact]
    public async Task AdminPagesAndCallsAreRefusedToAUser()
    {
        var jobs = Get<IBackgroundJobsService>();
        // With no one signed in, the jobs call is refused with "Sign in first" rather than "Access
        // denied".
        Assert.Equal("Sign in first", await Refused(jobs.GetJobs));
        var user = await SignUp();
        // Each admin page opened by a signed-in ordinary user shows "Access denied".
        foreach (var path in new[] { "/admin/jobs", "/admin/meta", "/admin/contact-requests", "/admin/post-reports" })
        {
            var app = Open(path);
            app.WaitForAssertion(() => Assert.Contains("Access denied", app.Markup));
        }

        // Covers the admin calls of each service the admin pages use; each is made as the ordinary
        // user who signed up above.
        Func<Task>[] calls =
        [
            jobs.GetJobs,
            () => Get<ITagGroupService>().Save("prohibited", []),
            () => Get<ISiteDynamicMetaService>().AddOrUpdate(new SiteDynamicMeta { Description = "x" }),
            () => Get<ISiteDynamicMetaService>().Remove(1),
            () => Get<IContactService>().List(new ContactRequestRangeRequest()),
            () => Get<IContactService>().ChangeIsProcessed(1, true),
            () => Get<IPostReportService>().List(new ListPostReportDto()),
            () => Get<IPostReportService>().SetStatus(1, PostReportStatus.Delete),
            () => Get<ITagService>().Change(new ChangeTagRequest { TagId = 1 }),
            () => Get<IUserAttributeService>().Change(user.Id, [UserAttribute.Premium1]),
            () => Get<IApiClient>().Account.DeleteAccount(user.Id)
        ];
        // Each call must throw an ApiException whose message is exactly "Access denied".
        foreach (var call in calls)
            Assert.Equal("Access denied", await Refused(call));
    }
}
