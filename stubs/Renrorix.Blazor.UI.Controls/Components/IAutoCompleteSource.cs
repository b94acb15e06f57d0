// Stand-in for the maker's UI control library: where AppAutocomplete finds its suggestions.
namespace Renrorix.Blazor.UI.Controls.Components;

public interface IAutoCompleteSource<T>
{
    Task<List<T>> Search(string filter);
}
