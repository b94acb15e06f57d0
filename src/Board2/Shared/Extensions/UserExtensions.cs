/*
 * Checks a user's attributes; a null attribute list counts as holding none.
 */
using Board2.Shared.Models;
using Core.Enums;

namespace Board2.Shared.Extensions;

public static class UserExtensions
{
    public static bool HasAttribute(this User user, UserAttribute attribute) => user.Attributes?.Contains(attribute) == true;
}
