using System.Net.Http.Json;

namespace Board2.API;

public class AccountApi
{
    private readonly HttpClient _http;

    public AccountApi(HttpClient http)
    {
        _http = http;
    }

    /// <summary>Has the server mail a link that sets a new password.</summary>
    public Task RequestRestorePassword(string email) => Post("api/account/restore-password", JsonContent.Create(new { email }, options: ServiceRoute.Json));

    /// <summary>Has the server mail the signed-in user a link that confirms the new email.</summary>
    public Task RequestChangeEmail(string email) => Post("api/account/change-email", JsonContent.Create(new { email }, options: ServiceRoute.Json));

    /// <summary>Deletes that user's account (admin).</summary>
    public Task DeleteAccount(int userId) => Post($"api/account/delete/{userId}", null);

    private async Task Post(string url, HttpContent? content) => await ApiResponse.EnsureSuccess(await _http.PostAsync(url, content));
}
