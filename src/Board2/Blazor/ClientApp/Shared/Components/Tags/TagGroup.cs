/*
 * Loads the tags of one tag group by TagGroupId and shows them as chips; in edit mode the user can
 * add tags through a search dialog and remove them. Rendering shows a loader while loading, the
 * error message if loading failed, and the chips otherwise. Adding or removing a tag changes only
 * the in-memory Tags list, sets HasChanges and raises OnChanged. Nothing is stored until a caller
 * invokes SaveChanges, which sends every current tag id and then clears HasChanges.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components.Tags
{
    public class TagGroup : ComponentBase
    {
        [Inject]
        public required ITagGroupService TagGroupService { get; set; }

        [Inject]
        public required IDialogService DialogService { get; set; }

        [Inject]
        public required IToastService ToastService { get; set; }

        /// <summary>
        /// Working copy that add and remove edit and that SaveChanges sends in full;
        /// OnInitializedAsync replaces it with the loaded list.
        /// </summary>
        public List<Tag> Tags { get; private set; } = new List<Tag>();

        [Parameter]
        public EventCallback OnChanged { get; set; }

        [Parameter]
        public bool IsEdit { get; set; }

        /// <summary>
        /// Identifies the group both when loading its tags and when saving them.
        /// </summary>
        [Parameter, EditorRequired]
        public required string TagGroupId { get; set; }

        public bool IsLoading { get; set; } = false;

        /// <summary>
        /// Set when loading fails, and BuildRenderTree then shows its message instead of the tags.
        /// </summary>
        public Exception? Ex { get; set; }

        public bool HasChanges { get; set; }

        /// <summary>
        /// Ids of the tags as first loaded, captured only when the load succeeds.
        /// </summary>
        private HashSet<int>? _initialTags;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Loading takes priority over the error and the content, and each branch returns early
            // so only one state renders.
            if (IsLoading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "center-container");
                builder.AddAttribute(2, "style", "height: 40px; position: relative");
                builder.OpenComponent<AppControlLoader>(3);
                builder.AddAttribute(4, "Rounded", true);
                builder.AddAttribute(5, "Inversed", false);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            if (Ex != null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "center-container");
                builder.AddAttribute(8, "style", "height: 40px");
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "class", "b-text-error");
                builder.AddContent(11, Ex.Message);
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "flow-root");

            if (IsEdit)
            {
                builder.OpenComponent<AppChip>(14);
                builder.AddAttribute(15, "Icon", "add");
                builder.AddAttribute(16, "Title", "Add");
                builder.AddAttribute(17, "InnerClass", "mr-8 mb-8 left");
                builder.AddAttribute(18, "Click", EventCallback.Factory.Create(this, OnAdd));
                builder.CloseComponent();
            }

            foreach (var tag in this.Tags)
            {
                builder.OpenComponent<AppTagChip>(19);
                builder.AddAttribute(20, "Tag", tag);
                builder.AddAttribute(21, "CssClass", "mr-8 mb-8 left");
                // Disabled and CanRemove both follow IsEdit, so chips can be removed only while
                // editing.
                builder.AddAttribute(22, "Disabled", !IsEdit);
                builder.AddAttribute(23, "IsLink", false);
                builder.AddAttribute(24, "CanRemove", IsEdit);
                builder.AddAttribute(25, "Click", EventCallback.Factory.Create<Tag>(this, OnRemove));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Set before the await so that the render made while GetTags is pending shows the
            // loader.
            IsLoading = true;

            try
            {
                this.Tags = await TagGroupService.GetTags(TagGroupId);
                _initialTags = this.Tags.Select(e => e.Id).ToHashSet();
            }
            catch (Exception ex)
            {
                // The exception is kept for display rather than rethrown, and Tags stays the
                // initial empty list.
                Ex = ex;
            }
            finally
            {
                // Cleared in finally so that after either outcome the next render shows the tags
                // or the error.
                IsLoading = false;
            }

            await base.OnInitializedAsync();
        }

        private void OnRemove(Tag tag)
        {
            // Blocks removal outside edit mode even if a chip still raises Click.
            if (!IsEdit)
            {
                return;
            }

            // Matches by Id, so a different Tag object with the same Id is still found and
            // removed.
            var existingTagEntry = this.Tags.FirstOrDefault(e => e.Id == tag.Id);
            if (existingTagEntry != null)
            {
                this.Tags.Remove(existingTagEntry);
            }

            // HasChanges is set even when no matching tag was found.
            HasChanges = true;

            // The OnChanged task is not awaited, so StateHasChanged runs without waiting for the
            // parent's handler.
            OnChanged.InvokeAsync();

            this.StateHasChanged();
        }

        private void OnAdd()
        {
            DialogService.OpenTagSearch(new TagSearchDialogData
            {
                CanCreateCustomTag = false
            },
            tag =>
            {
                // A tag that is already present is ignored, and neither HasChanges nor OnChanged
                // is touched.
                var already = this.Tags.Any(e => e.Id == tag.Id);
                if (already)
                {
                    return;
                }

                this.Tags.Add(tag);

                HasChanges = true;

                OnChanged.InvokeAsync();

                // The dialog callback is a plain delegate rather than an EventCallback, so nothing
                // else re-renders the component after the add.
                this.StateHasChanged();
            });
        }

        public async Task SaveChanges()
        {
            try
            {
                // Sends the complete current list of ids, so additions and removals are both
                // stored in one call.
                await TagGroupService.Save(TagGroupId, this.Tags.Select(e => e.Id).ToList());

                HasChanges = false;

                await OnChanged.InvokeAsync();

                this.StateHasChanged();
            }
            catch (Exception ex)
            {
                // On failure the error is shown as a toast and HasChanges stays true, so the edits
                // remain pending.
                ToastService.ShowError(ex);
            }
        }
    }
}
