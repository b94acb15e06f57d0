namespace Board2.Blazor.ClientApp.Models;

/// <summary>
/// Sent to the resizer scripts; the script reads the object id and the target width and height.
/// </summary>
public class ResizerViewport
{
    public string ObjectId { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
