/*
 * Navigation helpers: fixed routes for sign-up, sign-in and home, typed reading of one
 * query-string value from the current URI, and building a new URI string by editing the current
 * query.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace Board2.Blazor.ClientApp.Extensions;

public static class NavigationManagerExtensions
{
    public static void NavigateToAuth(this NavigationManager manager)
    {
        manager.NavigateTo("/auth/sign-up");
    }

    public static void NavigateToLogin(this NavigationManager manager)
    {
        manager.NavigateTo("/auth/sign-in");
    }

    public static void NavigateToHome(this NavigationManager manager)
    {
        manager.NavigateTo("/");
    }
    
    /// <summary>
    /// Only int, string, decimal and long are handled; any other T, a missing key or a failed parse
    /// returns false with value set to default, e.g. ?page=abc read as int gives false and 0.
    /// </summary>
    public static bool TryGetQueryString<T>(this NavigationManager navManager, string key, out T value)
    {
        var uri = navManager.ToAbsoluteUri(navManager.Uri);

        if(QueryHelpers.ParseQuery(uri.Query).TryGetValue(key, out var valueFromQueryString))
        {
            // StringValues converts to a comma-joined string, so a repeated key such as ?id=1&id=2
            // becomes "1,2" and fails every numeric parse; decimal parsing follows the current
            // culture.
            if(typeof(T) == typeof(int) && int.TryParse(valueFromQueryString, out var valueAsInt))
            {
                value = (T)(object)valueAsInt;
                return true;
            }
            else if(typeof(T) == typeof(string))
            {
                // The string case cannot fail once the key exists, and repeated values are joined
                // with commas.
                value = (T)(object)valueFromQueryString.ToString();
                return true;
            }
            else if(typeof(T) == typeof(decimal) && decimal.TryParse(valueFromQueryString, out var valueAsDecimal))
            {
                value = (T)(object)valueAsDecimal;
                return true;
            }
            else if(typeof(T) == typeof(long) && long.TryParse(valueFromQueryString, out var valueAsLong))
            {
                value = (T)(object)valueAsLong;
                return true;
            }
        }

        value = default;
        return false;
    }
    
    public static string ModifyQuery(this NavigationManager manager, Action<Dictionary<string, StringValues>> action)
    {
        var uri = new Uri(manager.Uri);
        
        // The action edits this dictionary in place, so removing a key drops that parameter and
        // assigning a key replaces all of its earlier values.
        var query = QueryHelpers.ParseQuery(uri.Query) ?? new Dictionary<string, StringValues>();
        
        action(query);
        
        // Keys and values are encoded again; a multi-value key is written once per value, e.g.
        // tag=a&tag=b.
        return new UriBuilder(uri) { Query = QueryHelpers.AddQueryString("", query) }.ToString();
    }
}
