/*
 * A new tag's value and kind; Type starts as the plain kind, value 0.
 */
using Board2.Shared.Enums;

namespace Board2.Shared.Dto.Tags;

public class CreateTagRequest
{
    public string Value { get; set; } = "";
    public TagType Type { get; set; }
}
