/*
 * Reads and applies a web callback identified by a Guid through api/WebCallbackService/{method}. A
 * null data dictionary is sent as JSON null.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models;

namespace Board2.API.Clients;

public class WebCallbackServiceClient : ServiceClient<IWebCallbackService>, IWebCallbackService
{
    public WebCallbackServiceClient(HttpClient http) : base(http) { }

    public Task<WebCallback?> Get(Guid guid) => Call<WebCallback?>(nameof(Get), guid);
    public Task Apply(Guid guid, Dictionary<string, string>? data) => Call(nameof(Apply), guid, data);
}
