/*
 * Typed wrappers that call named JavaScript functions through IJSRuntime, passing their arguments
 * in order and returning the interop ValueTask for the caller to await. Only GetResizerResult
 * returns data: a stream reference produced by the resizerResult function for the given viewport.
 */
using Board2.Blazor.ClientApp.Models;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Extensions;

public static class JsRuntimeExtensions
{
    public static ValueTask InitApp(this IJSRuntime runtime)
    {
        return runtime.InvokeVoidAsync("initApp");
    }

    public static ValueTask ReloadVideoElement(this IJSRuntime runtime, string objectId)
    {
        return runtime.InvokeVoidAsync("reloadVideo", objectId);
    }

    public static ValueTask StartVideo(this IJSRuntime runtime, string elementId)
    {
        return runtime.InvokeVoidAsync("startVideo", elementId);
    }

    public static ValueTask StopVideo(this IJSRuntime runtime, string elementId)
    {
        return runtime.InvokeVoidAsync("stopVideo", elementId);
    }

    public static ValueTask<IJSStreamReference> GetResizerResult(this IJSRuntime runtime, ResizerViewport viewport)
    {
        // The result is an IJSStreamReference, so the caller reads the stream rather than
        // receiving the data as a deserialized value.
        return runtime.InvokeAsync<IJSStreamReference>("resizerResult", viewport);
    }

    public static ValueTask ExecuteResizer(this IJSRuntime runtime, ResizerViewport viewport)
    {
        return runtime.InvokeVoidAsync("resizer", viewport);
    }

    public static ValueTask ReloadPage(this IJSRuntime runtime)
    {
        // A dotted path to the browser's location.reload is invoked instead of a function defined
        // by the app.
        return runtime.InvokeVoidAsync("window.location.reload");
    }

    public static ValueTask TriggerFileDownload(this IJSRuntime runtime, string fileName, string fileUrl)
    {
        return runtime.InvokeVoidAsync("triggerFileDownload", fileName, fileUrl);
    }
    
    public static ValueTask PostNavigation(this IJSRuntime runtime, string containerId, string elementId, string timeout)
    {
        // The timeout is sent to the script as a string, not as a number.
        return runtime.InvokeVoidAsync("postNavigation", containerId, elementId, timeout);
    }
}
