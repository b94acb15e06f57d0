/*
 * Reads a user's profile data and sets its description, links and background image through
 * api/UserDataService/{method}.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class UserDataServiceClient : ServiceClient<IUserDataService>, IUserDataService
{
    public UserDataServiceClient(HttpClient http) : base(http) { }

    public Task<User> Get(int userId) => Call<User>(nameof(Get), userId);
    public Task SetDescription(int userId, string? description) => Call(nameof(SetDescription), userId, description);
    public Task SetUrls(int userId, string[] urls) => Call(nameof(SetUrls), userId, urls);
    /// <summary>
    /// The image Stream is read to its end from its current position and sent as a byte array,
    /// which the JSON carries as a base64 string.
    /// </summary>
    public Task UploadBackgroundImage(int userId, Stream image) => Call(nameof(UploadBackgroundImage), userId, image);
    public Task DeleteBackgroundImage(int userId) => Call(nameof(DeleteBackgroundImage), userId);
}
