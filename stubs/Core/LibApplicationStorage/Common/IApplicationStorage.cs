// Stand-in for the maker's LibApplicationStorage library: values the app keeps in the browser.
namespace LibApplicationStorage.Common;

public interface IApplicationStorage
{
    /// <summary>The value saved under the key, or default when there is none.</summary>
    Task<T?> Get<T>(string key);

    /// <summary>
    /// Saves the value under the key. keepOnClear marks a device preference (theme, layout, …) that
    /// Clear keeps; without it the value is the signed-in user's data, which Clear removes.
    /// </summary>
    Task Save<T>(string key, T value, bool keepOnClear = false);

    Task Remove(string key);

    /// <summary>Removes every value saved without keepOnClear, as signing out does.</summary>
    Task Clear();
}
