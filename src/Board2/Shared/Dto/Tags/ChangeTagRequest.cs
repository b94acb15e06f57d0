using Board2.Shared.Enums;

namespace Board2.Shared.Dto.Tags;

/// <summary>An admin's change of a tag's type and of the user it names.</summary>
public class ChangeTagRequest
{
    public int TagId { get; set; }
    public int? UserId { get; set; }
    public TagType? Type { get; set; }
}
