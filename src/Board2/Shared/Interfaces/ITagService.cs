/*
 * Looks tags up by one value or by several, searches them by text, and lists the starting tags and
 * related tags. It also creates and changes tags.
 */
using Board2.Shared.Dto.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.Shared.Interfaces;

public interface ITagService
{
    Task<Tag?> Get(string value);
    Task<List<Tag>> Get(string[] values);
    Task<List<Tag>> Search(string? text);
    Task<List<Tag>> GetInitialTags();
    /// <summary>
    /// Related tags come grouped by name, and the result is nullable.
    /// </summary>
    Task<GetRelatedTagsResponse?> GetRelatedTags(string value);
    Task<Tag> Create(CreateTagRequest request, int userId);
    Task Change(ChangeTagRequest request);
}
