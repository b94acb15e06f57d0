/*
 * Takes one required post from its parent and declares no behavior of its own.
 */
using Board2.Shared.Extensions;
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Posts;

public partial class PostPageInfo : ComponentBase
{
    [Parameter, EditorRequired] public Post Post { get; set; }
}
