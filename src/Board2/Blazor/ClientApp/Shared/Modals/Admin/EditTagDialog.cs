using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Models;
using Renrorix.Blazor.UI.Controls.Modals;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Board2.Blazor.ClientApp.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals.Admin;

/// <inheritdoc />
public class EditTagDialog : DialogWithData<Tag>
{
    /// <summary>
    /// Holds the edited values; null until OnInitialized, and rendering and submit both do nothing
    /// while it is null.
    /// </summary>
    private ChangeTagRequest? _request;
    /// <summary>
    /// The user id is edited as text and only parsed on submit, so invalid input can be reported
    /// instead of being lost.
    /// </summary>
    private string? UserIdStr { get; set; } = string.Empty;

    [Inject]
    public required ITagService TagService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; } 

    /// <summary>
    /// The last item has a null value, so a tag can be saved with no type at all.
    /// </summary>
    public List<AppRadioGroupItem<TagType?>> RadioGroupItem = new()
    {
        new()
        {
            Title = "Artist",
            Value = TagType.Artist
        },
        new()
        {
            Title = "Character",
            Value = TagType.Character
        },
        new()
        {
            Title = "Copyright",
            Value = TagType.Copyright
        },
        new()
        {
            Title = "General",
            Value = TagType.General
        },
        new()
        {
            Title = "N/A",
            Value = null
        }
    };

    /// <summary>
    /// Copies the tag into a request so edits do not touch Data until the service accepts them.
    /// </summary>
    protected override void OnInitialized()
    {
        // Make initial values
        _request = new ChangeTagRequest
        {
            TagId = Data.Id,
            UserId = Data.UserId,
            Type = Data.Type,
        };
        UserIdStr = Data.UserId?.ToString(); 

        base.OnInitialized();
    }

    /// <summary>
    /// async void because it is wrapped in a plain Action for the button; an exception thrown
    /// outside the try below would not reach the caller.
    /// </summary>
    private async void OnSubmit()
    {
        if (_request == null)
        {
            return;
        }

        int? userId = null;
        // Blank or whitespace input clears the owner by sending a null user id; only non-blank
        // text that does not parse as an int, such as "12a" or a value above int.MaxValue, stops
        // the submit with a form error.
        if (!string.IsNullOrWhiteSpace(UserIdStr))
        {
            if (int.TryParse(UserIdStr, out var intValue))
            {
                userId = intValue;
            }
            else
            {
                Error = new Core.ErrorDetails
                {
                    Message = "Can't parse user id"
                };
                return;
            }
        }

        try
        {
            // The parsed id is written into the request only here, so a failed parse leaves the
            // request unchanged.
            _request.UserId = userId;
            await TagService.Change(_request);
            // Close runs before the toast, and only after the change succeeded; on an exception
            // the dialog stays open.
            Close();
            ToastService.ShowInfo("Tag was changed");
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_request == null)
        {
            return;
        }

        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "b-dialog-header");
        __builder.AddContent(2, "Edit: ");
        __builder.AddContent(3, Data.Id);
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\n    ");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "b-dialog-content");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "mt-8 mb-8");
        __builder.OpenElement(9, "span");
        __builder.AddAttribute(10, "class", "b-text-primary");
        __builder.AddContent(11, Data.Value);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(12, "\n        \n        ");
        __builder.OpenComponent<ScrollbarContainer>(13);
        __builder.AddAttribute(14, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(15, "div");
            __builder2.AddAttribute(16, "class", "mt-8 mb-8");
            __builder2.OpenComponent<AppRadioGroup<TagType?>>(17);
            __builder2.AddAttribute(18, "Items", RadioGroupItem);
            __builder2.AddAttribute(19, "Value", _request.Type);
            // The radio group writes straight into the request, so the chosen type is sent on
            // submit without further copying.
            __builder2.AddAttribute(20, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TagType?>(this, value => _request.Type = value));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(21, "\n\n        ");
        __builder.OpenElement(22, "div");
        __builder.AddAttribute(23, "class", "mt-8 mb-8");
        __builder.OpenComponent<AppSimpleInput>(24);
        __builder.AddAttribute(25, "Placeholder", "User id");
        __builder.AddAttribute(26, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String?>(UserIdStr));
        __builder.AddAttribute(27, "TextChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, value => UserIdStr = value)));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(28, "\n\n        ");
        __builder.OpenComponent<FormError>(29);
        __builder.AddAttribute(30, "Error", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Core.ErrorDetails?>(Error));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(31, "\n    <div class=\"divider\"></div>\n    ");
        __builder.OpenElement(32, "div");
        __builder.AddAttribute(33, "class", "b-dialog-actions");
        __builder.OpenComponent<AppIconButton>(34);
        __builder.AddAttribute(35, "CssClass", "b-card_row-arrow ml-8");
        __builder.AddAttribute(36, "Icon", "done");
        __builder.AddAttribute(37, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(OnSubmit))));
        __builder.CloseComponent();
        __builder.AddMarkupContent(38, "\n        ");
        __builder.OpenComponent<AppIconButton>(39);
        __builder.AddAttribute(40, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(41, "Icon", "close");
        __builder.AddAttribute(42, "Click", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
}
