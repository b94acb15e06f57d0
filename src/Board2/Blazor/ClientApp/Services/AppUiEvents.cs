/*
 * Relays a chosen tag, or null, to all current OnTagSelected subscribers.
 */
using Board2.Shared.Models.Tags;

namespace Board2.Blazor.ClientApp.Services;

public class AppUiEvents
{
    public event Action<Tag?>? OnTagSelected;
    public void NotifyTagSelected(Tag? tag) => OnTagSelected?.Invoke(tag);
}
