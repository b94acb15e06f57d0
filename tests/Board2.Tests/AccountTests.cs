/*
 * Drives the client's account pages end to end: the App component is rendered with bUnit and talks
 * to the in-process server, and each test checks the outcome both in the rendered markup and in
 * the server's Store, read under its lock through Read or AccountOf. Most tests begin with SignUp,
 * which creates an account with the password "password1" and leaves it signed in through the
 * UserState singleton. The picture tests must call PickPicture before the crop flow runs, because
 * the resizer's "resizerResult" call is answered only by that JS interop setup. E-mails and tags
 * are made unique so that tests sharing one server do not collide.
 */
using System.Reflection;
using Board2.Blazor.ClientApp;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Bunit;
using Core.Enums;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Board2.Tests;

/// <summary>
/// The WebApplicationFactory is an xUnit class fixture, so every test in this class shares one
/// server and one Store; that is why addresses come from NewEmail and tags from Guids.
/// </summary>
public class AccountTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    /// <summary>The picture the resizer script hands back: "resizerResult" answers these bytes as the browser's stream.</summary>
    private void PickPicture(byte[] bytes) => JSInterop.Setup<IJSStreamReference>("resizerResult", _ => true).SetResult(PickedPicture.Of(bytes));

    /// <summary>Picks the picture in an open ImageResizeModal and confirms the crop.</summary>
    private static void CropAndConfirm(IRenderedComponent<App> app)
    {
        // The change event on #file carries no file of its own; the bytes come from whatever
        // PickPicture set up as the answer to "resizerResult", and "done" then confirms the crop.
        Press(app, "Select file");
        On(app, "#file", e => e.Change(""));
        Press(app, "done");
    }

    /// <summary>
    /// DispatchProxy builds an IJSStreamReference at runtime, and each interface call lands in
    /// Invoke. This lets a test hand the client a browser stream without a browser.
    /// </summary>
    public class PickedPicture : DispatchProxy
    {
        private byte[] _bytes = [];

        public static IJSStreamReference Of(byte[] bytes)
        {
            // The proxy that Create returns is a generated subclass of PickedPicture, so the cast
            // through object reaches the private field and stores the bytes on that instance.
            var reference = Create<IJSStreamReference, PickedPicture>();
            ((PickedPicture)(object)reference)._bytes = bytes;
            return reference;
        }

        /// <summary>
        /// Dispatches by member name. The Length getter gives the byte count as a long.
        /// OpenReadStreamAsync takes the caller's size limit as its first argument: a limit of 100
        /// with 120 bytes throws, while a limit of 120 or more returns a fresh MemoryStream. Any
        /// other member, such as DisposeAsync, gets a completed ValueTask.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "get_Length" => (long)_bytes.Length,
            nameof(IJSStreamReference.OpenReadStreamAsync) => (long)args![0]! < _bytes.Length
                ? throw new InvalidOperationException("Too large")
                : ValueTask.FromResult<Stream>(new MemoryStream(_bytes)),
            _ => ValueTask.CompletedTask
        };
    }

    /// <summary>A unique address with a plus sign and a long top-level domain, both valid.</summary>
    private static string NewEmail(string name) => $"{name}+{Guid.NewGuid():N}@example.museum";

    /// <summary>
    /// First submits mismatched passwords and checks that no account was created, then corrects the
    /// repeat field and expects the user to be created, signed in and sent to the root.
    /// </summary>
    [Fact]
    public void SignUpPageCreatesTheAccountAndSignsIn()
    {
        var email = NewEmail("new");
        var app = Open("/auth/sign-up");
        Type(app, "Email", email);
        Type(app, "Password", "password1");
        Type(app, "Repeat password", "password2");
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("Password not match", app.Markup));
        // FindAccountByEmail gives null here because the refused form must not have reached the
        // server's account list.
        Assert.Null(Read(s => s.FindAccountByEmail(email)));

        Type(app, "Repeat password", "password1");
        Submit(app);

        // Both values sit in one tuple, so the assertion retries until the signed-in email and the
        // address hold at the same time; with no user signed in, the email side is null.
        app.WaitForAssertion(() => Assert.Equal((email, "http://localhost/"), (UserState.GetUser() is { } u ? AccountOf(u.Id).Email : null, Navigation.Uri)));
    }

    [Fact]
    public async Task SignInPageShowsTheServersErrorThenSignsIn()
    {
        // SignUp leaves the new user signed in, so the test signs out to reach the sign-in page as
        // a guest.
        var user = await SignUp();
        await UserState.SignOut();
        var app = Open("/auth/sign-in");
        Type(app, "Email", AccountOf(user.Id).Email);
        // password9 differs from the "password1" that SignUp set, so the server refuses, and the
        // page shows the refusal in .b-form-error.
        Type(app, "Password", "password9");
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("Wrong email or password", app.Find(".b-form-error").TextContent));

        Type(app, "Password", "password1");
        Submit(app);

        app.WaitForAssertion(() => Assert.Equal(user.Id, UserState.GetUser()?.Id));
        // A successful sign-in must store a JWT as well as the user.
        Assert.NotNull(UserState.GetJwtToken());
    }

    [Fact]
    public async Task RestorePasswordMailsALinkWhoseCallbackSetsTheNewPassword()
    {
        var user = await SignUp();
        var email = AccountOf(user.Id).Email;
        await UserState.SignOut();
        var app = Open("/auth/restore-password");
        // The prefixed address belongs to no account, which gives the "No account has this email"
        // error.
        Type(app, "Email", "nobody-" + email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("No account has this email", app.Markup));
        // The upper-cased address must still find the account, so the lookup ignores case.
        Type(app, "Email", email.ToUpperInvariant());
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("your mailbox", app.Markup));

        // The link's guid is read straight from the Store's WebCallbacks; Single fails if the
        // request created none of this type for the user, or more than one.
        var guid = Read(s => s.WebCallbacks.Single(e => e.UserId == user.Id && e.Type == WebCallbackType.RestorePassword).Guid);
        Navigation.NavigateTo($"/callback/{guid}");
        Type(app, "Password", "newpassword");
        // Type finds the field by its exact aria-label, so this string must match the page's label
        // character for character.
        Type(app, "Repeat passwrod", "newpassword");
        Submit(app);

        app.WaitForAssertion(() => Assert.EndsWith("/auth/sign-in", Navigation.Uri));
        // The new password signs in, the old one is refused, and applying the same guid again is
        // refused, so each callback works only once.
        Assert.Equal(user.Id, (await SignInAs(email, "newpassword")).User.Id);
        Assert.Equal("Wrong email or password", await Refused(() => SignInAs(email, "password1")));
        Assert.Equal("This link is invalid or was already used", await Refused(() => Get<IWebCallbackService>().Apply(guid, new() { ["Password"] = "another12" })));
    }

    [Fact]
    public async Task ChangeEmailMailsTheNewAddressWhoseCallbackChangesIt()
    {
        var other = await SignUp();
        // The last SignUp decides who is signed in, so the settings page belongs to user, while
        // other only provides an address that is already taken.
        var user = await SignUp();
        var app = Open("/account/settings/email");
        // Waits until the page has filled the field with the current address before anything is
        // typed into it.
        app.WaitForAssertion(() => Assert.Equal(AccountOf(user.Id).Email, app.Find("input[aria-label='New email']").GetAttribute("value")));
        Type(app, "New email", AccountOf(other.Id).Email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("This email is already taken", app.Markup));
        var email = NewEmail("moved");
        Type(app, "New email", email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains($"({email})", app.Markup));

        // This user has no other web callback, so Single finds the one created by the e-mail
        // change.
        var guid = Read(s => s.WebCallbacks.Single(e => e.UserId == user.Id).Guid);
        Navigation.NavigateTo($"/callback/{guid}");

        // The callback changes the stored address and also shows the verified message.
        app.WaitForAssertion(() => Assert.Equal(email, AccountOf(user.Id).Email));
        app.WaitForAssertion(() => Assert.Contains("Your email is verified", app.Markup));
        Assert.Equal(user.Id, (await SignInAs(email, "password1")).User.Id);
    }

    [Theory]
    [InlineData("display-name", "Display Name", "Jane Doe", "Jane Doe")]
    [InlineData("user-name", "User Name", "jane_{0}", "@jane_{0}")]
    [InlineData("description", "Description", "I draw cats", "I draw cats")]
    public async Task SettingsPageSavesAndTheAccountPageShowsIt(string page, string label, string value, string shown)
    {
        // Eight hex characters keep the user name unique across runs on the shared server.
        var unique = Guid.NewGuid().ToString("N")[..8];
        var user = await SignUp();
        // Setting a description first gives the description page a non-empty value, which the
        // selector below waits for.
        await Get<IUserDataService>().SetDescription(user.Id, "Old text");
        var app = Open($"/account/settings/{page}");
        // Typed once the page has filled in the current value.
        On(app, $"[aria-label='{label}'][value]:not([value=''])", e => e.Change(string.Format(value, unique)));
        Submit(app);
        app.WaitForAssertion(() => Assert.EndsWith("/account", Navigation.Uri));

        // The account page loads the user again from the server.
        Navigation.NavigateTo("/");
        // Leaving for "/" first makes the return to "/account" a new navigation.
        Navigation.NavigateTo("/account");
        app.WaitForAssertion(() => Assert.Contains(string.Format(shown, unique), app.Find("main").TextContent));
    }

    [Fact]
    public async Task PasswordPageChangesItOnlyWithTheCurrentOne()
    {
        var user = await SignUp();
        var app = Open("/account/settings/password");
        // The server cannot reveal the stored password, and the plain "password1" must not appear
        // anywhere in main.
        Press(app, "Show me my current password");
        app.WaitForAssertion(() => Assert.Contains("can't be shown", app.Markup));
        Assert.DoesNotContain("password1", app.Find("main").TextContent);
        Type(app, "New password", "changed123");
        Type(app, "Repeat password", "changed123");
        // A wrong current password must block the change even though the new password and its
        // repeat match.
        Type(app, "Current password", "password9");
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("Wrong current password", app.Find(".b-form-error").TextContent));
        Type(app, "Current password", "password1");
        Submit(app);

        app.WaitForAssertion(() => Assert.EndsWith("/account", Navigation.Uri));
        Assert.Equal(user.Id, (await SignInAs(AccountOf(user.Id).Email, "changed123")).User.Id);
    }

    [Fact]
    public async Task LinksPageAddsThroughTheDialogAndRemoves()
    {
        var user = await SignUp();
        var app = Open("/account/settings/links");
        Press(app, "Add source");
        // A bare "localhost" is refused as an invalid URL, and the dialog is then closed by hand.
        Type(app, "Url", "localhost");
        Submit(app, ".b-dialog form");
        app.WaitForAssertion(() => Assert.Contains("Invalid url", app.Markup));
        Press(app, "close", ".b-dialog");
        // The two addresses are added one at a time, each dialog closing after its submit, and
        // they are saved as typed and in this order.
        foreach (var url in new[] { "twitter.com/jane", "https://example.org/me" })
        {
            Press(app, "Add source");
            Type(app, "Url", url);
            Submit(app, ".b-dialog form");
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".b-dialog")));
        }
        Press(app, "Save Changes");
        app.WaitForAssertion(() => Assert.Equal(["twitter.com/jane", "https://example.org/me"], AccountOf(user.Id).User.Data!.Urls!));

        // Press clicks the first matching button, which removes the first link and leaves only the
        // second.
        Press(app, "delete");
        Press(app, "Save Changes");
        app.WaitForAssertion(() => Assert.Equal(["https://example.org/me"], AccountOf(user.Id).User.Data!.Urls!));
    }

    [Fact]
    public async Task AvatarIsCroppedUploadedServedAndDeleted()
    {
        var user = await SignUp();
        // The JS answer is set before the page opens, so it is in place when the resize modal asks
        // for the picture.
        PickPicture(Png);
        var app = Open("/account");
        Tap(app, ".avatar-row", "Avatar");
        CropAndConfirm(app);

        app.WaitForAssertion(() => Assert.NotNull(UserState.GetUser()!.AvatarModifyDate));
        // Fetches the avatar over the server's own HttpClient, as a browser would.
        var served = await Server.CreateClient().GetAsync($"/users/{user.Id}/avatar-128.jpg");
        // The served bytes equal the uploaded PNG and carry a PNG content type, even though the
        // path ends in .jpg.
        Assert.Equal(Png, await served.Content.ReadAsByteArrayAsync());
        Assert.Equal("image/png", served.Content.Headers.ContentType!.MediaType);

        Tap(app, ".avatar-row", "Avatar");
        Press(app, "Delete");
        app.WaitForAssertion(() => Assert.Null(UserState.GetUser()!.AvatarModifyDate));
        // A different size, 64, is checked after deletion, so the deletion removes more than the
        // 128 file fetched above.
        Assert.False(Read(s => s.Files.ContainsKey($"/users/{user.Id}/avatar-64.jpg")));
    }

    [Fact]
    public async Task BackgroundIsUploadedShownThenDeletedFromTheSelectDialog()
    {
        var user = await SignUp();
        PickPicture(Png);
        var app = Open("/account");
        Tap(app, ".avatar-row", "Background");
        CropAndConfirm(app);
        app.WaitForAssertion(() => Assert.NotNull(AccountOf(user.Id).User.Data!.ProfileImageDate));
        // The background is stored under its 600 path with the picked bytes unchanged.
        Assert.Equal(Png, Read(s => s.Files[$"/users/{user.Id}/bg-600.jpg"].Data));

        // The dialog reloads the page: the page shows the picture and offers the select dialog.
        Navigation.NavigateTo("/");
        Navigation.NavigateTo("/account");
        // Waits for an img whose src begins with the background path followed by a ?v= query.
        app.WaitForElement($"img.bg-img[src^='/users/{user.Id}/bg-600.jpg?v=']");
        Tap(app, ".avatar-row", "Background");
        Press(app, "Delete");
        app.WaitForAssertion(() => Assert.Null(AccountOf(user.Id).User.Data!.ProfileImageDate));
        Assert.False(Read(s => s.Files.ContainsKey($"/users/{user.Id}/bg-600.jpg")));
    }

    [Fact]
    public async Task CustomBlacklistSavedFromTheFiltersHidesPostsInTheHomeFeed()
    {
        // The tag is "bl" plus the first ten hex characters of a Guid, twelve characters in all,
        // so it matches no other test's tags.
        var tag = $"bl{Guid.NewGuid():N}"[..12];
        var hidden = await Publish(tag);
        var kept = await Publish(Unique("kept"));
        // SignUp comes after both Publish calls because PublishFile restores whoever was signed in
        // before it; the home feed is then seen as this new user.
        await SignUp();
        var app = Open("/");
        app.WaitForAssertion(() => Assert.Contains(hidden.Id, PostIds(app)));

        // Button text is compared with all whitespace dropped, so the icon ligature and the label
        // read "filter_altFilters".
        Press(app, "filter_alt Filters");
        LearnMore(app, "Default tag blacklist");
        Press(app, "Custom");
        LearnMore(app, "Custom tag blacklist");
        // Only the "Add" chip inside the .filter-block that holds "Tag blacklist" is clicked,
        // because other blocks may hold their own Add chip.
        Tap(app, "button.b-chip", "Add", scope: ".filter-block", holding: "Tag blacklist");
        On(app, "#searchInput", e => e.Input(tag));
        Tap(app, ".item", tag);
        app.WaitForAssertion(() => Assert.Contains(tag, app.FindAll(".b-dialog").Single().TextContent));
        Press(app, "done");

        // Both checks run on the same render: the blacklisted post is gone while the other post
        // stays.
        app.WaitForAssertion(() => Assert.Equal((false, true), (PostIds(app).Contains(hidden.Id), PostIds(app).Contains(kept.Id))));
        // The user's blacklist holds exactly the id of this one tag.
        Assert.Equal([Read(s => s.Tags.Single(e => e.Value == tag).Id)], Read(s => s.Blacklists[UserState.GetUser()!.Id]));

        // A save the server refuses (the session ended) keeps the dialog open with the change.
        Press(app, "filter_alt Filters");
        // Chosen once the dialog has loaded its default mode.
        Element(app, ".b-dialog .b-radio.selected", "Default", true);
        Press(app, "Custom");
        // A chip's remove button reads as the tag followed by its close icon.
        Press(app, $"{tag}close", ".b-dialog");
        // Removing the JWT from the Store's tokens under its lock ends the session on the server
        // while the client still holds the token.
        lock (Store.Lock)
            Store.Tokens.Remove(UserState.GetJwtToken()!);
        Press(app, "done");
        app.WaitForAssertion(() => Assert.Contains("Sign in again", app.Markup));
        // The refused save leaves the dialog open with the tag already removed, while the Store
        // still holds the single saved entry.
        Assert.DoesNotContain(tag, Dialog(app).TextContent);
        Assert.Single(Read(s => s.Blacklists[UserState.GetUser()!.Id]));
    }

    /// <summary>Opens the filters' info dialog of the chosen blacklist mode and closes it again.</summary>
    private static void LearnMore(IRenderedComponent<App> app, string title)
    {
        // Clicks the first "Learn more" link inside a dialog, then closes the info dialog that
        // holds the given title.
        Tap(app, ".b-dialog span.link", "Learn more");
        Press(app, "close", ".b-dialog", title);
    }

    [Fact]
    public async Task DeleteAccountDialogDeletesAndSignsOut()
    {
        var user = await SignUp();
        var email = AccountOf(user.Id).Email;
        var app = Open("/account");
        // Waiting for the avatar row makes sure the account page has loaded before its Delete
        // Account row is tapped.
        app.WaitForElement(".avatar-row");
        Tap(app, ".b-card_row", "Delete Account");
        Type(app, "Reason", "Leaving");
        Press(app, "Delete account");

        app.WaitForAssertion(() => Assert.Contains("Your account was deleted", app.Markup));
        Assert.Null(UserState.GetUser());
        // The account is kept but marked Deleted, which is why AccountOf still finds it.
        Assert.True(AccountOf(user.Id).User.HasAttribute(UserAttribute.Deleted));
        // Every token of the user is removed, and sign-in is refused with the same message as a
        // wrong password.
        Assert.Empty(Read(s => s.Tokens.Where(e => e.Value == user.Id)));
        Assert.Equal("Wrong email or password", await Refused(() => SignInAs(email, "password1")));
        Navigation.NavigateTo($"/u/{user.UserName}");
        app.WaitForAssertion(() => Assert.Contains("Account was deleted", app.Markup));
    }
}
