namespace Board2.API;

/// <summary>The API calls that are not a Board2.Shared service: account mails and deletion, uploads.</summary>
public interface IApiClient
{
    AccountApi Account { get; }
    PostUploadApi PostUpload { get; }
}

public class ApiClient : IApiClient
{
    public ApiClient(HttpClient http)
    {
        Account = new(http);
        PostUpload = new(http);
    }

    public AccountApi Account { get; }
    public PostUploadApi PostUpload { get; }
}
