using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;

namespace QUARONEX.LibViewer.Settings;

/// <summary>
/// What a map viewer is built with: the application configuration, the viewer it belongs to, the
/// shared layer cache, what it shows and exports, which drops it accepts, and the settings groups.
/// A viewer with a parent shares the parent's settings groups, so an edit in one viewer reaches all.
/// </summary>
public class MapViewerManagerSettings
{
	public readonly AppConfig AppConfig;
	public readonly MapViewerManager? ParentManager;
	public readonly ThreadSafeCacheManager LayerCacheManager;
	public readonly MapViewerManagerDropSettings? DropSettings;

	/// <summary>Whether the map has a real-world scale (not a diagram or a paper layout).</summary>
	public readonly bool HasProperMapScale;
	public readonly bool AllowGraphicsExport;
	public readonly bool AllowGraphicsKmlExport;
	/// <summary>Drawing is anti-aliased whatever the viewing settings say (layouts and prints).</summary>
	public readonly bool AlwaysAntiAlias;

	public readonly SymbolLists SymbolLists;
	public readonly OtherSettings OtherSettings;
	public readonly ViewingSettings ViewingSettings;
	public readonly SearchSettings SearchSettings;
	public readonly GeocodingSettings GeocodingSettings;
	public readonly FeatureEditingSettings FeatureEditingSettings;
	public readonly GpsSettings GpsSettings;
	public readonly KeyShortCutManager KeyShortCutManager;
	public readonly SpecialKeyControls SpecialKeyControls;

	/// <param name="isMainViewer">True only for the application's main viewer; the settings groups
	/// are the same objects either way, so nothing here depends on it.</param>
	public MapViewerManagerSettings(AppConfig appConfig, MapViewerManager? parentManager = null, ThreadSafeCacheManager? layerCacheManager = null,
		bool isMainViewer = false, bool hasProperMapScale = true, MapViewerManagerDropSettings? dropSettings = null,
		bool allowGraphicsExport = false, bool allowGraphicsKmlExport = false, bool alwaysAntiAlias = false)
	{
		AppConfig = appConfig;
		ParentManager = parentManager;
		DropSettings = dropSettings;
		HasProperMapScale = hasProperMapScale;
		AllowGraphicsExport = allowGraphicsExport;
		AllowGraphicsKmlExport = allowGraphicsKmlExport;
		AlwaysAntiAlias = alwaysAntiAlias;
		if (parentManager != null)
		{
			SymbolLists = parentManager.SymbolLists;
			OtherSettings = parentManager.OtherSettings;
			ViewingSettings = parentManager.ViewingSettings;
			SearchSettings = parentManager.SearchSettings;
			GeocodingSettings = parentManager.GeocodingSettings;
			FeatureEditingSettings = parentManager.FeatureEditingSettings;
			GpsSettings = parentManager.GpsSettings;
			KeyShortCutManager = parentManager.KeyShortCutManager;
			SpecialKeyControls = parentManager.SpecialKeyControls;
		}
		else
		{
			SymbolLists = new SymbolLists();
			OtherSettings = new OtherSettings(appConfig);
			ViewingSettings = new ViewingSettings(appConfig, SymbolLists);
			SearchSettings = new SearchSettings(appConfig);
			GeocodingSettings = new GeocodingSettings();
			FeatureEditingSettings = new FeatureEditingSettings(appConfig);
			GpsSettings = new GpsSettings();
			KeyShortCutManager = new KeyShortCutManager();
			SpecialKeyControls = new SpecialKeyControls(appConfig, KeyShortCutManager);
		}
		LayerCacheManager = layerCacheManager ?? new ThreadSafeCacheManager("LayerCache",
			Environment.Is64BitProcess ? OtherSettings.LayerCacheMBx64 : OtherSettings.LayerCacheMBx86);
	}

	/// <summary>
	/// Takes over everything of <paramref name="settings"/>; a given key short-cut manager replaces
	/// the one of <paramref name="settings"/>.
	/// </summary>
	protected MapViewerManagerSettings(MapViewerManagerSettings settings, KeyShortCutManager? keyShortCutManager)
	{
		AppConfig = settings.AppConfig;
		ParentManager = settings.ParentManager;
		LayerCacheManager = settings.LayerCacheManager;
		DropSettings = settings.DropSettings;
		HasProperMapScale = settings.HasProperMapScale;
		AllowGraphicsExport = settings.AllowGraphicsExport;
		AllowGraphicsKmlExport = settings.AllowGraphicsKmlExport;
		AlwaysAntiAlias = settings.AlwaysAntiAlias;
		SymbolLists = settings.SymbolLists;
		OtherSettings = settings.OtherSettings;
		ViewingSettings = settings.ViewingSettings;
		SearchSettings = settings.SearchSettings;
		GeocodingSettings = settings.GeocodingSettings;
		FeatureEditingSettings = settings.FeatureEditingSettings;
		GpsSettings = settings.GpsSettings;
		KeyShortCutManager = keyShortCutManager ?? settings.KeyShortCutManager;
		SpecialKeyControls = keyShortCutManager == null ? settings.SpecialKeyControls : new SpecialKeyControls(settings.AppConfig, keyShortCutManager);
	}
}
