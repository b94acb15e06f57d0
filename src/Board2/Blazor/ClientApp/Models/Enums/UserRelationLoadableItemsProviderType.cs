/*
 * Two ways of selecting user relations: by target or by user.
 */
namespace Board2.Blazor.ClientApp.Models.Enums;

public enum UserRelationLoadableItemsProviderType
{
    ByTarget,
    ByUser
}
