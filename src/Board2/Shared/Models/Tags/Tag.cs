using Board2.Shared.Enums;

namespace Board2.Shared.Models.Tags;

/// <summary>A tag; two tags are equal when their values are.</summary>
public class Tag
{
    public int Id { get; set; }
    public string Value { get; set; } = "";
    /// <summary>Null for a tag never given a type.</summary>
    public TagType? Type { get; set; }
    /// <summary>The user the tag names (an artist's own account); null for none.</summary>
    public int? UserId { get; set; }
    /// <summary>How many posts carry it; null when not counted.</summary>
    public int? Count { get; set; }
    /// <summary>Set on the client when the signed-in user is subscribed to it.</summary>
    public bool IsSubscribed { get; set; }

    public override bool Equals(object? obj) => obj is Tag other && other.Value == Value;
    public override int GetHashCode() => Value.GetHashCode();
}
