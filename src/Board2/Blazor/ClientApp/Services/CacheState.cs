/*
 * Caches async results under string keys so they carry across through Blazor's
 * PersistentComponentState: Get first tries to take a value restored under the key, otherwise runs
 * the supplied factory and remembers a non-null result. The first Get call registers PersistData,
 * which writes every remembered value as JSON when the framework persists state. Restored values
 * are returned but not remembered, so they are not persisted again.
 */
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Services;

public class CacheState : IDisposable
{
    private readonly PersistentComponentState _applicationState;
    private PersistingComponentStateSubscription? _persistingSubscription;

    private Dictionary<string, object>? _states;
    public CacheState(PersistentComponentState applicationState)
    {
        _applicationState = applicationState;
    }

    public async Task<T> Get<T>(string key, Func<Task<T>> func)
    {
        _states ??= new Dictionary<string, object>();
        _persistingSubscription ??= _applicationState.RegisterOnPersisting(PersistData);
        
        if (_applicationState.TryTakeFromJson<T>(key, out var restored))
        {
            Console.WriteLine($"State from {key} was loaded");
            return restored!;
        }
        
        var item = await func.Invoke();

        if (item != null) _states[key] = item;
        
        return item;
    }

    private Task PersistData()
    {
        if (_states != null)
        {
            foreach (var pair in _states)
            {
                _applicationState.PersistAsJson(pair.Key, pair.Value);
            }
        }

        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _persistingSubscription?.Dispose();
    }
}
