// Stand-in for the maker's UI control library: registers its services.
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Services;

namespace Renrorix.Blazor.UI.Controls;

public static class ServiceCollectionExtensions
{
    /// <summary>Singletons, so a service taken from a child scope reaches the same hosts.</summary>
    public static IServiceCollection AddClientCommon(this IServiceCollection services)
    {
        services.AddSingleton<DialogService>();
        services.AddSingleton<IDialogService>(sp => sp.GetRequiredService<DialogService>());
        services.AddSingleton<ToastService>();
        services.AddSingleton<IToastService>(sp => sp.GetRequiredService<ToastService>());
        services.AddSingleton<RenrorixUiEvents>();
        return services;
    }
}
