/*
 * Holds a rectangle as eight doubles: X, Y, Width, Height and the Top, Right, Bottom and Left
 * edges.
 */
namespace Board2.Blazor.ClientApp.Models;

public class BoundingClientRect
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Top { get; set; }
    public double Right { get; set; }
    public double Bottom { get; set; }
    public double Left { get; set; }
}
