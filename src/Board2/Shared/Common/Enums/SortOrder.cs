/*
 * Two sort directions; an unset SortOrder defaults to Ascending, whose value is 0.
 */
namespace Board2.Shared.Common.Enums;

public enum SortOrder
{
    Ascending,
    Descending
}
