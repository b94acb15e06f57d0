/*
 * Edits the user-attribute part of a SiteDynamicMeta's Conditions in place. A checkbox creates or
 * clears Model.Conditions, and a radio group sets UserAttributesMode. One toggle chip per
 * UserAttribute enum value adds or removes that value from Conditions.UserAttributes. IsSelected
 * recomputes chip state from the model on each render, and Switch always assigns a new array
 * instead of changing the stored one.
 */
using Board2.Shared.Models;
using Core.Enums;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Admin.Components;

public class EditUserAttributesCondition : ComponentBase
{
    private readonly List<AppRadioGroupItem<SiteDynamicMetaConditionMode>> _conditionModes = new()
    {
        new AppRadioGroupItem<SiteDynamicMetaConditionMode>{ Title = "All except", Value = SiteDynamicMetaConditionMode.AllExcept },
        new AppRadioGroupItem<SiteDynamicMetaConditionMode>{ Title = "Only", Value = SiteDynamicMetaConditionMode.OnlyFor }
    };

    [Parameter, EditorRequired] public required SiteDynamicMeta Model { get; set; }

    /// <summary>
    /// Turning this off sets the whole Conditions object to null, not just the attribute list.
    /// Turning it back on starts from AllExcept with no attributes selected.
    /// </summary>
    public bool UseConditions
    {
        get => Model.Conditions != null;
        set
        {
            if (value)
            {
                Model.Conditions ??= new SiteDynamicMetaConditions
                {
                    UserAttributesMode = SiteDynamicMetaConditionMode.AllExcept
                };
            }
            else
            {
                Model.Conditions = null;
            }
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AppCheckbox>(0);
        builder.AddAttribute(1, "Title", "Use user attribute conditions");
        builder.AddAttribute(2, "CssClass", "mt-8");
        builder.AddAttribute(3, "Value", UseConditions);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UseConditions = value));
        builder.CloseComponent();

        if (Model.Conditions != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mt-8");
            builder.OpenComponent<AppRadioGroup<SiteDynamicMetaConditionMode>>(7);
            builder.AddAttribute(8, "Items", _conditionModes);
            builder.AddAttribute(9, "Value", Model.Conditions.UserAttributesMode);
            // The null-forgiving operator relies on this radio group being rendered only while
            // Conditions is set.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<SiteDynamicMetaConditionMode>(this, value => Model.Conditions!.UserAttributesMode = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mt-8 flow-root");
            // Enum.GetValues yields every declared value in declaration order, so the chip order
            // follows the enum. Each iteration captures its own attr for the Click callback.
            foreach (var attr in Enum.GetValues<UserAttribute>())
            {
                builder.OpenComponent<AppChip>(13);
                builder.AddAttribute(14, "InnerClass", "mr-8 mb-8 left");
                builder.AddAttribute(15, "Title", attr.ToString());
                builder.AddAttribute(16, "Selected", IsSelected(attr));
                builder.AddAttribute(17, "Click", EventCallback.Factory.Create(this, () => Switch(attr)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Returns false when either Conditions or its array is null, so an unset list shows every chip
    /// unselected.
    /// </summary>
    public bool IsSelected(UserAttribute attribute)
    {
        if (Model.Conditions == null) return false;
        if (Model.Conditions.UserAttributes == null) return false;
        return Model.Conditions.UserAttributes.Any(e => e == attribute);
    }

    /// <summary>
    /// Does nothing when Conditions is null. Otherwise it copies the stored array, treating null as
    /// empty, and toggles the attribute. For example, from [A, B], switching B gives [A] and
    /// switching C gives [A, B, C].
    /// </summary>
    public void Switch(UserAttribute attribute)
    {
        if (Model.Conditions == null) return;
        var existingAttributes = new List<UserAttribute>(Model.Conditions.UserAttributes ?? Array.Empty<UserAttribute>());
        if (IsSelected(attribute))
        {
            // Where removes every copy of the attribute, so duplicates in the stored array go away
            // together.
            Model.Conditions.UserAttributes = existingAttributes.Where(e => e != attribute).ToArray();
            return;
        }

        existingAttributes.Add(attribute);
        // Distinct keeps the first occurrence of each value in order, so the new attribute lands
        // last and any earlier duplicates collapse.
        Model.Conditions.UserAttributes = existingAttributes.Distinct().ToArray();
    }
}
