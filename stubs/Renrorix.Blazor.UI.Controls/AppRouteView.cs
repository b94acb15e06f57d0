// Stand-in for the maker's UI control library: the route view that enforces [Authorize] on pages.
using System.Reflection;
using Auth.Common.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Renrorix.Blazor.UI.Controls;

public class AppRouteView<TUser> : ComponentBase
{
    public const string SignInUrl = "/auth/sign-in";

    [Inject] public required IUserStateServiceBase<TUser> UserState { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }

    [Parameter, EditorRequired] public RouteData RouteData { get; set; } = null!;
    [Parameter] public Type? DefaultLayout { get; set; }

    private bool _allowed;

    protected override void OnParametersSet()
    {
        // Every [Authorize] on the page must hold; within one, any of its comma-separated roles will do.
        var rules = RouteData.PageType.GetCustomAttributes<AuthorizeAttribute>(true).ToList();
        var signedIn = UserState.User is not null;
        _allowed = rules.Count == 0 || (signedIn && rules.All(a => string.IsNullOrWhiteSpace(a.Roles)
            || a.Roles.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Any(UserState.IsInRole)));

        // A guest is sent to sign in; a signed-in user without the role sees "Access denied".
        if (!_allowed && !signedIn)
            NavigationManager.NavigateTo(SignInUrl);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_allowed)
        {
            builder.OpenComponent<RouteView>(0);
            builder.AddComponentParameter(1, nameof(RouteView.RouteData), RouteData);
            builder.AddComponentParameter(2, nameof(RouteView.DefaultLayout), DefaultLayout);
            builder.CloseComponent();
            return;
        }

        if (UserState.User is null)
            return;

        builder.OpenComponent<LayoutView>(3);
        builder.AddComponentParameter(4, nameof(LayoutView.Layout),
            RouteData.PageType.GetCustomAttribute<LayoutAttribute>()?.LayoutType ?? DefaultLayout);
        builder.AddComponentParameter(5, nameof(LayoutView.ChildContent),
            (RenderFragment)(b => b.AddMarkupContent(6, "<div class=\"b-access-denied\">Access denied</div>")));
        builder.CloseComponent();
    }
}
