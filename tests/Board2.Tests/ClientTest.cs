using Board2.API;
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
}
