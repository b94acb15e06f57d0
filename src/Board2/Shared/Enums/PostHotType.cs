namespace Board2.Shared.Enums;

/// <summary>The period hot posts are counted over; All is the week. The number goes into post links.</summary>
public enum PostHotType
{
    All,
    Day,
    Month
}
