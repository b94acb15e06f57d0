using Board2.Shared.Models.Tags;

namespace Board2.Shared.Dto.Tags;

/// <summary>Tags seen together with a tag, in named groups (e.g. by tag type).</summary>
public class GetRelatedTagsResponse : Dictionary<string, List<Tag>>;
