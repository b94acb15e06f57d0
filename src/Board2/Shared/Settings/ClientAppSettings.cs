namespace Board2.Shared.Settings;

/// <summary>The client's settings, bound from the root of wwwroot/appsettings.json.</summary>
public class ClientAppSettings
{
    public string SiteTitle { get; set; } = "";
    /// <summary>The site's address without a trailing "/", e.g. "https://example.org".</summary>
    public string SiteUrl { get; set; } = "";
    /// <summary>The default page image: absolute, or a path on the site.</summary>
    public string SiteImg { get; set; } = "";
    public string SeoDescription { get; set; } = "";
    public string KeyWords { get; set; } = "";
    /// <summary>Another site to promote; null shows no promotion.</summary>
    public string? MySitePromoUrl { get; set; }
    /// <summary>Outside links shown in the community menu.</summary>
    public List<CommunityLink>? CommunityLinks { get; set; }
    public ClientAppFeatures? Features { get; set; }
}

public class CommunityLink
{
    public string? Title { get; set; }
    public string? Url { get; set; }
    /// <summary>An image, or else a Material icon name, shown before the title.</summary>
    public string? Img { get; set; }
    public string? Icon { get; set; }
    /// <summary>Inline CSS of the link.</summary>
    public string? Style { get; set; }
}

/// <summary>Switches for parts of the client.</summary>
public class ClientAppFeatures
{
    public bool Upload { get; set; }
    public bool CanContact { get; set; }
    public bool UseEventAnalytics { get; set; }
    /// <summary>Offer AV1 and HEVC video renditions to browsers that play them.</summary>
    public bool UseAv1 { get; set; }
    public bool UseHevc { get; set; }
}
