using Auth.Common.Dto;
using Board2.API;
using Board2.API.Dto;
using Board2.Blazor.ClientApp;
using Board2.Server;
using Board2.Shared.Dto.Account;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Bunit;
using Core.Enums;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class ProfileTests(WebApplicationFactory<Program> server) : AccountTest(server)
{
    private IUserRelationService<UserFollow> Follows => Get<IUserRelationService<UserFollow>>();

    private AuthResponse<User> Session => new() { User = UserState.GetUser()!, Token = UserState.GetJwtToken()! };

    /// <summary>Uploads a picture as the signed-in user and has the admin approve it; the user stays signed in.</summary>
    private async Task<int> PublishOwn(string tag)
    {
        var me = Session;
        var moderation = await Get<IApiClient>().PostUpload.Upload(new CreatePostWithFileRequest { Tags = [tag], Stream = new MemoryStream(Png), FileName = "p.png" });
        await SignInAdmin();
        await Get<IPostModerationService>().SetStatus(moderation.Id, PostModerationStatus.Approved);
        var postId = (await Get<IPostModerationService>().Get(moderation.Id)).PostId!.Value;
        await UserState.SaveUser(me);
        return postId;
    }

    private Task<Playlist> CreatePlaylist(string title, bool isPrivate = false) =>
        Get<IPlaylistService>().Create(new CreatePlaylistRequest { Title = title, IsPrivate = isPrivate }, UserState.GetUser()!.Id);

    [Fact]
    public async Task UserPageTabsShowTheUsersOwnItems()
    {
        await SignUp("curator");
        var followed = await CreatePlaylist("Followed list");
        var owner = await SignUp("owner");
        var uploaded = await PublishOwn("mine");
        var liked = (await Publish("theirs")).Id;
        await Get<IPostUserActionService>().Like(liked, owner.Id);
        await CreatePlaylist("Shown list");
        await CreatePlaylist("Hidden list", isPrivate: true);
        await Get<IUserRelationService<PlaylistFollow>>().Add(followed.Id, owner.Id);
        await UserState.SignOut();

        var app = Open($"/u/{owner.UserName}");
        app.WaitForAssertion(() => Assert.Equal(["Uploaded (1)", "Liked (1)", "Playlists (1)"],
            app.FindAll(".b-tabs a").Select(e => e.TextContent.Trim())));
        app.WaitForAssertion(() => Assert.Equal([uploaded], PostIds(app)));
        Navigation.NavigateTo($"/u/{owner.UserName}/liked");
        app.WaitForAssertion(() => Assert.Equal([liked], PostIds(app)));
        Navigation.NavigateTo($"/u/{owner.UserName}/playlists");
        app.WaitForAssertion(() => Assert.Contains("Shown list", app.Markup));
        Assert.DoesNotContain("Hidden list", app.Markup);
        Navigation.NavigateTo($"/u/{owner.UserName}/playlists-following");
        app.WaitForAssertion(() => Assert.Contains("Followed list", app.Markup));
        Assert.Contains("1 following playlists", app.Find(".profile-content").TextContent);
    }

    [Fact]
    public void UnknownUserNameShowsNotFound()
    {
        var app = Open($"/u/nobody-{Guid.NewGuid():N}"[..20]);

        app.WaitForAssertion(() => Assert.Contains("this page doesn’t exist", app.Markup));
    }

    [Fact]
    public async Task FollowButtonFollowsAndUnfollowsSeenInBothUsersListsAndCounts()
    {
        var target = await SignUp("target");
        var fan = await SignUp("fan");
        var app = Open($"/u/{target.UserName}");
        Press(app, "Follow");
        app.WaitForAssertion(() => Assert.Equal((1, 1), (AccountOf(target.Id).User.Data!.Followers, AccountOf(fan.Id).User.Data!.Following)));

        Navigation.NavigateTo($"/u/{fan.UserName}/following");
        app.WaitForAssertion(() => Assert.Contains($"@{target.UserName}", app.Find(".container-600").TextContent));
        Assert.Contains("1 following", app.Find(".profile-content").TextContent);
        Navigation.NavigateTo($"/u/{target.UserName}/followers");
        app.WaitForAssertion(() => Assert.Contains($"@{fan.UserName}", app.Find(".container-600").TextContent));
        Assert.Contains("1 follower", app.Find(".profile-content").TextContent);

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

        await attributes.Change(user.Id, [UserAttribute.Premium1]);
        Navigation.NavigateTo("/");
        Navigation.NavigateTo($"/u/{user.UserName}");
        app.WaitForAssertion(() => Assert.Equal(["Premium"], Chips(app)));
    }

    private static IEnumerable<string> Chips(IRenderedComponent<App> app) => app.Find(".profile-content").QuerySelectorAll(".con .text").Select(e => e.TextContent);

    [Fact]
    public async Task ProfileButtonsOpenTheAvatarBackgroundAndAdminDialogs()
    {
        var user = await SignUp();
        var app = Open($"/u/{user.UserName}");
        On(app, ".profile-avatar", _ => true, e => e.Click());
        app.WaitForAssertion(() => Assert.Contains("Select file", app.Find(".b-dialog").TextContent));
        CloseTopDialog(app);
        app.WaitForAssertion(() => Assert.Empty(app.FindAll(".b-dialog")));
        On(app, ".profile-background", _ => true, e => e.Click());
        app.WaitForAssertion(() => Assert.Contains("Select file", app.Find(".b-dialog").TextContent));
        CloseTopDialog(app);
        Assert.DoesNotContain(app.FindAll(".profile-actions button"), e => e.TextContent.Trim() == "...");

        await app.InvokeAsync(SignInAdmin);
        Navigation.NavigateTo("/");
        Navigation.NavigateTo($"/u/{user.UserName}");
        Press(app, "...");
        app.WaitForAssertion(() => Assert.Contains($"User Id: {user.Id}", app.Find(".b-dialog").TextContent));
    }

    [Fact]
    public async Task FollowRulesKeepCountsAndPageNewestFirst()
    {
        var target = await SignUp("target");
        Assert.Equal("You cannot follow yourself", await Refused(() => Follows.Add(target.Id, target.Id)));
        var fans = new List<User>();
        for (var i = 0; i < 3; i++)
        {
            fans.Add(await SignUp("fan"));
            await Follows.Add(target.Id, fans[i].Id);
        }
        await Follows.Add(target.Id, fans[2].Id);
        Assert.Equal("Access denied", await Refused(() => Follows.Add(fans[2].Id, target.Id)));
        Assert.Equal(3, AccountOf(target.Id).User.Data!.Followers);

        var first = await Follows.ListTarget(target.Id, new() { Take = 2 });
        Assert.Equal([fans[2].Id, fans[1].Id], first.Items.Select(e => e.UserId));
        var rest = await Follows.ListTarget(target.Id, new() { Take = 2, Cursor = first.Cursor });
        Assert.Equal([fans[0].Id], rest.Items.Select(e => e.User!.Id));
        // Past the last page comes an empty page, not the first one again.
        Assert.Empty((await Follows.ListTarget(target.Id, new() { Take = 2, Cursor = rest.Cursor })).Items);

        // Deleting an account ends its follows on both sides and refuses new ones.
        await Get<IAccountService>().DeleteAccount(fans[2].Id, new DeleteAccountRequest());
        Assert.Equal(2, AccountOf(target.Id).User.Data!.Followers);
        await UserState.SaveUser(await SignInAs(AccountOf(fans[1].Id).Email, "password1"));
        Assert.Equal("Account was deleted", await Refused(() => Follows.Add(fans[2].Id, fans[1].Id)));
        Assert.True(await Follows.Exists(target.Id, fans[1].Id));
    }
}
