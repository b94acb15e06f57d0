namespace Board2.API;

/// <summary>The API calls that are not a Board2.Shared service: account mails and deletion, uploads.</summary>
public interface IApiClient
{
    AccountApi Account { get; }
    PostUploadApi PostUpload { get; }
}

public class ApiClient(HttpClient http) : IApiClient
{
    public AccountApi Account { get; } = new(http);
    public PostUploadApi PostUpload { get; } = new(http);
}
