/*
 * Entry point of the WebAssembly client. It mounts App into the "#app" element and HeadOutlet
 * after the head element. It binds the configuration to ClientAppSettings, registers that as a
 * singleton, and registers the API clients and app services. After the host is built, it
 * initializes user state before running. An Init failure is only written to the console, so the
 * app still starts.
 */
using Auth.Common.Interfaces;
using BackgroundJobs.Client.Services;
using BackgroundJobs.Shared.Interfaces;
using Board2.API;
using Board2.API.Services;
using Board2.Blazor.ClientApp;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.State;
using Board2.Shared;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Models;
using Board2.Shared.Services;
using Board2.Shared.Settings;
using Renrorix.Blazor.UI.Controls;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

internal class Program
{
    private static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");
        builder.RootComponents.Add<HeadOutlet>("head::after");
        var services = builder.Services;
        // Binds the whole configuration root onto ClientAppSettings; App later reads Features from
        // this same singleton instance.
        var appSettings = builder.Configuration.Get<ClientAppSettings>();
        builder.Services.AddSingleton(appSettings);

        services
            .AddClientApi(builder.HostEnvironment.BaseAddress)
            .AddClientCommon();

        // IUserStateServiceBase<User> is resolved through IUserStateService, so both interfaces
        // return one shared singleton state object.
        services
            .AddSingleton<IGeoService, GeoServiceClient>()
            .AddScoped<CacheState>()
            .AddScoped<AppUiEvents>()
            .AddScoped<IClientAnalytics, ClientAnalytics>()
            .AddSingleton<IUserStateService, ClientUserStateService>()
            .AddSingleton<IUserStateServiceBase<User>>(provider => provider.GetRequiredService<IUserStateService>());
        builder.Services
            .AddTransient<IBackgroundJobsService, BackgroundJobsServiceClient>()
            .AddScoped<IPostFileResolver, PostFileResolver>();

        builder.Services.AddScoped<IRecentSearchesService, RecentSearchesService>();

        builder.Services.AddScoped<PostNavigationState>();
        var host = builder.Build();

        try
        {
            // Init runs before RunAsync, so user state is ready when App first renders. Because
            // the service is a singleton, its state outlives this short scope.
            using var scope = host.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IUserStateService>().Init();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }

        await host.RunAsync();
    }
}
