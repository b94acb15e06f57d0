// Stand-in for the maker's BackgroundJobs library: IBackgroundJobsService over HTTP, GET api/background-jobs.
using System.Net.Http.Json;
using System.Text.Json;
using BackgroundJobs.Shared.Interfaces;
using BackgroundJobs.Shared.Models;
using Core;
using Core.Exceptions;

namespace BackgroundJobs.Client.Services;

public class BackgroundJobsServiceClient(HttpClient http) : IBackgroundJobsService
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public async Task<List<BackgroundJob>> GetJobs()
    {
        var response = await http.GetAsync("api/background-jobs");
        if (!response.IsSuccessStatusCode)
        {
            // A refusal carries the server's ErrorDetails; anything else keeps the status text.
            ErrorDetails? error = null;
            try { error = await response.Content.ReadFromJsonAsync<ErrorDetails>(Json); }
            catch (Exception) { }
            throw new ApiException(error ?? new ErrorDetails { Message = response.ReasonPhrase });
        }
        return await response.Content.ReadFromJsonAsync<List<BackgroundJob>>(Json) ?? [];
    }
}
