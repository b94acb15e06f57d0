/*
 * Tests the public profile page at /u/{name}, from its tab counts and lists to following, chips
 * and the avatar and background dialogs. Each test seeds data through services from Get<T>() or
 * helpers such as SignUp and Publish, and those calls act as whoever UserState currently holds. It
 * then opens a route and retries assertions with WaitForAssertion until the markup catches up.
 * Signing in, switching users or signing out changes whose data the later calls create and who
 * views the page.
 */
using Board2.Blazor.ClientApp;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Bunit;
using Core.Enums;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class ProfileTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    /// <summary>
    /// Owns the playlist by the current UserState user, so a user must be signed in; with none,
    /// GetUser() is null and the ! leads to a NullReferenceException.
    /// </summary>
    private Task<Playlist> CreatePlaylist(string title, bool isPrivate = false) =>
        Get<IPlaylistService>().Create(new CreatePlaylistRequest { Title = title, IsPrivate = isPrivate }, UserState.GetUser()!.Id);

    [Fact]
    public async Task UserPageTabsShowTheUsersOwnItems()
    {
        await SignUp("curator");
        // Created while the curator is signed in. A public list owned by the profile's user would
        // raise "Playlists (1)" to 2, so the counts below need the uploader to be someone else.
        var followed = await CreatePlaylist("Followed list");
        var uploaded = await Publish("mine");
        var owner = uploaded.Uploader!;
        // Switches the session to the uploader so the like, both playlists and the follow below
        // belong to the profile being tested.
        await UserState.SaveUser(await SignInAs(AccountOf(owner.Id).Email, "password1"));
        var liked = (await Publish("theirs")).Id;
        await Get<IPostUserActionService>().Like(liked, owner.Id);
        await CreatePlaylist("Shown list");
        await CreatePlaylist("Hidden list", isPrivate: true);
        await Get<IUserRelationService<PlaylistFollow>>().Add(followed.Id, owner.Id);
        // Viewing as a visitor is what must hide "Hidden list". It also keeps it out of the count,
        // which stays at 1 public playlist.
        await UserState.SignOut();

        var app = Open($"/u/{owner.UserName}");
        // Tab labels carry the counts: one upload, one like and one visible playlist.
        app.WaitForAssertion(() => Assert.Equal(["Uploaded (1)", "Liked (1)", "Playlists (1)"],
            app.FindAll(".b-tabs a").Select(e => e.TextContent.Trim())));
        app.WaitForAssertion(() => Assert.Equal([uploaded.Id], PostIds(app)));
        Navigation.NavigateTo($"/u/{owner.UserName}/liked");
        app.WaitForAssertion(() => Assert.Equal([liked], PostIds(app)));
        Navigation.NavigateTo($"/u/{owner.UserName}/playlists");
        app.WaitForAssertion(() => Assert.Contains("Shown list", app.Markup));
        // Checked without waiting, because "Shown list" being present already means the playlist
        // tab has loaded.
        Assert.DoesNotContain("Hidden list", app.Markup);
        Navigation.NavigateTo($"/u/{owner.UserName}/playlists-following");
        app.WaitForAssertion(() => Assert.Contains("Followed list", app.Markup));
        Assert.Contains("1 following playlists", app.Find(".profile-content").TextContent);
    }

    [Fact]
    public void UnknownUserNameShowsNotFound()
    {
        // The slice cuts the whole path: "/u/nobody-" is 10 characters, so 10 hex digits of the
        // GUID remain, and the name is random enough to be unknown.
        var app = Open($"/u/nobody-{Guid.NewGuid():N}"[..20]);

        // The apostrophe is the typographic one and must match exactly.
        app.WaitForAssertion(() => Assert.Contains("this page doesn’t exist", app.Markup));
    }

    [Fact]
    public async Task FollowButtonFollowsAndUnfollowsSeenInBothUsersListsAndCounts()
    {
        var target = await SignUp("target");
        // The later SignUp leaves fan as the current user, so pressing Follow on target's page
        // follows target as fan.
        var fan = await SignUp("fan");
        var app = Open($"/u/{target.UserName}");
        Press(app, "Follow");
        // Both counters are compared as one tuple, retried until the follow is stored: target
        // gains a follower and fan a following.
        app.WaitForAssertion(() => Assert.Equal((1, 1), (AccountOf(target.Id).User.Data!.Followers, AccountOf(fan.Id).User.Data!.Following)));

        Navigation.NavigateTo($"/u/{fan.UserName}/following");
        app.WaitForAssertion(() => Assert.Contains($"@{target.UserName}", app.Find(".container-600").TextContent));
        Assert.Contains("1 following", app.Find(".profile-content").TextContent);
        Navigation.NavigateTo($"/u/{target.UserName}/followers");
        app.WaitForAssertion(() => Assert.Contains($"@{fan.UserName}", app.Find(".container-600").TextContent));
        Assert.Contains("1 follower", app.Find(".profile-content").TextContent);

        // On target's page the button now reads "Followed", and pressing it again unfollows, so
        // both counters drop back to 0.
        Press(app, "Followed");
        app.WaitForAssertion(() => Assert.Equal((0, 0), (AccountOf(target.Id).User.Data!.Followers, AccountOf(fan.Id).User.Data!.Following)));
        Navigation.NavigateTo($"/u/{fan.UserName}/following");
        app.WaitForAssertion(() => Assert.DoesNotContain($"@{target.UserName}", app.Markup));
    }

    [Fact]
    public async Task ArtistAndPremiumChipsFollowTheUsersAttributes()
    {
        var user = await SignUp("artist");
        await SignInAdmin();
        var attributes = Get<IUserAttributeService>();
        await attributes.Change(user.Id, [UserAttribute.Artist]);
        var app = Open($"/u/{user.UserName}");
        app.WaitForAssertion(() => Assert.Equal(["Artist"], Chips(app)));

        // "Premium" must be the only chip afterwards, so Change replaces the user's whole
        // attribute list rather than adding to it.
        await attributes.Change(user.Id, [UserAttribute.Premium1]);
        // Leaving and coming back makes the profile load again and pick up the changed attributes.
        Navigation.NavigateTo("/");
        Navigation.NavigateTo($"/u/{user.UserName}");
        app.WaitForAssertion(() => Assert.Equal(["Premium"], Chips(app)));
    }

    private static IEnumerable<string> Chips(IRenderedComponent<App> app) => app.Find(".profile-content").QuerySelectorAll(".con .text").Select(e => e.TextContent);

    [Fact]
    public async Task ProfileButtonsOpenTheAvatarAndBackgroundDialogs()
    {
        var user = await SignUp();
        var app = Open($"/u/{user.UserName}");
        Tap(app, ".profile-avatar");
        app.WaitForAssertion(() => Assert.Contains("Select file", app.Find(".b-dialog").TextContent));
        Press(app, "close", ".b-dialog");
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".b-dialog")));
        Tap(app, ".profile-background");
        app.WaitForAssertion(() => Assert.Contains("Select file", app.Find(".b-dialog").TextContent));
        // On the viewer's own profile, the actions row must not offer a "..." button.
        Assert.DoesNotContain(app.FindAll(".profile-actions button"), e => e.TextContent.Trim() == "...");
    }
}
