using System.Reflection;
using AngleSharp.Dom;
using Auth.Common.Dto;
using Board2.API;
using Board2.Blazor.ClientApp;
using Board2.Server;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Account;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models;
using Bunit;
using Core.Enums;
using Core.Exceptions;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Board2.Tests;

/// <summary>Helpers of the account and profile tests.</summary>
public abstract class AccountTest : ClientTest
{
    // The grid layout (stored as 1) lists posts without the masonry's browser measurements.
    protected AccountTest(WebApplicationFactory<Program> server) : base(server) =>
        JSInterop.Setup<string?>("localStorage.getItem", "grid_view").SetResult("1");


    protected Account AccountOf(int userId) => Read(s => s.FindAccount(userId)!);

    /// <summary>Once an element of the selector matches, acts on the first (or last) match on the renderer, so no render comes between.</summary>
    protected static void On(IRenderedComponent<App> app, string selector, Func<IElement, bool> match, Action<IElement> act, bool last = false)
    {
        app.WaitForState(() => app.FindAll(selector).Any(match));
        app.InvokeAsync(() => act(last ? app.FindAll(selector).Last(match) : app.FindAll(selector).First(match)));
    }

    /// <summary>Clicks the first button whose text (whitespace dropped) is this one.</summary>
    protected static void Press(IRenderedComponent<App> app, string text) =>
        On(app, "button", e => string.Concat(e.TextContent.Where(c => !char.IsWhiteSpace(c))) == text.Replace(" ", ""), e => e.Click());

    protected static void Type(IRenderedComponent<App> app, string label, string value) =>
        On(app, $"[aria-label='{label}']", _ => true, e => e.Change(value));

    protected static void Submit(IRenderedComponent<App> app, string form = "form") => On(app, form, _ => true, e => e.Submit());

    protected static void CloseTopDialog(IRenderedComponent<App> app) =>
        On(app, ".b-dialog button", e => e.TextContent.Trim() == "close", e => e.Click(), last: true);

    /// <summary>The ids of the posts the page links to.</summary>
    protected static List<int> PostIds(IRenderedComponent<App> app) => app.FindAll("a[href^='/post/']")
        .Select(e => int.Parse(System.Text.RegularExpressions.Regex.Match(e.GetAttribute("href")!, @"^/post/(\d+)").Groups[1].Value)).Distinct().ToList();

    protected Task<AuthResponse<User>> SignInAs(string email, string password) =>
        Get<IUserService<User>>().SignIn(new AuthRequest { Email = email, Password = password });

    /// <summary>The picture the resizer script hands back: "resizerResult" answers these bytes as the browser's stream.</summary>
    protected void PickPicture(byte[] bytes) => JSInterop.Setup<IJSStreamReference>("resizerResult", _ => true).SetResult(PickedPicture.Of(bytes));

    /// <summary>Picks the picture in an open ImageResizeModal and confirms the crop.</summary>
    protected static void CropAndConfirm(IRenderedComponent<App> app)
    {
        Press(app, "Select file");
        On(app, "#file", _ => true, e => e.Change(""));
        Press(app, "done");
    }

    public class PickedPicture : DispatchProxy
    {
        private byte[] _bytes = [];

        public static IJSStreamReference Of(byte[] bytes)
        {
            var reference = Create<IJSStreamReference, PickedPicture>();
            ((PickedPicture)(object)reference)._bytes = bytes;
            return reference;
        }

        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "get_Length" => (long)_bytes.Length,
            nameof(IJSStreamReference.OpenReadStreamAsync) => (long)args![0]! < _bytes.Length
                ? throw new InvalidOperationException("Too large")
                : ValueTask.FromResult<Stream>(new MemoryStream(_bytes)),
            _ => ValueTask.CompletedTask
        };
    }
}

public class AccountTests(WebApplicationFactory<Program> server) : AccountTest(server)
{
    private static string NewEmail(string name) => $"{name}-{Guid.NewGuid():N}@example.com";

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
        Assert.Null(Read(s => s.FindAccountByEmail(email)));

        Type(app, "Repeat password", "password1");
        Submit(app);

