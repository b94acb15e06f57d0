/*
 * Edits the geo conditions of a SiteDynamicMeta in place. A checkbox creates or removes
 * Model.GeoConditions. While it exists, a radio group sets its mode, an autocomplete adds country
 * ISO codes, and closable chips list the chosen countries. All editing state lives on the Model
 * passed in. Each handler changes the model, and the re-render that the EventCallback triggers
 * rebuilds the chip list from the stored codes.
 */
using Board2.Blazor.ClientApp.Services.AutocompleteProviders;
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Admin.Components;

public class EditGeoCondition : ComponentBase
{
    /// <summary>
    /// One autocomplete source per component instance, passed unchanged to the autocomplete on
    /// every render.
    /// </summary>
    private IAutoCompleteSource<CountryInfo> _countryAutoCompleteSource= new CountriesAutocompleteSource();
    
    /// <summary>
    /// Only these two modes are offered, so the radio group can set no other value.
    /// </summary>
    private readonly List<AppRadioGroupItem<SiteDynamicMetaConditionMode>> _conditionModes = new()
        {
            new AppRadioGroupItem<SiteDynamicMetaConditionMode>{ Title = "All except", Value = SiteDynamicMetaConditionMode.AllExcept },
            new AppRadioGroupItem<SiteDynamicMetaConditionMode>{ Title = "Only", Value = SiteDynamicMetaConditionMode.OnlyFor }
        };

    [Parameter, EditorRequired] public required SiteDynamicMeta Model { get; set; }

    /// <summary>
    /// Whether GeoConditions is null acts as the on/off switch. Turning it on keeps any existing
    /// conditions and creates new ones with AllExcept only when they are missing. Turning it off
    /// discards the mode and all countries, so turning it back on starts again from AllExcept with
    /// no countries.
    /// </summary>
    public bool UseConditions
    {
        get => Model.GeoConditions != null;
        set
        {
            if (value)
            {
                Model.GeoConditions ??= new SiteDynamicMetaGeoConditions
                {
                    Mode = SiteDynamicMetaConditionMode.AllExcept
                };
            }
            else
            {
                Model.GeoConditions = null;
            }
        }
    }

    /// <summary>
    /// Returns the App.Countries entries whose ISO is stored, in App.Countries order rather than
    /// selection order. A stored code with no match gets no chip. The getter also writes the model:
    /// it replaces a null Countries with an empty list.
    /// </summary>
    private List<CountryInfo> SelectedCountries
    {
        get
        {
            if (Model.GeoConditions == null) return new List<CountryInfo>();
            if (Model.GeoConditions.Countries == null)
            {
                Model.GeoConditions.Countries = new List<string>();
            }
            
            return App.Countries
                .Where(e => Model.GeoConditions.Countries.Contains(e.ISO))
                .ToList();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AppCheckbox>(0);
        builder.AddAttribute(1, "Title", "Use geo conditions");
        builder.AddAttribute(2, "CssClass", "mt-8");
        builder.AddAttribute(3, "Value", UseConditions);
        // Setting UseConditions from the callback re-renders, so the block below appears or
        // disappears at once.
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => UseConditions = value));
        builder.CloseComponent();

        if (Model.GeoConditions != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mt-8");
            builder.OpenComponent<AppRadioGroup<SiteDynamicMetaConditionMode>>(7);
            builder.AddAttribute(8, "Items", _conditionModes);
            builder.AddAttribute(9, "Value", Model.GeoConditions.Mode);
            // The null-forgiving operator relies on this radio group being rendered only while
            // GeoConditions is set.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<SiteDynamicMetaConditionMode>(this, value => Model.GeoConditions!.Mode = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mt-8");
            builder.OpenComponent<AppAutocomplete<CountryInfo>>(13);
            builder.AddAttribute(14, "Placeholder", "Country");
            builder.AddAttribute(15, "Provider", _countryAutoCompleteSource);
            builder.AddAttribute(16, "ValueSelected", EventCallback.Factory.Create<CountryInfo>(this, CountrySelected));
            // Template for each autocomplete suggestion: a flag image, the country name and its
            // ISO code.
            builder.AddAttribute(17, "ItemTemplate", (RenderFragment<CountryInfo>)(context => itemBuilder =>
            {
                itemBuilder.OpenElement(18, "div");
                itemBuilder.AddAttribute(19, "class", "country-item b-text-primary");
                itemBuilder.OpenElement(20, "img");
                itemBuilder.AddAttribute(21, "class", "mr-8 country-img");
                // The flag file name uses the lower-cased code, so "DE" becomes "de.svg".
                itemBuilder.AddAttribute(22, "src", "https://flagicons.lipis.dev/flags/4x3/" + context.ISO.ToLower() + ".svg");
                itemBuilder.CloseElement();
                itemBuilder.OpenElement(23, "span");
                itemBuilder.AddAttribute(24, "class", "mr-8");
                itemBuilder.AddContent(25, context.Name);
                itemBuilder.CloseElement();
                itemBuilder.OpenElement(26, "span");
                itemBuilder.AddContent(27, context.ISO);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "mt-8 flow-root");
            // Each iteration has its own country variable, so every chip's close callback removes
            // its own code.
            foreach (var country in SelectedCountries)
            {
                builder.OpenComponent<AppChip>(30);
                builder.AddAttribute(31, "InnerClass", "mr-8 mb-8 left");
                builder.AddAttribute(32, "Title", country.Name);
                builder.AddAttribute(33, "CanClose", true);
                builder.AddAttribute(34, "Click", EventCallback.Factory.Create(this, () => RemoveCountry(country.ISO)));
                builder.AddAttribute(35, "PreTextTemplate", (RenderFragment)(flagBuilder =>
                {
                    flagBuilder.OpenElement(36, "img");
                    flagBuilder.AddAttribute(37, "class", "mr-8 country-img");
                    flagBuilder.AddAttribute(38, "src", "https://flagicons.lipis.dev/flags/4x3/" + country.ISO.ToLower() + ".svg");
                    flagBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Creates GeoConditions if it is missing, with its Mode left at the enum's default. It ignores
    /// codes already present, so picking "FR" twice leaves a single "FR".
    /// </summary>
    private void CountrySelected(CountryInfo country)
    {
        if (Model.GeoConditions == null)
        {
            Model.GeoConditions = new SiteDynamicMetaGeoConditions();
        }

        Model.GeoConditions.Countries ??= new List<string>();
        if (Model.GeoConditions.Countries.Contains(country.ISO)) return;
        Model.GeoConditions.Countries.Add(country.ISO);
    }

    /// <summary>
    /// Does nothing when there are no conditions or no list. List.Remove drops only the first
    /// match, and CountrySelected keeps codes unique, so one call clears the code.
    /// </summary>
    private void RemoveCountry(string countryIso)
    {
        if (Model.GeoConditions == null) return;
        if (Model.GeoConditions.Countries == null) return;
        Model.GeoConditions.Countries.Remove(countryIso);
    }
}
