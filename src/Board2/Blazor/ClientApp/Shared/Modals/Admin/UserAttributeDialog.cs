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
    /// Keys are attributes the user touched or that were loaded; a missing key counts as not
    /// selected, and false entries stay in the map but are filtered out on save.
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
    /// A first click on an attribute not in the map turns it on, matching IsSelected's default of
    /// false.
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

    /// <summary>
    /// Loaded attributes are marked selected. If loading fails the map stays empty, an error toast
    /// shows, and the dialog still opens with everything off.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var models = await UserAttributeService.GetAsync(Data);

            foreach (var model in models)
            {
                SelectedAttributes[model] = true;
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Sends the full list of selected attributes, not a diff. If loading had failed, saving then
    /// would send an empty set. The dialog closes in finally, so it closes after both success and
    /// failure.
    /// </summary>
    public async Task Done()
    {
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
            Close();
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "b-dialog-header");
        __builder.AddContent(2, "User attributes: ");
        __builder.AddContent(3, Data);
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\n");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "b-dialog-content scrollbar flow-root");
        // One chip per enum value, so new attributes appear here without edits; the chip title is
        // the enum name.
        UserAttribute[] allAttributes = Enum.GetValues<UserAttribute>();
        for (int i = 0; i < allAttributes.Length; i++)
        {
            UserAttribute attr = allAttributes[i];
            __builder.OpenComponent<AppChip>(7);
            __builder.AddAttribute(8, "InnerClass", "mr-8 mb-8 left");
            __builder.AddAttribute(9, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(attr.ToString()));
            __builder.AddAttribute(10, "Selected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(IsSelected(attr)));
            // The lambda captures the per-iteration attr, so each chip toggles its own attribute;
            // the change lives only in memory until Done.
            __builder.AddAttribute(11, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () =>
            {
                Switch(attr);
            })));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\n<div class=\"divider\"></div>\n");
        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(15);
        __builder.AddAttribute(16, "CssClass", "b-card_row-arrow ml-8");
        __builder.AddAttribute(17, "Icon", "done");
        __builder.AddAttribute(18, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, Done)));
        __builder.CloseComponent();
        __builder.AddMarkupContent(19, "\n    ");
        __builder.OpenComponent<AppIconButton>(20);
        __builder.AddAttribute(21, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(22, "Icon", "close");
        __builder.AddAttribute(23, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