        app.WaitForAssertion(() => Assert.Equal((email, "http://localhost/"), (UserState.GetUser() is { } u ? AccountOf(u.Id).Email : null, Navigation.Uri)));
    }

    [Fact]
    public async Task SignInPageShowsTheServersErrorThenSignsIn()
    {
        var user = await SignUp();
        await UserState.SignOut();
        var app = Open("/auth/sign-in");
        Type(app, "Email", AccountOf(user.Id).Email);
        Type(app, "Password", "password9");
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("Wrong email or password", app.Find(".b-form-error").TextContent));

        Type(app, "Password", "password1");
        Submit(app);

        app.WaitForAssertion(() => Assert.Equal(user.Id, UserState.GetUser()?.Id));
        Assert.NotNull(UserState.GetJwtToken());
    }

    [Fact]
    public async Task RestorePasswordMailsALinkWhoseCallbackSetsTheNewPassword()
    {
        var user = await SignUp();
        var email = AccountOf(user.Id).Email;
        await UserState.SignOut();
        var app = Open("/auth/restore-password");
        Type(app, "Email", "nobody-" + email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("No account has this email", app.Markup));
        Type(app, "Email", email.ToUpperInvariant());
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("your mailbox", app.Markup));

        var guid = Read(s => s.WebCallbacks.Single(e => e.UserId == user.Id && e.Type == WebCallbackType.RestorePassword).Guid);
        Navigation.NavigateTo($"/callback/{guid}");
        Type(app, "Password", "newpassword");
        Type(app, "Repeat passwrod", "newpassword");
        Submit(app);

        app.WaitForAssertion(() => Assert.EndsWith("/auth/sign-in", Navigation.Uri));
        Assert.Equal(user.Id, (await SignInAs(email, "newpassword")).User.Id);
        Assert.Equal("Wrong email or password", await Refused(() => SignInAs(email, "password1")));
        Assert.Equal("This link is invalid or was already used", await Refused(() => Get<IWebCallbackService>().Apply(guid, new() { ["Password"] = "another12" })));
    }

    [Fact]
    public async Task ChangeEmailMailsTheNewAddressWhoseCallbackChangesIt()
    {
        var other = await SignUp();
        var user = await SignUp();
        var app = Open("/account/settings/email");
        app.WaitForAssertion(() => Assert.Equal(AccountOf(user.Id).Email, app.Find("input[aria-label='New email']").GetAttribute("value")));
        Type(app, "New email", AccountOf(other.Id).Email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains("This email is already taken", app.Markup));
        var email = NewEmail("moved");
        Type(app, "New email", email);
        Submit(app);
        app.WaitForAssertion(() => Assert.Contains($"({email})", app.Markup));

        var guid = Read(s => s.WebCallbacks.Single(e => e.UserId == user.Id).Guid);
        Navigation.NavigateTo($"/callback/{guid}");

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
        var unique = Guid.NewGuid().ToString("N")[..8];
        var user = await SignUp();
        await Get<IUserDataService>().SetDescription(user.Id, "Old text");
        var app = Open($"/account/settings/{page}");
        // Typed once the page has filled in the current value.
        On(app, $"[aria-label='{label}']", e => e.GetAttribute("value") is { Length: > 0 }, e => e.Change(string.Format(value, unique)));
        Submit(app);
        app.WaitForAssertion(() => Assert.EndsWith("/account", Navigation.Uri));

        // The account page loads the user again from the server.
        Navigation.NavigateTo("/");
        Navigation.NavigateTo("/account");
        app.WaitForAssertion(() => Assert.Contains(string.Format(shown, unique), app.Find("main").TextContent));
    }

    [Fact]
    public async Task PasswordPageShowsTheCurrentOneAndChangesIt()
    {
        var user = await SignUp();
        var app = Open("/account/settings/password");
        Press(app, "Show me my current password");
        app.WaitForAssertion(() => Assert.Contains("password1", app.Find("main").TextContent));
        Type(app, "New password", "changed123");
        Type(app, "Repeat password", "changed123");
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
        Type(app, "Url", "localhost");
        Submit(app, ".b-dialog form");
        app.WaitForAssertion(() => Assert.Contains("Invalid url", app.Markup));
        CloseTopDialog(app);
        foreach (var url in new[] { "twitter.com/jane", "https://example.org/me" })
        {
            Press(app, "Add source");
            Type(app, "Url", url);
            Submit(app, ".b-dialog form");
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".b-dialog")));
        }
        Press(app, "Save Changes");
        app.WaitForAssertion(() => Assert.Equal(["twitter.com/jane", "https://example.org/me"], AccountOf(user.Id).User.Data!.Urls!));

        Press(app, "delete");
        Press(app, "Save Changes");
        app.WaitForAssertion(() => Assert.Equal(["https://example.org/me"], AccountOf(user.Id).User.Data!.Urls!));
    }

    [Fact]
    public async Task AvatarIsCroppedUploadedServedAndDeleted()
    {
        var user = await SignUp();
        PickPicture(Png);
        var app = Open("/account");
        On(app, ".avatar-row", e => e.TextContent.Contains("Avatar"), e => e.Click());
        CropAndConfirm(app);

        app.WaitForAssertion(() => Assert.NotNull(UserState.GetUser()!.AvatarModifyDate));
        var served = await Server.CreateClient().GetAsync($"/users/{user.Id}/avatar-128.jpg");
        Assert.Equal(Png, await served.Content.ReadAsByteArrayAsync());
        Assert.Equal("image/png", served.Content.Headers.ContentType!.MediaType);

        On(app, ".avatar-row", e => e.TextContent.Contains("Avatar"), e => e.Click());
        Press(app, "Delete");
        app.WaitForAssertion(() => Assert.Null(UserState.GetUser()!.AvatarModifyDate));
        Assert.False(Read(s => s.Files.ContainsKey($"/users/{user.Id}/avatar-64.jpg")));
    }

    [Fact]
    public async Task BackgroundIsUploadedShownThenDeletedFromTheSelectDialog()
    {
        var user = await SignUp();
        PickPicture(Png);
        var app = Open("/account");
        On(app, ".avatar-row", e => e.TextContent.Contains("Background"), e => e.Click());
        CropAndConfirm(app);
        app.WaitForAssertion(() => Assert.NotNull(AccountOf(user.Id).User.Data!.ProfileImageDate));
        Assert.Equal(Png, Read(s => s.Files[$"/users/{user.Id}/bg-600.jpg"].Data));

        // The dialog reloads the page: the page shows the picture and offers the select dialog.
        Navigation.NavigateTo("/");
        Navigation.NavigateTo("/account");
        app.WaitForElement($"img.bg-img[src^='/users/{user.Id}/bg-600.jpg?v=']");
        On(app, ".avatar-row", e => e.TextContent.Contains("Background"), e => e.Click());
        Press(app, "Delete");
        app.WaitForAssertion(() => Assert.Null(AccountOf(user.Id).User.Data!.ProfileImageDate));
        Assert.False(Read(s => s.Files.ContainsKey($"/users/{user.Id}/bg-600.jpg")));
    }

    [Fact]
    public async Task CustomBlacklistSavedFromTheFiltersHidesPostsInTheHomeFeed()
    {
        var tag = $"bl{Guid.NewGuid():N}"[..12];
        var hidden = await Publish(tag);
        var kept = await Publish("kept" + tag);
        await SignUp();
        var app = Render<App>();
        app.WaitForAssertion(() => Assert.Contains(hidden.Id, PostIds(app)));

        Press(app, "filter_alt Filters");
        LearnMore(app, "Default tag blacklist");
        Press(app, "Custom");
        LearnMore(app, "Custom tag blacklist");
        On(app, ".b-dialog button.b-chip", e => e.TextContent.Contains("Add"), e => e.Click(), last: true);
        On(app, "#searchInput", _ => true, e => e.Input(tag));
        On(app, ".item", e => e.TextContent.Contains(tag) && !e.TextContent.Contains("kept"), e => e.Click());
        app.WaitForAssertion(() => Assert.Contains(tag, app.FindAll(".b-dialog").Single().TextContent));
        Press(app, "done");

        app.WaitForAssertion(() => Assert.Equal((false, true), (PostIds(app).Contains(hidden.Id), PostIds(app).Contains(kept.Id))));
        Assert.Equal([Read(s => s.Tags.Single(e => e.Value == tag).Id)], Read(s => s.Blacklists[UserState.GetUser()!.Id]));
    }

    /// <summary>Opens the filters' info dialog of the chosen blacklist mode and closes it again.</summary>
    private static void LearnMore(IRenderedComponent<App> app, string title)
    {
        On(app, ".b-dialog span.link", e => e.TextContent == "Learn more", e => e.Click());
        app.WaitForAssertion(() => Assert.Contains(title, app.FindAll(".b-dialog").Last().TextContent));
        CloseTopDialog(app);
    }

    [Fact]
    public async Task DeleteAccountDialogDeletesAndSignsOut()
    {
        var user = await SignUp();
        var email = AccountOf(user.Id).Email;
        var app = Open("/account");
        app.WaitForElement(".avatar-row");
        On(app, ".b-card_row", e => e.TextContent.Contains("Delete Account"), e => e.Click());
        Type(app, "Reason", new string('x', 1001));
        Press(app, "Delete account");
        app.WaitForAssertion(() => Assert.Contains("Maximum 1000 characters", app.Markup));
        Type(app, "Reason", "Leaving");
        Press(app, "Delete account");

        app.WaitForAssertion(() => Assert.Contains("Your account was deleted", app.Markup));
        Assert.Null(UserState.GetUser());
        Assert.True(AccountOf(user.Id).User.HasAttribute(UserAttribute.Deleted));
        Assert.Empty(Read(s => s.Tokens.Where(e => e.Value == user.Id)));
        Assert.Equal("Wrong email or password", await Refused(() => SignInAs(email, "password1")));
        Navigation.NavigateTo($"/u/{user.UserName}");
        app.WaitForAssertion(() => Assert.Contains("Account was deleted", app.Markup));
    }

    [Fact]
    public async Task AccountRulesRefuseBadInputAndOtherUsers()
    {
        var users = Get<IUserService<User>>();
        var accounts = Get<IAccountService>();
        Assert.Equal("Invalid email", await Refused(() => users.SignUp(new AuthRequest { Email = "no-at-sign", Password = "password1" })));
        Assert.Equal("Password must have 8 to 32 characters", await Refused(() => users.SignUp(new AuthRequest { Email = NewEmail("s"), Password = "short" })));
        var other = await SignUp("Other.Name");
        Assert.Equal("This email is already taken", await Refused(() => users.SignUp(new AuthRequest { Email = AccountOf(other.Id).Email.ToUpperInvariant(), Password = "password1" })));
        Assert.StartsWith("Other_Name-", other.UserName);

        var me = await SignUp();
        Assert.Equal("This user name is already taken", await Refused(() => accounts.ChangeUserName(me.Id, other.UserName.ToUpperInvariant())));
        Assert.StartsWith("User name must have", await Refused(() => accounts.ChangeUserName(me.Id, "a b")));
        Assert.StartsWith("Display name must have", await Refused(() => accounts.ChangeDisplayName(me.Id, "  ")));
        Assert.Equal("Maximum 256 characters", await Refused(() => Get<IUserDataService>().SetDescription(me.Id, new string('d', 257))));
        Assert.Equal("Maximum 10 links", await Refused(() => Get<IUserDataService>().SetUrls(me.Id, Enumerable.Range(0, 11).Select(i => $"site{i}.com").ToArray())));
        Assert.Equal("Not an image", await Refused(() => accounts.UploadAvatar(me.Id, new MemoryStream("hello"u8.ToArray()))));
        Assert.Equal("Image is too large", await Refused(() => Get<IUserDataService>().UploadBackgroundImage(me.Id, new MemoryStream(new byte[2048001]))));
        await Get<IUserDataService>().SetDescription(me.Id, "  ");
        Assert.Null(AccountOf(me.Id).User.Data!.Description);

        // Another user's account is out of reach; an admin may change it but never read its password.
        Assert.Equal("Access denied", await Refused(() => accounts.ChangeDisplayName(other.Id, "Taken over")));
        Assert.Equal("Access denied", await Refused(() => accounts.GetUserEmail(other.Id)));
        Assert.Equal("Access denied", await Refused(() => Get<ITagBlacklistService>().Save(other.Id, [])));
        await SignInAdmin();
        Assert.Equal("Admin", (await accounts.ChangeDisplayName(other.Id, "Admin")).DisplayName);
        Assert.Equal("Access denied", await Refused(() => accounts.GetUserPassword(other.Id)));
        await UserState.SignOut();
        Assert.Equal("Sign in first", await Refused(() => accounts.DeleteAccount(other.Id, new DeleteAccountRequest())));
    }

    [Fact]
    public async Task BlacklistKeepsKnownTagsWithinTheUsersLimit()
    {
        var tags = Enumerable.Range(0, 31).Select(i => Store.GetOrCreateTag($"limit{Guid.NewGuid():N}").Id).ToList();
        var me = await SignUp();
        var blacklist = Get<ITagBlacklistService>();
        Assert.Equal("Maximum 30 tags", await Refused(() => blacklist.Save(me.Id, tags)));
        Assert.Equal("Unknown tag -5", await Refused(() => blacklist.Save(me.Id, [tags[0], -5])));
        await blacklist.Save(me.Id, [tags[1], tags[0], tags[1]]);
        Assert.Equal([tags[1], tags[0]], (await blacklist.GetTags(me.Id)).Select(e => e.Id));

        await SignInAdmin();
        await Get<IUserAttributeService>().Change(me.Id, [UserAttribute.Premium1]);
        await UserState.SaveUser(await SignInAs(AccountOf(me.Id).Email, "password1"));
        await blacklist.Save(me.Id, tags);
        Assert.Equal(31, (await blacklist.GetTags(me.Id)).Count);
    }
}
