// Stand-in for the maker's Core library: raised by an API client when the server refuses a call.
namespace Core.Exceptions;

public class ApiException(ErrorDetails error) : Exception(error.Message)
{
    public ErrorDetails Error { get; } = error;
}
