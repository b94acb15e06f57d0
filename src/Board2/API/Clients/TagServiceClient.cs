/*
 * Forwards tag lookup, search, related tags, creation and changes to api/TagService/{method}. Both
 * Get overloads post to api/TagService/Get.
 */
using Board2.Shared.Dto.Tags;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;

namespace Board2.API.Clients;

public class TagServiceClient : ServiceClient<ITagService>, ITagService
{
    public TagServiceClient(HttpClient http) : base(http) { }

    public Task<Tag?> Get(string value) => Call<Tag?>(nameof(Get), value);
    /// <summary>
    /// The cast makes the string array a single argument. Without it, the array would bind as the
    /// params array itself and each value would be sent as a separate argument.
    /// </summary>
    public Task<List<Tag>> Get(string[] values) => Call<List<Tag>>(nameof(Get), (object)values);
    public Task<List<Tag>> Search(string? text) => Call<List<Tag>>(nameof(Search), text);
    public Task<List<Tag>> GetInitialTags() => Call<List<Tag>>(nameof(GetInitialTags));
    public Task<GetRelatedTagsResponse?> GetRelatedTags(string value) => Call<GetRelatedTagsResponse?>(nameof(GetRelatedTags), value);
    public Task<Tag> Create(CreateTagRequest request, int userId) => Call<Tag>(nameof(Create), request, userId);
    public Task Change(ChangeTagRequest request) => Call(nameof(Change), request);
}
