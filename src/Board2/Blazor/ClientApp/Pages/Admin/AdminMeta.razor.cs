using Board2.Blazor.ClientApp.Pages.Admin.Components;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Pages.Admin;

[Authorize(Roles = "Admin")]
[Route("/admin/meta")]
[Layout(typeof(AdminLayout))]
public partial class AdminMeta : ComponentBase
{
}
