/*
 * Uploads a file as a multipart form to api/post-upload and reads back the moderation entry the
 * server created.
 */
using System.Net.Http.Json;
using Board2.API.Dto;
using Board2.Shared.Models.Moderation;

namespace Board2.API;

public class PostUploadApi
{
    private readonly HttpClient _http;

    public PostUploadApi(HttpClient http)
    {
        _http = http;
    }

    /// <summary>Sends the file with its tags and sources as a form; returns the moderation entry created for it.</summary>
    public async Task<PostModeration> Upload(CreatePostWithFileRequest request)
    {
        using var form = new MultipartFormDataContent();
        // Disposing the form also disposes this StreamContent and, with it, request.Stream, so the
        // caller cannot reuse the stream afterwards.
        form.Add(new StreamContent(request.Stream), "file", request.FileName);
        // Each tag becomes its own part, with every part named "tags".
        foreach (var tag in request.Tags)
            form.Add(new StringContent(tag), "tags");
        // A null Sources adds no source parts.
        foreach (var source in request.Sources ?? [])
            form.Add(new StringContent(source), "sources");
        var response = await _http.PostAsync("api/post-upload", form);
        // This throws ApiException on a non-success status, so the next line reads only success
        // bodies.
        await ApiResponse.EnsureSuccess(response);
        return (await response.Content.ReadFromJsonAsync<PostModeration>(ServiceRoute.Json))!;
    }
}
