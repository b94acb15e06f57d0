using System.Net.Http.Json;
using Core;
using Core.Exceptions;

namespace Board2.API;

/// <summary>
/// Calls one service of the server: POST api/{service}/{method} with the arguments as a JSON
/// array; the answer is the method's result as JSON. A refused call raises ApiException with the
/// server's ErrorDetails.
/// </summary>
public abstract class ServiceClient<TService>
{
    private readonly HttpClient _http;
    private readonly string _service = ServiceRoute.Name(typeof(TService));

    protected ServiceClient(HttpClient http)
    {
        _http = http;
    }

    protected async Task<T> Call<T>(string method, params object?[] args)
    {
        var response = await Send(method, args);
        if (response.Content.Headers.ContentLength == 0)
            return default!;
        return (await response.Content.ReadFromJsonAsync<T>(ServiceRoute.Json))!;
    }

    protected async Task Call(string method, params object?[] args) => await Send(method, args);

    private async Task<HttpResponseMessage> Send(string method, object?[] args)
    {
        for (var i = 0; i < args.Length; i++)
        {
            // A Stream travels as its bytes.
            if (args[i] is Stream stream)
            {
                using var bytes = new MemoryStream();
                await stream.CopyToAsync(bytes);
                args[i] = bytes.ToArray();
            }
        }
        var response = await _http.PostAsJsonAsync($"api/{_service}/{method}", args, ServiceRoute.Json);
        await ApiResponse.EnsureSuccess(response);
        return response;
    }
}

/// <summary>Checks an API answer: a refused call raises ApiException with the server's ErrorDetails.</summary>
public static class ApiResponse
{
    public static async Task EnsureSuccess(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
            return;
        ErrorDetails? error = null;
        try { error = await response.Content.ReadFromJsonAsync<ErrorDetails>(ServiceRoute.Json); }
        catch (Exception) { }
        throw new ApiException(error ?? new ErrorDetails { Message = response.ReasonPhrase });
    }
}
