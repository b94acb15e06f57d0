namespace Board2.Shared.Interfaces;

/// <summary>Two-letter country codes of IP addresses.</summary>
public interface IGeoService
{
    string GetCountryIsoFromCurrentIp();
    string GetCountryIsoFromIp(string ip);
}
