// Stand-in for the Board2 back end: the accounts and profiles area: its services, its own routes and the admin account.
using Board2.API;
using Board2.Server.Accounts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models;
using Board2.Shared.Models.UserRelations;
using Core.Exceptions;
using Core.Models.Auth;

namespace Board2.Server;

public static class AccountsArea
{
    public static IServiceCollection AddAccountsArea(this IServiceCollection s) => s
        .AddApi<IUserService<User>, UserService>()
        .AddApi<IAccountService, AccountService>()
        .AddApi<IUserDataService, UserDataService>()
        .AddApi<IWebCallbackService, WebCallbackService>()
        .AddApi<ITagBlacklistService, TagBlacklistService>()
        .AddApi<IUserAttributeService, UserAttributeService>()
        .AddApi<IUserLimitationsService, UserLimitationsService>()
        .AddApi<IUserRelationService<UserFollow>, UserFollowService>();

    private record EmailRequest(string? Email);

    public static void MapAccountsArea(this WebApplication app)
    {
        SeedAdmin(app);
        var mail = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Board2.Server.Mail");

        // The mail that would be sent goes to the log, with the link to open.
        void Send(HttpRequest request, string to, string subject, WebCallback callback) =>
            mail.LogInformation("Mail to {To}: {Subject}: {Link}", to, subject, $"{request.Scheme}://{request.Host}/callback/{callback.Guid}");

        app.MapPost("api/account/restore-password", (EmailRequest body, HttpRequest request, Store store) => Answer(() =>
        {
            var email = AccountRules.CheckEmail(body.Email);
            Account account;
            WebCallback callback;
            lock (store.Lock)
            {
                account = store.FindAccountByEmail(email) ?? throw Session.Refuse("No account has this email");
                callback = AccountRules.NewCallback(store, account.User.Id, WebCallbackType.RestorePassword);
            }
            Send(request, account.Email, "Set a new password", callback);
        }));

        // The link goes to the new address, which it confirms; the email changes when it is opened.
        app.MapPost("api/account/change-email", (EmailRequest body, HttpRequest request, Store store, Session session) => Answer(() =>
        {
            var account = session.RequireUser();
            var email = AccountRules.CheckEmail(body.Email);
            WebCallback callback;
            lock (store.Lock)
            {
                if (store.FindAccountByEmail(email) is not null)
                    throw Session.Refuse(account.Email.Equals(email, StringComparison.OrdinalIgnoreCase) ? "This is your email already" : "This email is already taken");
                callback = AccountRules.NewCallback(store, account.User.Id, WebCallbackType.VerifyEmailChange, email);
            }
            Send(request, email, "Confirm your new email", callback);
        }));

        app.MapPost("api/account/delete/{userId:int}", (int userId, Store store, Session session) => Answer(() =>
        {
            session.RequireAdmin();
            lock (store.Lock)
                AccountRules.Delete(store, AccountRules.Get(store, userId));
        }));
    }

    /// <summary>A refusal goes back as 400 with its ErrorDetails, as for service calls.</summary>
    private static IResult Answer(Action action)
    {
        try
        {
            action();
            return Results.Ok();
        }
        catch (ApiException e)
        {
            return Results.Json(e.Error, ServiceRoute.Json, statusCode: StatusCodes.Status400BadRequest);
        }
    }

    /// <summary>The admin account of the "Admin" configuration section (Email, Password, UserName), made once at start.</summary>
    private static void SeedAdmin(WebApplication app)
    {
        var section = app.Configuration.GetSection("Admin");
        if (section["Email"] is not { Length: > 0 } email || section["Password"] is not { Length: > 0 } password)
            return;
        var store = app.Services.GetRequiredService<Store>();
        lock (store.Lock)
        {
            if (store.FindAccountByEmail(email) is not null)
                return;
            var name = section["UserName"] is { Length: > 0 } userName ? userName : AccountRules.FreeUserName(store, email);
            store.Accounts.Add(new Account
            {
                Email = email.Trim(),
                PasswordHash = AccountRules.HashPassword(password),
                User = new User { Id = store.NextId(), UserName = name, DisplayName = name, Role = UserRole.Admin, Data = new() }
            });
        }
    }
}
