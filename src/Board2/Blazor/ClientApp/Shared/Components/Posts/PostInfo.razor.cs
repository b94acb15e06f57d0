/*
 * Receives a post and the viewer's liked and bookmarked flags from its parent and adds no logic of
 * its own.
 */
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Posts;

public partial class PostInfo : ComponentBase
{
    [EditorRequired, Parameter] public Post Post { get; set; }
    [Parameter] public bool IsBookmarked { get; set; }
    [Parameter] public bool IsLiked { get; set; }
}
