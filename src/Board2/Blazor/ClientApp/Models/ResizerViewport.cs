/*
 * Carries object and view sizes as integers; JsonPropertyName gives camel-case keys, while
 * ObjectId has no attribute and keeps its C# name.
 */
using System.Text.Json.Serialization;

namespace Board2.Blazor.ClientApp.Models;

public class ResizerViewport
{
    public string ObjectId { get; set; }
    [JsonPropertyName("width")] public int Width { get; set; }
    [JsonPropertyName("height")] public int Height { get; set; }
    [JsonPropertyName("viewWidth")] public int ViewWidth { get; set; }
    [JsonPropertyName("viewHeight")] public int ViewHeight { get; set; }
    [JsonPropertyName("type")] public string Type { get; set; }
}
