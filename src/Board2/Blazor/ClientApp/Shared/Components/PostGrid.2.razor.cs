using Board2.Shared.Models.Posts;

namespace Board2.Blazor.ClientApp.Shared.Components;

/// <summary>
/// Values are powers of two, so they can be combined as flags.
/// </summary>
public enum PostGridLayout
{
    Grid = 1,
    Wall = 2,
    Masonry = 4
}

/// <summary>
/// Post list for the grid; Changed fires so the grid can redraw.
/// </summary>
public interface IPostGridPosts : IList<Post>
{
    event Action Changed;

    void Append(List<Post> posts);
}
