using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Board2.Blazor.ClientApp.Shared.Layouts;

namespace Board2.Blazor.ClientApp.Pages.Admin {
    [Route("/admin")]
    [Route("/admin/jobs")]
    [Layout(typeof(AdminLayout))]
    [Authorize(Roles = "Admin")]
    public partial class AdminPage : ComponentBase {
    }
}
