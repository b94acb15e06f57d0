/*
 * Root component of the client: renders a Router that sends matched routes through AppRouteView
 * with MainLayout as the default layout, and unmatched addresses to a not-found page inside that
 * same layout. After the first render it hooks navigation so every location change closes all
 * dialogs. If the feature is enabled, it then sends a startup analytics event carrying the stored
 * grid view and theme choices. It also saves the current user's JWT to application storage and
 * loads that user's active tag subscriptions into a static property. Each startup step has its own
 * try/catch that only writes to the console, so one failure does not stop the steps after it.
 */
using System.Reflection;
using Board2.Blazor.ClientApp.Models;
using Board2.Blazor.ClientApp.Shared;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Models;
using Board2.Shared.Models.Tags;
using Board2.Shared.Services;
using Board2.Shared.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls;
using Renrorix.Blazor.UI.Controls.Interfaces;
using LibApplicationStorage.Common;

namespace Board2.Blazor.ClientApp
{
    public class App : ComponentBase, IDisposable
    {
        /// <summary>
        /// Two-letter country codes paired with display names. Being static, one list instance is
        /// shared by every reader, and enumeration yields entries in the order written here.
        /// </summary>
        public static List<CountryInfo> Countries = new()
        {
            new CountryInfo("AR", "Argentina"),
            new CountryInfo("AU", "Australia"),
            new CountryInfo("AT", "Austria"),
            new CountryInfo("BD", "Bangladesh"),
            new CountryInfo("BE", "Belgium"),
            new CountryInfo("BR", "Brazil"),
            new CountryInfo("CA", "Canada"),
            new CountryInfo("CL", "Chile"),
            new CountryInfo("CN", "China"),
            new CountryInfo("CO", "Colombia"),
            new CountryInfo("CZ", "Czech Republic"),
            new CountryInfo("DK", "Denmark"),
            new CountryInfo("EG", "Egypt"),
            new CountryInfo("FI", "Finland"),
            new CountryInfo("FR", "France"),
            new CountryInfo("DE", "Germany"),
            new CountryInfo("GR", "Greece"),
            new CountryInfo("HU", "Hungary"),
            new CountryInfo("IN", "India"),
            new CountryInfo("ID", "Indonesia"),
            new CountryInfo("IE", "Ireland"),
            new CountryInfo("IL", "Israel"),
            new CountryInfo("IT", "Italy"),
            new CountryInfo("JP", "Japan"),
            new CountryInfo("JO", "Jordan"),
            new CountryInfo("KE", "Kenya"),
            new CountryInfo("KR", "South Korea"),
            new CountryInfo("MX", "Mexico"),
            new CountryInfo("MY", "Malaysia"),
            new CountryInfo("NL", "Netherlands"),
            new CountryInfo("NZ", "New Zealand"),
            new CountryInfo("NG", "Nigeria"),
            new CountryInfo("NO", "Norway"),
            new CountryInfo("PK", "Pakistan"),
            new CountryInfo("PE", "Peru"),
            new CountryInfo("PH", "Philippines"),
            new CountryInfo("PL", "Poland"),
            new CountryInfo("PT", "Portugal"),
            new CountryInfo("QA", "Qatar"),
            new CountryInfo("RO", "Romania"),
            new CountryInfo("RU", "Russia"),
            new CountryInfo("SA", "Saudi Arabia"),
            new CountryInfo("SG", "Singapore"),
            new CountryInfo("ZA", "South Africa"),
            new CountryInfo("ES", "Spain"),
            new CountryInfo("SE", "Sweden"),
            new CountryInfo("CH", "Switzerland"),
            new CountryInfo("TH", "Thailand"),
            new CountryInfo("TR", "Turkey"),
            new CountryInfo("AE", "United Arab Emirates"),
            new CountryInfo("GB", "United Kingdom"),
            new CountryInfo("US", "United States"),
            new CountryInfo("VN", "Vietnam"),
            new CountryInfo("UA", "Ukraine")
        };

