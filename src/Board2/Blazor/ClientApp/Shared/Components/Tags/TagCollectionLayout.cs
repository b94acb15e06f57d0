/*
 * Two layout modes for a tag collection: flex or float.
 */
namespace Board2.Blazor.ClientApp.Shared.Components.Tags;

public enum TagCollectionLayout
{
    Flex,
    Float
}
