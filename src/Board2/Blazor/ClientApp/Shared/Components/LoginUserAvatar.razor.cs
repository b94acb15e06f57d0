/*
 * Shows the signed-in user's avatar by handing the current user, together with the Size, CssClass
 * and ShowAttributes parameters, to AppUserAvatar. On initialization it subscribes to the
 * user-state service's UserChanged event and reads the current user. Each later change re-renders
 * with the new user, and Dispose removes the handler.
 */
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class LoginUserAvatar : ComponentBase, IDisposable
{
    [Inject] public IUserStateService UserStateService { get; set; } = null!;
    public User? User { get; set; }

    [EditorRequired]
    [Parameter]
    public int Size { get; set; }

    [Parameter] public string? CssClass { get; set; }
    [Parameter] public bool ShowAttributes { get; set; }
    public string SizeStr => $"{this.Size}px";


    protected override void OnInitialized()
    {
        this.UserStateService.UserChanged += this.OnUserChanged;
        this.User = this.UserStateService.GetUser();
    }

    private void OnUserChanged(User? user)
    {
        this.User = user;
        // The change comes from the service and not from a UI event, so a re-render has to be
        // requested here.
        this.StateHasChanged();
    }

    public void Dispose()
    {
        // Without this the service's event keeps a reference to the component and keeps calling it
        // after disposal.
        this.UserStateService.UserChanged -= this.OnUserChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AppUserAvatar>(0);
        builder.AddAttribute(1, "User", this.User);
        builder.AddAttribute(2, "Size", this.Size);
        builder.AddAttribute(3, "CssClass", this.CssClass);
        builder.AddAttribute(4, "ShowAttributes", this.ShowAttributes);
        builder.CloseComponent();
    }
}
