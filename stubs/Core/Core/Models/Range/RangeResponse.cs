// Stand-in for the maker's Core library: one page of items and the cursor of the next page.
namespace Core.Models.Range;

public class RangeResponse<T>
{
    public List<T> Items { get; set; } = new();
    public string? Cursor { get; set; }
}
