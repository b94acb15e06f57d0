using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp
{
    /// <summary>
    /// Has no members and renders nothing.
    /// </summary>
    public class _Imports : ComponentBase
    {
    }
}
