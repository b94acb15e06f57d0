// Stand-in for the Board2 back end: registers the in-memory services that answer the API.
namespace Board2.Server;

/// <summary>A Board2.Shared interface the API answers (see ServiceEndpoints).</summary>
public record ApiService(Type Type);

public static class ApiServices
{
    public static IServiceCollection AddApi<TService, TImplementation>(this IServiceCollection services)
        where TService : class where TImplementation : class, TService
    {
        services.AddSingleton(new ApiService(typeof(TService)));
        return services.AddScoped<TService, TImplementation>();
    }
}
