/*
 * Query-string parameter name for a cursor value: cursor.
 */
namespace Board2.Blazor.ClientApp.Models;

public static class AppQueryParameters
{
    public const string CursorKey = "cursor";
}
