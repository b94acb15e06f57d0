// Stand-in for the maker's Core library: a page request by cursor.
namespace Core.Models.Range;

public class RangeRequest
{
    /// <summary>Where the page starts; null for the first page.</summary>
    public string? Cursor { get; set; }
    public int Take { get; set; }
}
