using Board2.Shared.Dto.Posts;

namespace Board2.Shared.Models.Posts;

/// <summary>A search a user saved under a title.</summary>
public class PostUserSearch
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Title { get; set; } = "";
    public SearchPostsRequest Data { get; set; } = new();
}

/// <summary>A saved search without its filter, for lists.</summary>
public class PostUserSearchShort
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
}
