/*
 * Answers every country lookup with "N/A", whatever IP is given.
 */
using Board2.Shared.Interfaces;

namespace Board2.Blazor.ClientApp.Services;

public class GeoServiceClient : IGeoService
{
    public string GetCountryIsoFromCurrentIp()
    {
        return "N/A";
    }

    public string GetCountryIsoFromIp(string ip)
    {
        return "N/A";
    }
}
