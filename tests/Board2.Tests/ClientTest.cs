using Board2.API;
using Board2.Blazor.ClientApp;
using Board2.Server;
using Core.Exceptions;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.State;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Models;
using Board2.Shared.Services;
using Board2.Shared.Settings;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls;
using AngleSharp.Dom;
using Auth.Common.Dto;
using Auth.Common.Interfaces;
using Board2.API.Dto;
using Board2.Shared.Enums;
using Board2.Shared.Models.Posts;
using BackgroundJobs.Client.Services;
using BackgroundJobs.Shared.Interfaces;

namespace Board2.Tests;

/// <summary>
/// Renders the client's components with its services registered as Program.cs registers them,
/// talking through the real API clients to the server stand-in hosted in the test process.
/// </summary>
public abstract class ClientTest : BunitContext, IClassFixture<WebApplicationFactory<Program>>
{
    protected WebApplicationFactory<Program> Server { get; }

    // A page's first render in a full run on a small machine can take seconds.
    static ClientTest() => DefaultWaitTimeout = TimeSpan.FromSeconds(10);

    protected ClientTest(WebApplicationFactory<Program> server)
    {
        Server = server;
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddBunitPersistentComponentState();
        var settings = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "client.appsettings.json"))
            .Build().Get<ClientAppSettings>()!;
        Services.AddSingleton(settings);
        Services
            .AddClientApi("http://localhost/")
            .AddClientCommon();
        Services
            .AddSingleton<IGeoService, GeoServiceClient>()
            .AddScoped<CacheState>()
            .AddScoped<AppUiEvents>()
            .AddScoped<IClientAnalytics, ClientAnalytics>()
            .AddSingleton<IUserStateService, Board2.API.Services.ClientUserStateService>()
            .AddSingleton<IUserStateServiceBase<User>>(provider => provider.GetRequiredService<IUserStateService>());
        Services
            .AddTransient<IBackgroundJobsService, BackgroundJobsServiceClient>()
            .AddScoped<IPostFileResolver, PostFileResolver>();
        Services.AddScoped<IRecentSearchesService, RecentSearchesService>();
        Services.AddScoped<PostNavigationState>();
        // The API's HttpClient goes to the in-process server instead of the browser's origin.
        Services.AddSingleton(_ => server.CreateClient());
        // The grid layout (stored as 1) lists posts without the masonry's browser measurements.
        Stored("grid_view", "1");
    }

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    protected T Get<T>() where T : notnull => Services.GetRequiredService<T>();
    protected Store Store => Server.Services.GetRequiredService<Store>();

    /// <summary>Reads the server stand-in's state under its lock.</summary>
    protected T Read<T>(Func<Store, T> read)
    {
        lock (Store.Lock)
            return read(Store);
    }

    protected static string Unique(string name) => $"{name}-{Guid.NewGuid():N}"[..20];

    /// <summary>Renders the app at this address (as whoever is signed in), so no page of another address is still loading.</summary>
    protected IRenderedComponent<App> Open(string path)
    {
        Navigation.NavigateTo(path);
        return Render<App>();
    }

    /// <summary>What localStorage answers for the key in the test renderer.</summary>
    protected void Stored(string key, string json) => JSInterop.Setup<string?>("localStorage.getItem", key).SetResult(json);

    /// <summary>The values the client saved under the key, oldest first.</summary>
    protected List<string?> Saved(string key) => JSInterop.Invocations["localStorage.setItem"]
        .Where(e => (string?)e.Arguments[0] == key).Select(e => (string?)e.Arguments[1]).ToList();

    /// <summary>The ids of the posts the page links to, in order.</summary>
    protected static List<int> PostIds(IRenderedComponent<App> app) => app.FindAll("a[href^='/post/']")
        .Select(e => int.Parse(System.Text.RegularExpressions.Regex.Match(e.GetAttribute("href")!, @"^/post/(\d+)").Groups[1].Value)).Distinct().ToList();

    /// <summary>Whether the element's text, whitespace dropped, holds this text (spaces dropped), or is it when exact.</summary>
    private static bool Shows(IElement element, string text, bool exact)
    {
        var content = string.Concat(element.TextContent.Where(c => !char.IsWhiteSpace(c)));
        return exact ? content == text.Replace(" ", "") : content.Contains(text.Replace(" ", ""));
    }

    /// <summary>The first element of the selector showing the text, inside an element of the scope selector that holds the scope's text.</summary>
    private static IElement? Find(IRenderedComponent<App> app, string selector, string text, bool exact, string scope, string holding) =>
        app.FindAll($"{scope} {selector}").FirstOrDefault(e => Shows(e, text, exact) && (holding == "" || e.Closest(scope)!.TextContent.Contains(holding)));

    /// <summary>Waits for the first element of the selector showing the text (see Find) and returns it.</summary>
    protected static IElement Element(IRenderedComponent<App> app, string selector, string text = "", bool exact = false, string scope = "", string holding = "")
    {
        IElement? found = null;
        app.WaitForState(() => (found = Find(app, selector, text, exact, scope, holding)) is not null);
        return found!;
    }

    /// <summary>Waits for the element (see Find), then acts on it on the renderer, so no render comes between finding and acting.</summary>
    protected static void On(IRenderedComponent<App> app, string selector, Action<IElement> act, string text = "", bool exact = false, string scope = "", string holding = "")
    {
        for (var done = false; !done;)
        {
            Element(app, selector, text, exact, scope, holding);
            app.InvokeAsync(() =>
            {
                if (Find(app, selector, text, exact, scope, holding) is { } element)
                {
                    act(element);
                    done = true;
                }
            }).GetAwaiter().GetResult();
        }
    }

    protected static void Tap(IRenderedComponent<App> app, string selector, string text = "", bool exact = false, string scope = "", string holding = "") =>
        On(app, selector, e => e.Click(), text, exact, scope, holding);

    /// <summary>Clicks the first button whose text is this one (see Find).</summary>
    protected static void Press(IRenderedComponent<App> app, string text, string scope = "", string holding = "") => Tap(app, "button", text, true, scope, holding);

    /// <summary>Waits for the button whose text is this one.</summary>
    protected static IElement Button(IRenderedComponent<App> app, string text) => Element(app, "button", text, true);

    protected static void Type(IRenderedComponent<App> app, string label, string value, string scope = "") => On(app, $"[aria-label='{label}']", e => e.Change(value), scope: scope);

    protected static void Submit(IRenderedComponent<App> app, string form = "form") => On(app, form, e => e.Submit());

    /// <summary>The newest open dialog.</summary>
    protected static IElement Dialog(IRenderedComponent<App> app) => app.WaitForElements(".b-dialog").Last();

    protected Account AccountOf(int userId) => Read(s => s.FindAccount(userId)!);

    /// <summary>Changes the post in the server stand-in's store.</summary>
    protected void Change(int postId, Action<Post> change)
    {
        lock (Store.Lock)
            change(Store.Posts.Single(e => e.Id == postId));
    }

    /// <summary>The message of the server's refusal of the call.</summary>
    protected static async Task<string> Refused(Func<Task> call) => (await Assert.ThrowsAsync<ApiException>(call)).Error.Message;
    protected IUserStateService UserState => Services.GetRequiredService<IUserStateService>();

    /// <summary>Signs up a new user with a unique email and keeps it signed in, as the sign-up page does.</summary>
    protected async Task<User> SignUp(string name = "user")
    {
        var auth = await Services.GetRequiredService<IUserService<User>>().SignUp(new AuthRequest
        {
            Email = $"{name}-{Guid.NewGuid():N}@example.com",
            Password = "password1"
        });
        await UserState.SaveUser(auth);
        return auth.User;
    }

    protected Task<AuthResponse<User>> SignInAs(string email, string password) =>
        Get<IUserService<User>>().SignIn(new AuthRequest { Email = email, Password = password });

    /// <summary>Signs in the admin account that the server stand-in's appsettings.json defines.</summary>
    protected async Task<User> SignInAdmin()
    {
        var admin = Server.Services.GetRequiredService<IConfiguration>().GetSection("Admin");
        var auth = await SignInAs(admin["Email"]!, admin["Password"]!);
        await UserState.SaveUser(auth);
        return auth.User;
    }

    /// <summary>A 1×1 PNG picture.</summary>
    protected static byte[] Png => Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    /// <summary>Uploads the test picture as the signed-in user.</summary>
    protected Task<Board2.Shared.Models.Moderation.PostModeration> Upload(params string[] tags) => UploadFile("picture.png", Png, tags);

    protected Task<Board2.Shared.Models.Moderation.PostModeration> UploadFile(string fileName, byte[] data, string[] tags) =>
        Get<IApiClient>().PostUpload.Upload(new CreatePostWithFileRequest { Tags = tags, Stream = new MemoryStream(data), FileName = fileName });

    protected Task<Post> Publish(params string[] tags) => PublishFile("picture.png", Png, tags);

    /// <summary>
    /// Publishes the file the way the program does: a new user uploads it and the admin approves
    /// its moderation entry. Whoever was signed in before is signed in again afterwards.
    /// </summary>
    protected async Task<Post> PublishFile(string fileName, byte[] data, string[] tags)
    {
        var before = UserState.GetUser() is { } user ? new AuthResponse<User> { User = user, Token = UserState.GetJwtToken()! } : null;
        await SignUp("uploader");
        var moderation = await UploadFile(fileName, data, tags);
        await SignInAdmin();
        var moderationService = Services.GetRequiredService<IPostModerationService>();
        await moderationService.SetStatus(moderation.Id, PostModerationStatus.Approved);
        var postId = (await moderationService.Get(moderation.Id)).PostId!.Value;
        var post = (await Services.GetRequiredService<IPostService>().Get(postId))!;
        if (before is null)
            await UserState.SignOut();
        else
            await UserState.SaveUser(before);
        return post;
    }
}
