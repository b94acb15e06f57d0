using Core.Enums;

namespace Board2.Shared.Models;

/// <summary>A piece of markup an admin places on the site's pages, shown only where its conditions hold.</summary>
public class SiteDynamicMeta
{
    public int Id { get; set; }
    public string? Description { get; set; }
    public string? Content { get; set; }
    /// <summary>Groups entries in the admin list; null or empty is "General".</summary>
    public string? Category { get; set; }
    /// <summary>The one domain it shows on; null for every domain.</summary>
    public string? Domain { get; set; }
    public SiteDynamicMetaPosition Position { get; set; }
    public bool IsEnabled { get; set; }
    /// <summary>Null: no user-attribute condition.</summary>
    public SiteDynamicMetaConditions? Conditions { get; set; }
    /// <summary>Null: no country condition.</summary>
    public SiteDynamicMetaGeoConditions? GeoConditions { get; set; }

    /// <summary>A deep copy, so an edit can be dropped without touching this one.</summary>
    public SiteDynamicMeta Clone()
    {
        var copy = (SiteDynamicMeta)MemberwiseClone();
        copy.Conditions = Conditions is null ? null : new SiteDynamicMetaConditions
        {
            UserAttributesMode = Conditions.UserAttributesMode,
            UserAttributes = Conditions.UserAttributes?.ToArray()
        };
        copy.GeoConditions = GeoConditions is null ? null : new SiteDynamicMetaGeoConditions
        {
            Mode = GeoConditions.Mode,
            Countries = GeoConditions.Countries?.ToList()
        };
        return copy;
    }
}

public class SiteDynamicMetaConditions
{
    public SiteDynamicMetaConditionMode UserAttributesMode { get; set; }
    public UserAttribute[]? UserAttributes { get; set; }
}

public class SiteDynamicMetaGeoConditions
{
    public SiteDynamicMetaConditionMode Mode { get; set; }
    /// <summary>Two-letter ISO codes.</summary>
    public List<string>? Countries { get; set; }
}

/// <summary>Whether a condition's list names the only ones it shows for, or the ones it skips.</summary>
public enum SiteDynamicMetaConditionMode
{
    OnlyFor,
    AllExcept
}

/// <summary>Where in the page the content goes.</summary>
public enum SiteDynamicMetaPosition
{
    Header,
    BodyTop,
    BodyBottom
}
