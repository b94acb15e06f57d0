namespace Board2.Shared.Models;

/// <summary>How many tags a user may include in a search and block.</summary>
public class UserLimitationsStrict
{
    public int MaxIncludeTags { get; set; }
    public int MaxBlockTags { get; set; }

    public bool IsExceedsTagIncludeLimit(int count) => count > MaxIncludeTags;
    public bool IsExceedsTagBlockLimit(int count) => count > MaxBlockTags;
}
