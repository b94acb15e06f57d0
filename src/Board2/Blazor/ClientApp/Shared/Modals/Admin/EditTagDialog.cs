/*
 * Edits a tag's type and linked user id in a modal. OnInitialized copies the tag in Data into a
 * ChangeTagRequest, and the radio group writes the chosen type straight into that request. The
 * user id is kept as free text in UserIdStr. On submit the text is parsed into the request and
 * TagService.Change is called. A parse failure shows a form error, and a service failure shows an
 * error toast.
 */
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
    /// Stays null until OnInitialized runs, and BuildRenderTree and OnSubmit both do nothing while
    /// it is null.
    /// </summary>
    private ChangeTagRequest? _request;
    /// <summary>
    /// Holds the text bound to the user id input. Null or blank text means no user.
    /// </summary>
    private string? UserIdStr { get; set; } = string.Empty;

    [Inject]
    public required ITagService TagService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; } 

    /// <summary>
    /// Options for the type radio group. The "N/A" entry maps to a null TagType, so choosing it
    /// clears the tag's type.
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

    protected override void OnInitialized()
    {
        // Make initial values
        _request = new ChangeTagRequest
        {
            TagId = Data.Id,
            UserId = Data.UserId,
            Type = Data.Type,
        };
        // Null when the tag has no user, and otherwise the number as text, so 42 becomes "42".
        UserIdStr = Data.UserId?.ToString(); 

        base.OnInitialized();
    }

    private async void OnSubmit()
    {
        if (_request == null)
        {
            return;
        }

        // Blank or whitespace text leaves userId null, so the request clears the link. "42" parses
        // to 42, while "abc" fails to parse and takes the else branch.
        int? userId = null;
        if (!string.IsNullOrWhiteSpace(UserIdStr))
        {
            if (int.TryParse(UserIdStr, out var intValue))
            {
                userId = intValue;
            }
            else
            {
                // This error is passed to the FormError in the render tree. Returning here means
                // the service is never called with an id that did not parse.
                Error = new Core.ErrorDetails
                {
                    Message = "Can't parse user id"
                };
                return;
            }
        }

        try
        {
            // The user id is taken from the text only at submit time and replaces the value copied
            // in OnInitialized.
            _request.UserId = userId;
            await TagService.Change(_request);
            // Reached only if Change did not throw. On an exception the dialog stays open and only
            // the error toast shows.
            Close();
            ToastService.ShowInfo("Tag was changed");
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_request == null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-header");
        builder.AddContent(2, "Edit: ");
        builder.AddContent(3, Data.Id);
        builder.CloseElement();
        builder.AddMarkupContent(4, "\n    ");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "b-dialog-content");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mt-8 mb-8");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "b-text-primary");
        builder.AddContent(11, Data.Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n        \n        ");
        builder.OpenComponent<ScrollbarContainer>(13);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(15, "div");
            contentBuilder.AddAttribute(16, "class", "mt-8 mb-8");
            contentBuilder.OpenComponent<AppRadioGroup<TagType?>>(17);
            contentBuilder.AddAttribute(18, "Items", RadioGroupItem);
            // Value and ValueChanged form a two-way binding. Picking an option writes directly
            // into _request.Type, and that value is what gets submitted.
            contentBuilder.AddAttribute(19, "Value", _request.Type);
            contentBuilder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<TagType?>(this, value => _request.Type = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(21, "\n\n        ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "mt-8 mb-8");
        builder.OpenComponent<AppSimpleInput>(24);
        builder.AddAttribute(25, "Placeholder", "User id");
        builder.AddAttribute(26, "Text", UserIdStr);
        // Each edit in the input replaces UserIdStr, and the text is checked only in OnSubmit.
        builder.AddAttribute(27, "TextChanged", EventCallback.Factory.Create<string>(this, value => UserIdStr = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n\n        ");
        builder.OpenComponent<FormError>(29);
        builder.AddAttribute(30, "Error", Error);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(31, "\n    <div class=\"divider\"></div>\n    ");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(34);
        builder.AddAttribute(35, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(36, "Icon", "done");
        // The done button submits. Nothing is sent before OnSubmit runs, so the close button
        // beside it drops all edits.
        builder.AddAttribute(37, "Click", EventCallback.Factory.Create(this, OnSubmit));
        builder.CloseComponent();
        builder.AddMarkupContent(38, "\n        ");
        builder.OpenComponent<AppIconButton>(39);
        builder.AddAttribute(40, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(41, "Icon", "close");
        builder.AddAttribute(42, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
