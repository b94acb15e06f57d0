using Board2.Server;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class PlaylistTests(WebApplicationFactory<Program> server) : ContentTest(server)
{
    private IPlaylistService Playlists => Get<IPlaylistService>();
    private Playlist? Find(int id) => Read(s => s.Playlists.FirstOrDefault(e => e.Id == id));
    private List<int> PostsOf(int id) => Read(s => s.PlaylistPosts.GetValueOrDefault(id)?.ToList() ?? []);

    /// <summary>A playlist of the signed-in user holding these posts (the last one on top).</summary>
    private async Task<Playlist> Create(string title, bool isPrivate = false, params int[] postIds)
    {
        var userId = UserState.GetUser()!.Id;
        var playlist = await Playlists.Create(new CreatePlaylistRequest { Title = title, IsPrivate = isPrivate }, userId);
        foreach (var id in postIds)
            await Playlists.AddItem(id, playlist.Id, userId, true);
        return playlist;
    }

    [Fact]
    public async Task CreatePlaylistDialogMakesAPlaylistHoldingThePostItWasOpenedFor()
    {
        var post = await Publish("cat");
        var user = await SignUp();
        var app = Open($"/post/{post.Id}");

        Button(app, "playlist_add").Click();
        Button(app, "Create playlist").Click();
        Dialog(app).QuerySelector("form")!.Submit();
        Until(app, () => Assert.Contains("Required", Dialog(app).TextContent));
        var title = Unique("Cats");
        Element(app, ".b-dialog input[aria-label=Title]").Change(title);
        app.Find(".b-dialog input[aria-label=Description]").Change("All the cats");
        Dialog(app).QuerySelector("form")!.Submit();

        Until(app, () => Assert.Contains("Playlist was created", app.Markup));
        var playlist = Read(s => s.Playlists.Single(e => e.Title == title));
        Assert.Equal((user.Id, "All the cats", 1, false), (playlist.UserId, playlist.Description, playlist.Items, playlist.IsPrivate));
        Assert.Equal([post.Id], PostsOf(playlist.Id));
        Assert.Equal(1, Read(s => s.FindAccount(user.Id)!.User.Data!.Playlists));
    }

    [Fact]
    public async Task AddToPlaylistDialogPutsThePostOnTopAndRefusesItTwice()
    {
        var first = await Publish("a");
        var second = await Publish("b");
        await SignUp();
        var playlist = await Create(Unique("Mine"), false, first.Id);
        var app = Open($"/post/{second.Id}");

        Button(app, "playlist_add").Click();
        Element(app, ".b-dialog .item", playlist.Title).Click();
        Until(app, () => Assert.Equal([second.Id, first.Id], PostsOf(playlist.Id)));
        Assert.Equal(second.Id, Find(playlist.Id)!.LastPost!.Id);

        Button(app, "playlist_add").Click();
        Until(app, () => Assert.Contains("Added", Dialog(app).TextContent));
        Element(app, ".b-dialog .item", playlist.Title).Click();
        Until(app, () => Assert.Contains("The post is already in this playlist", app.Markup));
        Assert.Equal(2, PostsOf(playlist.Id).Count);
    }

    [Fact]
    public async Task PlaylistPageShowsItsPostsFollowersAndComments()
    {
        var posts = new[] { await Publish("a"), await Publish("b") };
        await SignUp("owner");
        var playlist = await Create(Unique("Shown"), false, posts.Select(e => e.Id).ToArray());
        var fan = await SignUp("fan");
        await Get<IUserRelationService<PlaylistFollow>>().Add(playlist.Id, fan.Id);

        // The grid layout (stored as 1) lists the posts without the masonry's browser measurements.
        JSInterop.Setup<string?>("localStorage.getItem", "grid_view").SetResult("1");
        var app = Open($"/playlist/{playlist.Id}");
        Until(app, () => Assert.Contains("Posts (2)", app.Markup));
        Until(app, () => Assert.All(posts, e => Assert.Contains($"/post/{e.Id}", app.Markup)));
        Navigation.NavigateTo($"/playlist/{playlist.Id}/followers");
        Until(app, () => Assert.Contains($"@{fan.UserName}", app.Markup));
        Navigation.NavigateTo($"/playlist/{playlist.Id}/comments");
        Element(app, "input[aria-label='Comment...']").Change("Nice list");
        app.Find("form").Submit();

        Until(app, () => Assert.Equal(1, Find(playlist.Id)!.Comments));
        var comments = await Get<ICommentService<PlaylistComment>>().List(new() { Take = 10 }, playlist.Id, null);
        Assert.Equal(fan.Id, comments.Items.Single().UserId);
    }

    [Fact]
    public async Task LikeAndFollowToggleWithTheirCounts()
    {
        var post = await Publish("a");
        await SignUp("owner");
        var playlist = await Create(Unique("Liked"), false, post.Id);
        var fan = await SignUp("fan");
        var app = Open($"/playlist/{playlist.Id}");

        Button(app, "favorite_border").Click();
        Button(app, "favorite1");
        Assert.Equal(1, Find(playlist.Id)!.Likes);
        Button(app, "Follow").Click();
        Button(app, "Followed");
        Assert.Equal((1, 1), (Find(playlist.Id)!.Followers, Read(s => s.FindAccount(fan.Id)!.User.Data!.FollowingPlaylists)));

        Button(app, "favorite1").Click();
        Button(app, "favorite_border");
        Button(app, "Followed").Click();
        Button(app, "Follow");
        Assert.Equal((0, 0, 0), (Find(playlist.Id)!.Likes, Find(playlist.Id)!.Followers, Read(s => s.FindAccount(fan.Id)!.User.Data!.FollowingPlaylists)));
    }

    [Fact]
    public async Task EditPageSavesTheChangesAndDeletesThePlaylist()
    {
        await SignUp();
        var playlist = await Create(Unique("Before"));
        var app = Open($"/Playlist/{playlist.Id}/edit");

        var title = Unique("After");
        Element(app, "input[aria-label=Title]").Change(title);
        app.Find("input[aria-label=Description]").Change("new words");
        app.Find("input[type=checkbox]").Change(true);
        app.Find("form").Submit();
        Until(app, () => Assert.EndsWith($"/playlist/{playlist.Id}", Navigation.Uri));
        Assert.Equal((title, "new words", true), (Find(playlist.Id)!.Title, Find(playlist.Id)!.Description, Find(playlist.Id)!.IsPrivate));

        Navigation.NavigateTo($"/Playlist/{playlist.Id}/edit");
        Button(app, "delete_outline").Click();
        Button(app, "done", ".b-dialog").Click();
        Until(app, () => Assert.Null(Find(playlist.Id)));
        Until(app, () => Assert.Equal("http://localhost/", Navigation.Uri));
    }

    [Fact]
    public async Task CommunityPageListsPublicPlaylistsInTheChosenOrder()
    {
        var post = await Publish("a");
        await SignUp();
        var liked = await Create(Unique("Liked"), false, post.Id);
        var recent = await Create(Unique("Recent"), false, post.Id);
        var hidden = await Create(Unique("Hidden"), true, post.Id);
        var empty = await Create(Unique("Empty"));
        await Get<IUserRelationService<PlaylistLike>>().Add(liked.Id, UserState.GetUser()!.Id);
        await Playlists.Update(new UpdatePlaylistRequest { Id = recent.Id, Title = recent.Title }, UserState.GetUser()!.Id);
        var app = Open("/community");

        int At(Playlist e) => app.Markup.IndexOf(e.Title, StringComparison.Ordinal);
        Until(app, () => Assert.InRange(At(liked), At(recent) + 1, int.MaxValue));
        Assert.Equal((-1, -1), (At(hidden), At(empty)));
        Button(app, "Top rated").Click();
        Until(app, () => Assert.InRange(At(recent), At(liked) + 1, int.MaxValue));
        Button(app, "All").Click();
        Until(app, () => Assert.NotEqual(-1, At(empty)));
        Assert.Equal(-1, At(hidden));
        Navigation.NavigateTo("/community/playlists");
        Until(app, () => Assert.Contains("Most followed", app.Markup));
    }

    [Fact]
    public async Task PrivatePlaylistsAndOtherUsersPlaylistsAreGuarded()
    {
        var post = await Publish("a");
        var owner = await SignUp("owner");
        var playlist = await Create(Unique("Secret"), true, post.Id);
        Assert.Equal("The title takes 1 to 100 characters", await Refused(() => Create(" ")));

        var other = await SignUp("other");
        const string denied = "This playlist is private, you have no access";
        Assert.Equal(denied, await Refused(() => Playlists.Get(playlist.Id, other.Id)));
        Assert.Equal(denied, await Refused(() => Get<IUserRelationService<PlaylistFollow>>().Add(playlist.Id, other.Id)));
        Assert.Equal("Access denied", await Refused(() => Playlists.AddItem(post.Id, playlist.Id, owner.Id, true)));
        Assert.Equal("You have no permissions to edit this", await Refused(() => Playlists.Delete(playlist.Id, other.Id)));
        Assert.DoesNotContain((await Get<IPlaylistSearchService>().SearchForUser(new() { Take = 10 }, owner.Id)).Items, e => e.Id == playlist.Id);

        await SignInAdmin();
        Assert.Equal(playlist.Id, (await Playlists.Get(playlist.Id, null))!.Id);
    }

    [Fact]
    public async Task RemovingItemsKeepsThePreviewAndDeletingDropsTheFollows()
    {
        var posts = new[] { await Publish("a"), await Publish("b") };
        var owner = await SignUp("owner");
        var playlist = await Create(Unique("Kept"), false, posts[0].Id, posts[1].Id);
        var fan = await SignUp("fan");
        await Get<IUserRelationService<PlaylistFollow>>().Add(playlist.Id, fan.Id);
        await SignInAdmin();

        await Playlists.RemoveItem(new RemovePlaylistItemRequest { PlaylistId = playlist.Id, PostId = posts[1].Id }, owner.Id);
        Assert.Equal((1, posts[0].Id), (Find(playlist.Id)!.Items, Find(playlist.Id)!.LastPost!.Id));
        Assert.Equal("The post is not in this playlist",
            await Refused(() => Playlists.RemoveItem(new RemovePlaylistItemRequest { PlaylistId = playlist.Id, PostId = posts[1].Id }, owner.Id)));

        await Playlists.Delete(playlist.Id, owner.Id);
        Assert.Null(await Playlists.Get(playlist.Id, null));
        Assert.Equal(0, Read(s => s.FindAccount(fan.Id)!.User.Data!.FollowingPlaylists));
        Assert.DoesNotContain(Read(s => s.PlaylistRelations.ToList()), e => e.TargetId == playlist.Id);
    }
}
