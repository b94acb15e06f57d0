/*
 * Lets an admin toggle which UserAttribute values the user identified by Data has.
 * OnInitializedAsync loads the user's current attributes into SelectedAttributes, and each chip
 * click flips one entry. Done sends every attribute marked true back to the service and then
 * closes. If loading fails, an error toast shows and all chips start unselected.
 */
using Board2.Shared.Interfaces;
using Core.Enums;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.Admin;

/// <inheritdoc />
public class UserAttributeDialog : DialogWithData<int>
{
    /// <summary>
    /// Maps each attribute to its selected state. An attribute with no entry counts as not
    /// selected, and an attribute that is switched off stays as a false entry.
    /// </summary>
    public Dictionary<UserAttribute, bool> SelectedAttributes { get; set; } = new Dictionary<UserAttribute, bool>();

    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required IUserAttributeService UserAttributeService { get; set; }

    public bool IsSelected(UserAttribute attribute)
    {
        if (SelectedAttributes.TryGetValue(attribute, out var value))
        {
            return value;
        }

        return false;
    }

    /// <summary>
    /// An absent key becomes true, since absent already means unselected. A present key is
    /// inverted.
    /// </summary>
    public void Switch(UserAttribute attribute)
    {
        if (SelectedAttributes.TryGetValue(attribute, out var value))
        {
            SelectedAttributes[attribute] = !value;
        }
        else
        {
            SelectedAttributes[attribute] = true;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var loadedAttributes = await UserAttributeService.GetAsync(Data);

            // Only the attributes the service returns are added, and all of them are set to true.
            foreach (var attribute in loadedAttributes)
            {
                SelectedAttributes[attribute] = true;
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }

        await base.OnInitializedAsync();
    }

    public async Task Done()
    {
        // Keeps only the true entries. For example, loading {A} and then clicking A and B gives
        // {A: false, B: true}, so the array sent is [B].
        var attributes = SelectedAttributes
            .Where(e => e.Value)
            .Select(e => e.Key)
            .ToArray();
        try
        {
            await UserAttributeService.Change(Data, attributes);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally 
        { 
            // The dialog closes whether or not the change succeeded, and a failure is reported
            // only by the error toast.
            Close();
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-header");
        builder.AddContent(2, "User attributes: ");
        builder.AddContent(3, Data);
        builder.CloseElement();
        builder.AddMarkupContent(4, "\n");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "b-dialog-content scrollbar flow-root");
        // A chip is built for every enum value, not only the loaded ones, so attributes the user
        // lacks can be switched on.
        UserAttribute[] allAttributes = Enum.GetValues<UserAttribute>();
        for (int i = 0; i < allAttributes.Length; i++)
        {
            // Copied into a local so each click handler captures its own attribute.
            UserAttribute attr = allAttributes[i];
            builder.OpenComponent<AppChip>(7);
            builder.AddAttribute(8, "InnerClass", "mr-8 mb-8 left");
            builder.AddAttribute(9, "Title", attr.ToString());
            // Selection is read from SelectedAttributes on each render, so a click that calls
            // Switch shows the new state on the re-render that follows the event.
            builder.AddAttribute(10, "Selected", IsSelected(attr));
            builder.AddAttribute(11, "Click", EventCallback.Factory.Create(this, () =>
            {
                Switch(attr);
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n<div class=\"divider\"></div>\n");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(15);
        builder.AddAttribute(16, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(17, "Icon", "done");
        builder.AddAttribute(18, "Click", EventCallback.Factory.Create(this, Done));
        builder.CloseComponent();
        builder.AddMarkupContent(19, "\n    ");
        builder.OpenComponent<AppIconButton>(20);
        builder.AddAttribute(21, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(22, "Icon", "close");
        builder.AddAttribute(23, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
