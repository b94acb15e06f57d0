namespace Board2.Shared.Enums;

/// <summary>
/// A tag's kind. Artist, Character and Copyright tags are listed apart; General, Default and None
/// are one value, the plain tags listed with the untyped ones.
/// </summary>
public enum TagType
{
    None = 0,
    General = None,
    Default = None,
    Artist = 1,
    Character = 2,
    Copyright = 3
}

public static class TagTypeExtensions
{
    private static readonly TagType[] Values = [TagType.Default, TagType.Artist, TagType.Character, TagType.Copyright];

    /// <summary>Each kind once, plain first.</summary>
    public static TagType[] GetValues() => Values.ToArray();

    /// <summary>The kind's name; the plain value reads "Default".</summary>
    public static string ToStringFast(this TagType type) => type switch
    {
        TagType.Artist => nameof(TagType.Artist),
        TagType.Character => nameof(TagType.Character),
        TagType.Copyright => nameof(TagType.Copyright),
        TagType.Default => nameof(TagType.Default),
        _ => ((int)type).ToString()
    };
}
