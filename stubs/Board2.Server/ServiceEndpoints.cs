// Stand-in for the Board2 back end: answers every service call of Board2.API's client classes,
// POST api/{service}/{method} with the arguments as a JSON array, by calling the same method of
// the in-memory service registered for that interface.
using System.Reflection;
using System.Text.Json;
using Board2.API;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;
using Core;
using Core.Exceptions;

namespace Board2.Server;

public static class ServiceEndpoints
{
    public static void MapServices(this WebApplication app)
    {
        var byName = app.Services.GetServices<ApiService>().Select(e => e.Type).ToDictionary(ServiceRoute.Name);
        app.MapPost("api/{service}/{method}", async (string service, string method, HttpContext context) =>
        {
            if (!byName.TryGetValue(service, out var type))
                return Results.NotFound();
            // A token the server no longer knows is refused, except by sign-in and sign-up, which give a new one.
            if (type != typeof(IUserService<User>) && context.RequestServices.GetRequiredService<Session>().TokenRefused)
                return Results.Json(new ErrorDetails { Message = "Sign in again" }, ServiceRoute.Json, statusCode: StatusCodes.Status401Unauthorized);
            var args = await JsonSerializer.DeserializeAsync<JsonElement[]>(context.Request.Body, ServiceRoute.Json) ?? [];
            // Of overloads with as many parameters, the first that the arguments fit is called.
            var (target, values) = AllMethods(type)
                .Where(e => e.Name == method && e.GetParameters().Length == args.Length)
                .Select(e => (e, Read(e, args)))
                .FirstOrDefault(e => e.Item2 is not null);
            if (target is null)
                return Results.NotFound();
            try
            {
                var result = target.Invoke(context.RequestServices.GetRequiredService(type), values);
                if (result is Task task)
                {
                    await task;
                    result = target.ReturnType.IsGenericType ? task.GetType().GetProperty("Result")!.GetValue(task) : null;
                }
                return result is null ? Results.Ok() : Results.Json<object>(result, ServiceRoute.Json);
            }
            catch (Exception e) when (((e as TargetInvocationException)?.InnerException as ApiException ?? e as ApiException) is { } refused)
            {
                // A refusal of the service goes back as its ErrorDetails.
                return Results.Json(refused.Error, ServiceRoute.Json, statusCode: StatusCodes.Status400BadRequest);
            }
        });
    }

    private static object?[]? Read(MethodInfo method, JsonElement[] args)
    {
        try
        {
            // A Stream travels as its bytes.
            return method.GetParameters().Select((p, i) => p.ParameterType == typeof(Stream)
                ? new MemoryStream(args[i].GetBytesFromBase64())
                : args[i].Deserialize(p.ParameterType, ServiceRoute.Json)).ToArray();
        }
        catch (Exception e) when (e is JsonException or InvalidOperationException or FormatException)
        {
            return null;
        }
    }

    private static IEnumerable<MethodInfo> AllMethods(Type type) =>
        type.GetMethods().Concat(type.GetInterfaces().SelectMany(e => e.GetMethods()));
}
