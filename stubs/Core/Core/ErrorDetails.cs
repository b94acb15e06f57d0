// Stand-in for the maker's Core library: the error a failed API call carries.
namespace Core;

public class ErrorDetails
{
    public string? Message { get; set; }
}
