using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.Shared.Dto.Posts;

/// <summary>A page of posts and the cursor of the next one.</summary>
public class SearchPostsResponse : RangeResponse<Post>;
