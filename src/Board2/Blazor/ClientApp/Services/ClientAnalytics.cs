/*
 * Sends analytics events through the page's gtag JavaScript function when the event-analytics
 * feature is on, with a payload that merges the category, the current user's id and any caller
 * parameters.
 */
using System.Collections.Generic;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Settings;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Services;

public class ClientAnalytics : IClientAnalytics
{
    private readonly IJSRuntime _jsRuntime;
    private readonly IUserStateService _userStateService;
    private readonly ClientAppSettings _settings;

    public ClientAnalytics(IJSRuntime jsRuntime, IUserStateService userStateService, ClientAppSettings settings)
    {
        _jsRuntime = jsRuntime;
        _userStateService = userStateService;
        _settings = settings;
    }

    public async Task TrackEvent(string key, string category, Dictionary<string, object>? parameters = null)
    {
        // A missing Features section or a null flag counts as off, so nothing is sent.
        if (_settings.Features?.UseEventAnalytics != true) return;
        
        try
        {
            var data = new Dictionary<string, object>
            {
                { "event_category", category },
            };

            var user = _userStateService.GetUser();
            if (user != null)
            {
                data["cuid"] = user.Id;
            }
        
            
            // Caller parameters are written last, so a key such as event_category or cuid among
            // them replaces the value set above.
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    data[parameter.Key] = parameter.Value;
                }
            }
            
            await _jsRuntime.InvokeVoidAsync("gtag", "event", key,  data);
        }
        catch (Exception e)
        {
            // Any failure, whether in building the data or in the JS call, is only written to the
            // console and never reaches the caller.
            Console.WriteLine($"{nameof(ClientAnalytics)}->{nameof(TrackEvent)} : {e.Message}");
        }
    }
}
