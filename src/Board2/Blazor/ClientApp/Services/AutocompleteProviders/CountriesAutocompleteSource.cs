/*
 * Suggests countries for an autocomplete control by matching the filter, ignoring case, against
 * each country's ISO code or name.
 */
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Components;
using System.Linq;

namespace Board2.Blazor.ClientApp.Services.AutocompleteProviders;

public class CountriesAutocompleteSource : IAutoCompleteSource<CountryInfo>
{
    public Task<List<CountryInfo>> Search(string filter)
    {
        // An empty filter matches every country, because IndexOf of an empty string returns 0.
        // Results are capped at the first 20 matches.
        return Task.FromResult(App.Countries.Where(c => c.ISO.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                                                    c.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).Take(20).ToList());
    }
}
