/*
 * Lists user relations for one Id, either by target or by user depending on Type. It builds a
 * private provider on initialization and hands it to LoadableItems, which does the loading and
 * paging. It supplies ChildContent and exposes the provider's current items to a parent.
 */
using Board2.Blazor.ClientApp.Models.Enums;
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Core.Models.Range;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.UserRelations;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class LoadableItemsUserRelations<TItem> : ComponentBase where TItem : UserRelation
{
    private ILoadableItemsProvider<TItem>? Provider { get; set; }

    [Inject]
    public IUserRelationService<TItem> Service { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public UserRelationLoadableItemsProviderType Type { get; set; }

    [Parameter]
    [EditorRequired]
    public int Id { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Returns an empty list until the provider exists, so callers never see null.
    /// </summary>
    public List<TItem> Items => Provider?.Items ?? new List<TItem>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Before OnInitialized builds the provider, nothing is rendered.
        if (Provider is null)
        {
            return;
        }

        builder.OpenComponent<LoadableItems<TItem>>(0);
        builder.AddAttribute(1, "Provider", Provider);
        // ChildContent is passed through inside a wrapper fragment; null content renders nothing.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // The provider is built once, so later changes to Type or Id do not change what is loaded.
        Provider = new UserRelationLoadableItemsProvider<TItem>(Service, Type, Id);
        base.OnInitialized();
    }

    /// <summary>
    /// Adapts the relation service to LoadableItemsProviderBase, passing 30 to the base
    /// constructor.
    /// </summary>
    private class UserRelationLoadableItemsProvider<T> : LoadableItemsProviderBase<T> where T : UserRelation
    {
        private readonly IUserRelationService<T> _service;
        private readonly UserRelationLoadableItemsProviderType _type;
        private readonly int _id;

        public UserRelationLoadableItemsProvider(IUserRelationService<T> service, UserRelationLoadableItemsProviderType type, int id)
            : base(30)
        {
            _service = service;
            _type = type;
            _id = id;
        }

        protected override Task<RangeResponse<T>> Load(RangeRequest request)
        {
            // ByTarget lists relations whose target is _id, and ByUser those of user _id; any
            // other enum value throws.
            return _type switch
            {
                UserRelationLoadableItemsProviderType.ByTarget => _service.ListTarget(_id, request),
                UserRelationLoadableItemsProviderType.ByUser => _service.ListUser(_id, request),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
