using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// The online geocoding service the feature search asks besides the search layers: an OSM
/// Nominatim service at the query address set here (GDAL's geocoding query template, where %s
/// stands for the search text). It is off until switched on, so no address is called unasked.
/// </summary>
public class GeocodingSettings : BaseSettings
{
	public const string CategoryKey = "Geocoding";

	public GeocodingSettings()
		: base("Geocoding")
	{
		PropBag.addProperties(this, CategoryKey, [new PropGridAttribute()], true, false);
		PropBag.Localize(LocalizedSettingsProperties.Localization);
		UpdatePropBagVisibility();
		SetSaveableCategories(CategoryKey);
	}

	[Category("Geocoding")]
	[PropGrid]
	public bool UseOnlineGeocoding { get; set; }

	[Category("Geocoding")]
	[PropGrid]
	public string GeocodingQueryUrl { get; set; } = "https://nominatim.openstreetmap.org/search?q=%s&format=xml&polygon_text=1";

	/// <summary>
	/// The services a search asks: none while online geocoding is off or has no address.
	/// </summary>
	public List<GeocodingService> UsedServices => UseOnlineGeocoding && !string.IsNullOrWhiteSpace(GeocodingQueryUrl)
		? [new GeocodingService("OSM Nominatim", "Geocoding|SERVICE=OSM_NOMINATIM|QUERY_TEMPLATE=" + GeocodingQueryUrl.Trim())]
		: [];
}