        /// <summary>
        /// Filled by Blazor's property injection when the component is created, before any
        /// lifecycle method here runs.
        /// </summary>
        [Inject] public required IClientAnalytics ClientAnalytics { get; set; }
        [Inject] public required IApplicationStorage ApplicationStorage { get; set; }
        [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required ClientAppSettings Settings { get; set; }
        [Inject] public required NavigationManager NavigationManager { get; set; }
        [Inject] public required IDialogService DialogService { get; set; }

        /// <summary>
        /// Static, so any component can read it without injection. It stays null until a logged-in
        /// user's subscriptions load after the first render, and stays null if there is no user or
        /// the load throws.
        /// </summary>
        public static List<Tag>? ActiveTagSubscriptions { get; set; }
        public static int SubscriptionNewPosts { get; set; }

        /// <summary>
        /// Runs after every render, but all work is gated on the first one, so the event hook,
        /// analytics and loads happen once per component instance.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Paired with the unsubscribe in Dispose; without that, the handler would keep
                // this instance reachable from NavigationManager.
                NavigationManager.LocationChanged += OnLocationChanged;

                // The property pattern is also false when Features is null, so a missing Features
                // section simply skips analytics.
                if (Settings.Features is { UseEventAnalytics: true })
                {
                    try
                    {
                        // Either value is null when nothing was stored yet; the event then reports
                        // the string "None" rather than omitting the key.
                        var gridView = await ApplicationStorage.Get<PostGridLayout?>(AppApplicationStorageFields.GridView);
                        var isLightTheme = await ApplicationStorage.Get<bool?>(AppApplicationStorageFields.IsLightTheme);
                        await ClientAnalytics.TrackEvent("startup", ClientAnalyticsEventCategories.System,
                            new Dictionary<string, dynamic?>()
                            {
                                { "grid_view", gridView?.ToString() ?? "None" },
                                { "is_light_theme", isLightTheme?.ToString() ?? "None" },
                            });
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"{nameof(App)}->{nameof(OnAfterRenderAsync)} : {e.Message}");
                    }
                }

                try
                {
                    // The token is only written when a user is present and the service returns a
                    // token, so an anonymous visit leaves any stored "jwt" value as it is.
                    if (UserStateService.GetUser() is not null)
                    {
                        var token = UserStateService.GetJwtToken();
                        if (token is not null)
                        {
                            await ApplicationStorage.Save("jwt", token);
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"{nameof(App)}->{nameof(OnAfterRenderAsync)}->refresh jwt : {e.Message}");
                }

                try
                {
                    if (UserStateService.GetUser() is { } user)
                    {
                        // A fresh scope is used to resolve the scoped subscription service. The
                        // using declaration disposes the scope only after the awaited call
                        // completes, at the end of the if block.
                        using var scope = ServiceScopeFactory.CreateScope();
                        ActiveTagSubscriptions = await scope.ServiceProvider.GetRequiredService<ITagSubscriptionService>().GetActiveSubscriptions(user.Id);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"{nameof(App)}->{nameof(OnAfterRenderAsync)}->refresh jwt : {e.Message}");
                }
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
        {
            // Closes every open dialog on any navigation, so a dialog opened on one page does not
            // stay over the next.
            DialogService.CloseAll();
        }

        public void Dispose()
        {
            NavigationManager.LocationChanged -= OnLocationChanged;
        }

        /// <summary>
        /// Render tree written directly instead of in Razor markup. The sequence numbers 0 to 14
        /// must stay fixed literals so the renderer's diff can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            // For a matched route, the RouteData is passed to AppRouteView for User, which
            // receives MainLayout as its default layout.
            builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => routeBuilder =>
            {
                routeBuilder.OpenComponent<AppRouteView<User>>(3);
                routeBuilder.AddAttribute(4, "RouteData", routeData);
                routeBuilder.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
                routeBuilder.CloseComponent();
            }));
            // For an unmatched address, this sets the page title to "Not found" and renders
            // PageNotFound wrapped in MainLayout.
            builder.AddAttribute(6, "NotFound", (RenderFragment)(notFoundBuilder =>
            {
                notFoundBuilder.OpenComponent<PageTitle>(7);
                notFoundBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddContent(9, "Not found");
                }));
                notFoundBuilder.CloseComponent();
                // Whitespace only, placed between the PageTitle and the layout view.
                notFoundBuilder.AddMarkupContent(10, "\n        ");
                notFoundBuilder.OpenComponent<LayoutView>(11);
                notFoundBuilder.AddAttribute(12, "Layout", typeof(MainLayout));
                notFoundBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(layoutBuilder =>
                {
                    layoutBuilder.OpenComponent<PageNotFound>(14);
                    layoutBuilder.CloseComponent();
                }));
                notFoundBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
