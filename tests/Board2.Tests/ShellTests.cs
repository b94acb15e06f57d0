/*
 * Checks the app shell rendered through App: the layout and app bar, unknown routes, the admin
 * guard, the contact dialog, the account modal and session restore on start. Some tests read the
 * server's Store directly, always under store.Lock, since the server's handlers share it.
 */
using Board2.Blazor.ClientApp;
using Board2.Server;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Tests;

public class ShellTests(WebApplicationFactory<Program> server) : ClientTest(server)
{
    [Fact]
    public void HomePageRendersInsideTheLayoutWithTheAppBar()
    {
        // Renders App at the current address, so the home page loads with no explicit navigation.
        var app = Render<App>();

        app.WaitForAssertion(() =>
        {
            // Each navigation label only has to appear inside some anchor, so icons or counts
            // around the text do not matter.
            foreach (var item in new[] { "Home", "Hot", "Best", "Subscriptions", "Bookmarks", "Upload", "Community" })
                Assert.Contains(app.FindAll("a"), e => e.TextContent.Contains(item));
            Assert.NotNull(app.Find("header.app-header"));
            Assert.Contains("CONTACT", app.Markup);
        });
    }

    [Fact]
    public void UnknownRouteShowsPageNotFound()
    {
        var app = Render<App>();
        Navigation.NavigateTo("/no/such/page");

        app.WaitForAssertion(() => Assert.Contains("Page not found", app.Markup));
    }

    [Fact]
    public async Task AdminPageIsRefusedToAVisitorAndToAUser()
    {
        var app = Render<App>();
        Navigation.NavigateTo("/admin/settings");
        // A visitor is sent to sign-in, while a signed-in user without admin rights stays on the
        // page and sees "Access denied".
        app.WaitForAssertion(() => Assert.EndsWith("/auth/sign-in", Navigation.Uri));

        // Signing up inside InvokeAsync changes the user state on the renderer's dispatcher, where
        // the rendered App reacts to it.
        await app.InvokeAsync(() => SignUp());
        Navigation.NavigateTo("/admin/settings");
        app.WaitForAssertion(() => Assert.Contains("Access denied", app.Markup));
    }

    [Fact]
    public void ContactDialogSendsTheRequest()
    {
        var app = Render<App>();
        app.WaitForElement("button.btn-contact").Click();

        var subject = $"Subject {Guid.NewGuid():N}";
        app.WaitForElement("input[aria-label=Email]").Change("visitor@example.com");
        app.Find("input[aria-label=Subject]").Change(subject);
        app.Find("textarea[aria-label=Message]").Change("Hello there");
        app.Find("form").Submit();

        var store = Server.Services.GetRequiredService<Store>();
        app.WaitForAssertion(() =>
        {
            // The contact request is added by the server, so the list is read under the same lock
            // its writers use.
            lock (store.Lock)
                Assert.Contains(store.ContactRequests, e => e.Subject == subject && e.Email == "visitor@example.com");
        });
    }

    [Fact]
    public async Task SignedInAvatarOpensTheAccountModalWhichSignsOut()
    {
        var user = await SignUp();
        var app = Render<App>();

        // The last header button is the signed-in user's avatar.
        app.WaitForElement("header button.b-button-header:last-of-type").Click();
        app.WaitForAssertion(() => Assert.Contains(user.DisplayName, app.Find(".account-info").TextContent));
        app.FindAll("button").Single(e => e.TextContent.Contains("SIGN OUT")).Click();

        app.WaitForAssertion(() => Assert.Null(UserState.GetUser()));
    }

    [Fact]
    public async Task StartRestoresTheSavedUserAndSignsOutWhenTheServerRefusesItsToken()
    {
        var user = await SignUp();
        var token = UserState.GetJwtToken()!;
        await UserState.SignOut();
        var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        // bUnit answers localStorage.getItem for the "jwt" and "user" keys with web-default
        // (camelCase) JSON, as if a previous session had saved them.
        JSInterop.Setup<string?>("localStorage.getItem", "jwt").SetResult(JsonSerializer.Serialize(token, json));
        JSInterop.Setup<string?>("localStorage.getItem", "user").SetResult(JsonSerializer.Serialize(user, json));

        // Init restores the saved user because the server still accepts the token.
        await UserState.Init();
        Assert.Equal(user.Id, UserState.GetUser()?.Id);

        var store = Server.Services.GetRequiredService<Store>();
        lock (store.Lock)
            store.Tokens.Remove(token);
        await UserState.Init();
        Assert.Null(UserState.GetUser());
    }
}
