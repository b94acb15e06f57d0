// Stand-in for the Board2 back end: the user a request comes from, by its bearer token.
using Core;
using Core.Exceptions;
using Core.Models.Auth;

namespace Board2.Server;

public class Session(Store store, IHttpContextAccessor http)
{
    private string? Token
    {
        get
        {
            var header = http.HttpContext?.Request.Headers.Authorization.ToString() ?? "";
            return header.StartsWith("Bearer ") ? header["Bearer ".Length..] : null;
        }
    }

    public Account? Account
    {
        get
        {
            var token = Token;
            lock (store.Lock)
                return token is not null && store.Tokens.TryGetValue(token, out var id) ? store.FindAccount(id) : null;
        }
    }

    /// <summary>The request carries a token the server no longer knows (signed out elsewhere, account gone).</summary>
    public bool TokenRefused => Token is not null && Account is null;

    /// <summary>The refusal of a call, which the client shows as the server's error.</summary>
    public static ApiException Refuse(string message) => new(new ErrorDetails { Message = message });

    /// <summary>The signed-in account; refuses the call when there is none.</summary>
    public Account RequireUser() => Account ?? throw Refuse("Sign in first");

    /// <summary>Refuses the call unless the signed-in user is an admin.</summary>
    public Account RequireAdmin()
    {
        var account = RequireUser();
        return account.User.Role == UserRole.Admin ? account : throw Refuse("Access denied");
    }

    /// <summary>Refuses the call unless it comes from this user or an admin.</summary>
    public Account RequireSelf(int userId)
    {
        var account = RequireUser();
        return account.User.Id == userId || account.User.Role == UserRole.Admin ? account : throw Refuse("Access denied");
    }
}
