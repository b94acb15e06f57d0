// Stand-in for the maker's LibApplicationStorage library: IApplicationStorage over the browser's
// localStorage, each value kept as JSON.
using System.Text.Json;
using Microsoft.JSInterop;

namespace LibApplicationStorage.Common;

public class BrowserApplicationStorage(IJSRuntime js) : IApplicationStorage
{
    // Lists the keys saved without keepOnClear, so Clear knows what to remove.
    private const string ClearableKeys = "application_storage-clearable_keys";
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    // Serialises the read-modify-write of the key list between overlapping saves.
    private static readonly SemaphoreSlim KeysLock = new(1, 1);

    public async Task<T?> Get<T>(string key)
    {
        var json = await js.InvokeAsync<string?>("localStorage.getItem", key);
        if (json is null)
            return default;
        try
        {
            return JsonSerializer.Deserialize<T>(json, Json);
        }
        catch (JsonException)
        {
            // A value that no longer reads as T counts as missing.
            return default;
        }
    }

    public async Task Save<T>(string key, T value, bool keepOnClear = false)
    {
        await js.InvokeVoidAsync("localStorage.setItem", key, JsonSerializer.Serialize(value, Json));
        await UpdateClearableKeys(keys => keepOnClear ? keys.Remove(key) : keys.Add(key));
    }

    public async Task Remove(string key)
    {
        await js.InvokeVoidAsync("localStorage.removeItem", key);
        await UpdateClearableKeys(keys => keys.Remove(key));
    }

    public async Task Clear()
    {
        await KeysLock.WaitAsync();
        try
        {
            foreach (var key in await Get<HashSet<string>>(ClearableKeys) ?? [])
                await js.InvokeVoidAsync("localStorage.removeItem", key);
            await js.InvokeVoidAsync("localStorage.removeItem", ClearableKeys);
        }
        finally
        {
            KeysLock.Release();
        }
    }

    // Writes the key list back only when the change altered it.
    private async Task UpdateClearableKeys(Func<HashSet<string>, bool> change)
    {
        await KeysLock.WaitAsync();
        try
        {
            var keys = await Get<HashSet<string>>(ClearableKeys) ?? [];
            if (change(keys))
                await js.InvokeVoidAsync("localStorage.setItem", ClearableKeys, JsonSerializer.Serialize(keys, Json));
        }
        finally
        {
            KeysLock.Release();
        }
    }
}
