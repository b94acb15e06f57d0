// Stand-in for the maker's CoreUtils library: how times, durations and counts read on the page.
using System.Globalization;

namespace CoreUtils.Extensions;

public static class DisplayExtensions
{
    /// <summary>"just now", "5 minutes ago", "1 day ago", … Unspecified times count as UTC, as the server sends them.</summary>
    public static string TimeAgo(this DateTime time)
    {
        var utc = time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
        var span = DateTime.UtcNow - utc;
        if (span.TotalMinutes < 1)
            return "just now";
        var (count, unit) = span switch
        {
            { TotalHours: < 1 } => ((int)span.TotalMinutes, "minute"),
            { TotalDays: < 1 } => ((int)span.TotalHours, "hour"),
            { TotalDays: < 30 } => ((int)span.TotalDays, "day"),
            { TotalDays: < 365 } => ((int)(span.TotalDays / 30), "month"),
            _ => ((int)(span.TotalDays / 365), "year")
        };
        return $"{count} {unit}{(count == 1 ? "" : "s")} ago";
    }

    /// <summary>Seconds as "m:ss", or "h:mm:ss" from one hour on.</summary>
    public static string ToDuration(this double seconds)
    {
        var span = TimeSpan.FromSeconds(Math.Round(seconds));
        return span.TotalHours >= 1
            ? $"{(int)span.TotalHours}:{span.Minutes:00}:{span.Seconds:00}"
            : $"{span.Minutes}:{span.Seconds:00}";
    }

    /// <summary>A view count shortened past a thousand: 950, 1.2K, 3.4M.</summary>
    public static string ToViews(this long views) => views switch
    {
        < 1_000 => views.ToString(CultureInfo.InvariantCulture),
        < 1_000_000 => Short(views / 1_000d, "K"),
        _ => Short(views / 1_000_000d, "M")
    };

    // One decimal below ten (1.2K), none above (12K); never rounds up to the next unit's text.
    private static string Short(double value, string unit) =>
        (value < 10 ? Math.Floor(value * 10) / 10 : Math.Floor(value)).ToString("0.#", CultureInfo.InvariantCulture) + unit;
}
