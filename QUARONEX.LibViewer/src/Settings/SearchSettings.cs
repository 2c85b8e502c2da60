/*
 * Holds the search options, a single Regex flag, in a property bag under the "Search" category,
 * and raises SettingsChanged after every property-grid edit so listeners can react to the new
 * values.
 */
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibViewer.Settings;

public class SearchSettings : BaseSettings
{
    public const string CategoryKey = "Search";

    private readonly AppConfig appConfig;

    public delegate void SettingsChangedEventHandler(SearchSettings settings);

    public SearchSettings(AppConfig appConfig)
        : base("Search")
    {
        this.appConfig = appConfig;
        PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], true, false);
        PropBag.Localize(LocalizedSettingsProperties.Localization);
        UpdatePropBagVisibility();
        // Only the Search category is marked for saving.
        SetSaveableCategories(CategoryKey);
    }

    [Category("Search")]
    [PropGrid]
    public bool Regex { get; set; }

    public override void PropValueEdited(PropBag.APropSpec name)
    {
        base.PropValueEdited(name);
        // Raised after the base handling, so listeners see the edit already applied.
        SettingsChanged?.Invoke(this);
    }

    public event SettingsChangedEventHandler? SettingsChanged;
}
