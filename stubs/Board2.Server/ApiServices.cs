// Stand-in for the Board2 back end: registers the in-memory services that answer the API.
namespace Board2.Server;

public static class ApiServices
{
    /// <summary>The Board2.Shared interfaces the API answers (see ServiceEndpoints).</summary>
    public static List<Type> Types { get; } = new();

    public static IServiceCollection AddApi<TService, TImplementation>(this IServiceCollection services)
        where TService : class where TImplementation : class, TService
    {
        Types.Add(typeof(TService));
        return services.AddScoped<TService, TImplementation>();
    }
}
