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

    /// <summary>Renders the app at this address (as whoever is signed in).</summary>
    protected IRenderedComponent<App> Open(string path)
    {
        var app = Render<App>();
        Navigation.NavigateTo(path);
        return app;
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

    /// <summary>Signs in the admin account that the server stand-in's appsettings.json defines.</summary>
    protected async Task<User> SignInAdmin()
    {
        var admin = Server.Services.GetRequiredService<IConfiguration>().GetSection("Admin");
        var auth = await Services.GetRequiredService<IUserService<User>>().SignIn(new AuthRequest
        {
            Email = admin["Email"]!,
            Password = admin["Password"]!
        });
        await UserState.SaveUser(auth);
        return auth.User;
    }

    /// <summary>A 1×1 PNG picture.</summary>
    protected static byte[] Png => Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

    /// <summary>Uploads the test picture as the signed-in user.</summary>
    protected Task<Board2.Shared.Models.Moderation.PostModeration> Upload(params string[] tags) => Get<IApiClient>().PostUpload.Upload(new CreatePostWithFileRequest
    {
        Tags = tags, Stream = new MemoryStream(Png), FileName = "picture.png"
    });

    /// <summary>
    /// Publishes a picture the way the program does: a new user uploads it and the admin approves
    /// its moderation entry. Whoever was signed in before is signed in again afterwards.
    /// </summary>
    protected async Task<Post> Publish(params string[] tags)
    {
        var before = UserState.GetUser() is { } user ? new AuthResponse<User> { User = user, Token = UserState.GetJwtToken()! } : null;
        await SignUp("uploader");
        var moderation = await Upload(tags);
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
