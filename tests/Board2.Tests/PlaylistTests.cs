/*
 * Tests for the playlist dialogs on a post page and for the playlist view, edit and community
 * pages. They check both the rendered markup and the store through Read. The Create helper builds
 * playlists through IPlaylistService for whichever user is signed in at the time, so each test
 * signs up before calling it. The most recent SignUp is the acting user for everything the page
 * does after it.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Models.UserRelations;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Board2.Tests;

public class PlaylistTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    private IPlaylistService Playlists => Get<IPlaylistService>();
    /// <summary>
    /// Returns null once a playlist has been deleted, which the edit test relies on.
    /// </summary>
    private Playlist? Find(int id) => Read(s => s.Playlists.FirstOrDefault(e => e.Id == id));
    /// <summary>
    /// A playlist with no entry yields an empty list. ToList gives the assertion its own list
    /// rather than the store's collection.
    /// </summary>
    private List<int> PostsOf(int id) => Read(s => s.PlaylistPosts.GetValueOrDefault(id)?.ToList() ?? []);

    /// <summary>A playlist of the signed-in user holding these posts (the last one on top).</summary>
    private async Task<Playlist> Create(string title, bool isPrivate = false, params int[] postIds)
    {
        // Throws if nobody is signed in, so SignUp must come before any call.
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

        Press(app, "playlist_add");
        Press(app, "Create playlist");
        // Submitting with an empty title must fail validation before a real submit is tried.
        Submit(app, ".b-dialog form");
        app.WaitForAssertion(() => Assert.Contains("Required", Dialog(app).TextContent));
        var title = Unique("Cats");
        On(app, ".b-dialog input[aria-label=Title]", e => e.Change(title));
        app.Find(".b-dialog input[aria-label=Description]").Change("All the cats");
        Submit(app, ".b-dialog form");

        app.WaitForAssertion(() => Assert.Contains("Playlist was created", app.Markup));
        var playlist = Read(s => s.Playlists.Single(e => e.Title == title));
        // The new playlist belongs to the signed-in user, already counts one item and is public by
        // default.
        Assert.Equal((user.Id, "All the cats", 1, false), (playlist.UserId, playlist.Description, playlist.Items, playlist.IsPrivate));
        Assert.Equal([post.Id], PostsOf(playlist.Id));
        // Creating the playlist also raises the user's playlist count.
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

        Press(app, "playlist_add");
        Tap(app, ".b-dialog .item", playlist.Title);
        // The newly added post goes on top, before the one added at creation.
        app.WaitForAssertion(() => Assert.Equal([second.Id, first.Id], PostsOf(playlist.Id)));
        Assert.Equal(second.Id, Find(playlist.Id)!.LastPost!.Id);

        Press(app, "playlist_add");
        // The dialog now marks the playlist as already holding the post.
        app.WaitForAssertion(() => Assert.Contains("Added", Dialog(app).TextContent));
        Tap(app, ".b-dialog .item", playlist.Title);
        app.WaitForAssertion(() => Assert.Contains("The post is already in this playlist", app.Markup));
        // The refused add leaves the playlist at two posts.
        Assert.Equal(2, PostsOf(playlist.Id).Count);
    }

    [Fact]
    public async Task PlaylistPageShowsItsPostsFollowersAndComments()
    {
        var posts = new[] { await Publish("a"), await Publish("b") };
        await SignUp("owner");
        var playlist = await Create(Unique("Shown"), false, posts.Select(e => e.Id).ToArray());
        // A private playlist of the owner, opened later by the fan to check access.
        var secret = await Create(Unique("Secret"), true, posts[0].Id);
        var fan = await SignUp("fan");
        // The fan follows the public playlist through the relation service, so the followers tab
        // has a name to show.
        await Get<IUserRelationService<PlaylistFollow>>().Add(playlist.Id, fan.Id);

        var app = Open($"/playlist/{playlist.Id}");
        app.WaitForAssertion(() => Assert.Contains("Posts (2)", app.Markup));
        app.WaitForAssertion(() => Assert.All(posts, e => Assert.Contains($"/post/{e.Id}", app.Markup)));
        Navigation.NavigateTo($"/playlist/{playlist.Id}/followers");
        app.WaitForAssertion(() => Assert.Contains($"@{fan.UserName}", app.Markup));
        Navigation.NavigateTo($"/playlist/{playlist.Id}/comments");
        // The comment is written as the fan, the last user signed up, which the check on UserId
        // confirms.
        On(app, "input[aria-label='Comment...']", e => e.Change("Nice list"));
        app.Find("form").Submit();

        app.WaitForAssertion(() => Assert.Equal(1, Find(playlist.Id)!.Comments));
        var comments = await Get<ICommentService<PlaylistComment>>().List(new() { Take = 10 }, playlist.Id, null);
        Assert.Equal(fan.Id, comments.Items.Single().UserId);
        Navigation.NavigateTo($"/playlist/{secret.Id}");
        app.WaitForAssertion(() => Assert.Contains("This playlist is private, you have no access", app.Markup));
    }

    [Fact]
    public async Task LikeAndFollowToggleWithTheirCounts()
    {
        var post = await Publish("a");
        await SignUp("owner");
        var playlist = await Create(Unique("Liked"), false, post.Id);
        var fan = await SignUp("fan");
        var app = Open($"/playlist/{playlist.Id}");

        Press(app, "favorite_border");
        Button(app, "favorite1");
        Assert.Equal(1, Find(playlist.Id)!.Likes);
        Press(app, "Follow");
        Button(app, "Followed");
        // A follow raises both the playlist's follower count and the fan's own following count.
        Assert.Equal((1, 1), (Find(playlist.Id)!.Followers, Read(s => s.FindAccount(fan.Id)!.User.Data!.FollowingPlaylists)));

        Press(app, "favorite1");
        Button(app, "favorite_border");
        Press(app, "Followed");
        Button(app, "Follow");
        // Undoing the like and the follow takes all three counts back to zero.
        Assert.Equal((0, 0, 0), (Find(playlist.Id)!.Likes, Find(playlist.Id)!.Followers, Read(s => s.FindAccount(fan.Id)!.User.Data!.FollowingPlaylists)));
    }

    [Fact]
    public async Task EditPageSavesTheChangesAndDeletesThePlaylist()
    {
        await SignUp();
        var playlist = await Create(Unique("Before"));
        var app = Open($"/Playlist/{playlist.Id}/edit");

        var title = Unique("After");
        On(app, "input[aria-label=Title]", e => e.Change(title));
        app.Find("input[aria-label=Description]").Change("new words");
        // Checking the only checkbox makes the playlist private.
        app.Find("input[type=checkbox]").Change(true);
        app.Find("form").Submit();
        // Saving returns to the playlist page.
        app.WaitForAssertion(() => Assert.EndsWith($"/playlist/{playlist.Id}", Navigation.Uri));
        Assert.Equal((title, "new words", true), (Find(playlist.Id)!.Title, Find(playlist.Id)!.Description, Find(playlist.Id)!.IsPrivate));

        Navigation.NavigateTo($"/Playlist/{playlist.Id}/edit");
        Press(app, "delete_outline");
        Press(app, "done", ".b-dialog");
        // Confirming the delete removes the playlist from the store and returns the app to the
        // root page.
        app.WaitForAssertion(() => Assert.Null(Find(playlist.Id)));
        app.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
    }

    [Fact]
    public async Task CommunityPageListsPublicPlaylistsInTheChosenOrder()
    {
        var post = await Publish("a");
        await SignUp();
        var liked = await Create(Unique("Liked"), false, post.Id);
        // Updating `recent` below with an unchanged title makes it the most recently changed of
        // the public playlists.
        var recent = await Create(Unique("Recent"), false, post.Id);
        var hidden = await Create(Unique("Hidden"), true, post.Id);
        var empty = await Create(Unique("Empty"));
        await Get<IUserRelationService<PlaylistLike>>().Add(liked.Id, UserState.GetUser()!.Id);
        await Playlists.Update(new UpdatePlaylistRequest { Id = recent.Id, Title = recent.Title }, UserState.GetUser()!.Id);
        var app = Open("/community");

        // Returns -1 when the title is not on the page.
        int At(Playlist e) => app.Markup.IndexOf(e.Title, StringComparison.Ordinal);
        // By default `recent` is listed before `liked`, so the index of `liked` must be greater.
        app.WaitForAssertion(() => Assert.InRange(At(liked), At(recent) + 1, int.MaxValue));
        // The private playlist and the empty one are left out of the default list.
        Assert.Equal((-1, -1), (At(hidden), At(empty)));
        Press(app, "Top rated");
        // Top rated turns the order around: `liked`, the only one with a like, comes first.
        app.WaitForAssertion(() => Assert.InRange(At(recent), At(liked) + 1, int.MaxValue));
        Press(app, "All");
        // The All filter shows the empty playlist, but the private one stays hidden.
        app.WaitForAssertion(() => Assert.NotEqual(-1, At(empty)));
        Assert.Equal(-1, At(hidden));
        Navigation.NavigateTo("/community/playlists");
        app.WaitForAssertion(() => Assert.Contains("Most followed", app.Markup));
    }
}
