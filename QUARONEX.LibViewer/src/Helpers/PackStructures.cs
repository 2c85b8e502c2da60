/*
 * Holds the data behind a layer pack dialog. A catalogue of named paper sizes is loaded once, from
 * a template XML file if present or else from embedded defaults, and incoming dimensions are
 * matched against it. PackOptions carries the extent and container flag shared by all layers and
 * relays change notifications. Each PackAndGoLayerSettings wraps one layer: its PropGrid-marked
 * properties are exposed through a PropBag, and every edit recomputes the estimated pack size and
 * which options are visible before notifying the shared PackOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Layer;
using System.Xml;
using System.IO;

namespace QUARONEX.LibViewer.Helpers;

public class NamedPaperSize {
	/// <summary>
	/// Volatile plus the lock below gives double-checked lazy loading, so the list is built at most
	/// once even under concurrent first access.
	/// </summary>
	private static volatile List<NamedPaperSize> defaultPaperSizes;

	private static readonly object lockObject = new();

	public readonly string Name;
	public readonly double Width, Height;

	public static IEnumerable<NamedPaperSize> DefaultPaperSizes {
		get {
			if (defaultPaperSizes == null) {
				lock (lockObject) {
					if (defaultPaperSizes == null) {
						// The field is assigned only after the list is fully built, so readers
						// outside the lock never see a partly filled list.
						defaultPaperSizes = loadDefaultPaperSizes();
					}
				}
			}
			return defaultPaperSizes;
		}
	}

	private static List<NamedPaperSize> loadDefaultPaperSizes() {
		List<NamedPaperSize> result = new();
		// A PaperSizes.xml in the program folder takes precedence over the embedded default text.
		string templateFile = MiscHelpers.ProgramFolder + @"\PrintTemplates\PaperSizes.xml";
		ExportImportSettings pars;
		XmlDocument doc = new();
		if (File.Exists(templateFile)) {
			doc = XmlHelper.LoadFromFile(templateFile, out pars);
		} else {
			// Without a file, import settings are still based on the template folder so attribute
			// import works the same for the embedded XML.
			pars = new ExportImportSettings(Path.GetDirectoryName(templateFile));
			doc.LoadXml(ResLibViewerMisc.DefaultPaperSizes);
		}
		foreach (XmlNode node in doc.SelectNodes("PaperSizes/PaperSize")) {
			string name = ResLibGoStrings.unnamed;
			double width = 0f, height = 0f;
			// The nested ifs add an entry only when all three importAttribute calls return true; a
			// node missing any attribute is skipped.
			if (XmlHelper.importAttribute(pars, node, "Name", ref name))
			if (XmlHelper.importAttribute(pars, node, "Width", ref width))
			if (XmlHelper.importAttribute(pars, node, "Height", ref height)) {
				result.Add(new NamedPaperSize(name, width, height));
			}
		}
		return result;
	}

	public static NamedPaperSize GetPaperSize(double paperWidth, double paperHeight) {
		foreach (NamedPaperSize paperSize in DefaultPaperSizes) {
			// Each dimension may differ by up to 0.01, so 210.005 by 297 still matches a 210 by
			// 297 entry.
			if (Math.Abs(paperWidth - paperSize.Width) <= 0.01 && Math.Abs(paperHeight - paperSize.Height) <= 0.01) {
				return paperSize;
			}
		}
		// An unmatched size yields a new entry named Custom that is not added to the catalogue.
		return new NamedPaperSize(ResLibViewerStrings.Custom, paperWidth, paperHeight);
	}

	public NamedPaperSize(string name, double width, double height) {
		Name = name;
		Width = width;
		Height = height;
	}

	public override string ToString() {
		return Name;
	}
}
public readonly record struct PackCapabilities {
	public static PackCapabilities GetDefaultPackCapabilities(BaseLayer layer, bool canConnectionInfo = false) {
		// Packing is offered exactly when the layer is saved to the project.
		return new PackCapabilities(layer.SaveToProject, canConnectionInfo);
	}

	public PackCapabilities(bool canPack, bool canConnectionInfo) {
		CanPack = canPack;
		CanConnectionInfo = canConnectionInfo;
	}

	public bool CanPack { get; }
	public bool CanConnectionInfo { get; }
}
public class PackOptions {
	public PackOptions(Extent? extent, bool container) {
		Extent = extent;
		Container = container;
	}
	public Extent? Extent { get; set; }
	public bool Container { get; set; }

	/// <summary>
	/// Raised by layer settings when their checked state or an edited value changes.
	/// </summary>
	public event EventHandler LayerSettingsChanged;
	public void NotifyLayerSettingsChanged() {
		LayerSettingsChanged?.Invoke(this, EventArgs.Empty);
	}
}
public class PackAndGoLayerSettings : IProperties {
	private static ILocalizedProperties localization;

	public static ILocalizedProperties Localization {
		get {
			// Built lazily without a lock; the setter lets callers replace the localization.
			if (localization == null) {
				var loc = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedSettingsProperties", true);
				loc.LoadFromResManager(ResSettings.ResourceManager);
				localization = loc;
			}
			return localization;
		}
		set {
			localization = value;
		}
	}

	public readonly PackOptions PackOptions;
	public readonly PropBag PropBag;
	public readonly BaseLayer Layer;

	/// <summary>
	/// Starts checked, packing the layer's data as it is: renderer not applied, lossless quality
	/// (100), pyramids exported, a raster at its finest cell size.
	/// </summary>
	public PackAndGoLayerSettings(BaseLayer layer, PackOptions packOptions) {
		Layer = layer;
		PackOptions = packOptions;
		isChecked = true;
		ExportPyramids = true;
		CompressionQuality = 100;
		// Without projected levels MaxResolution stays at 0.
		if (layer is RasterLayer raster && raster.ProjectedLevels != null) {
			MaxResolution = raster.ProjectedLevels.FullRasterInfo.MinCellSize;
		}
		PropBag = new PropBag();
		PropBag.addProperties(this, null, new Attribute[] { new PropGridAttribute() }, true, false);
		PropBag.Localize(Localization);
		// Must run after PropBag is filled, because visibility updates index PropBag by property
		// name.
		Update();
	}

	private bool isChecked;
	public bool Checked {
		get {
			return isChecked;
		}
		set {
			// Notifies only on a real change, so setting the same value raises no event.
			if (isChecked != value) {
				isChecked = value;
				PackOptions.NotifyLayerSettingsChanged();
			}
		}
	}

	public string PackSize { get; private set; }
	[PropGrid]
	public bool IgnoreExtent {
		get; set;
	}
	[PropGrid]
	public bool ConnectionInfoOnly {
		get; set;
	}
	public bool ExportPyramids {
		get; set;
	}
	[PropGrid]
	public bool ApplyRenderer {
		get; set;
	}
	[PropGrid]
	public bool Compress {
		get; set;
	}
	[PropGrid]
	public byte CompressionQuality {
		get; set;
	}
	[PropGrid]
	public double ZfpTolerance {
		get; set;
	}
	[PropGrid]
	public bool OrthoRectify {
		get; set;
	}
	[PropGrid]
	public double MaxResolution {
		get; set;
	}
	[PropGrid]
	public bool ClipFeatures {
		get; set;
	}
	[PropGrid]
	public bool OnlySelectedFeatures {
		get; set;
	}
	[PropGrid]
	public bool OnlyFeaturesInDefinitionQuery {
		get; set;
	}
	public Extent? Extent {
		get {
			// With IgnoreExtent set the layer is packed unclipped, whatever extent the options
			// hold.
			return IgnoreExtent ? null : PackOptions.Extent;
		}
	}

	public void Update() {
		try {
			PackSize = GetPackSize();
		} catch (Exception ex) {
			GlobalLog.LogWarning(ex);
			PackSize = ResLibViewerStrings.Error;
		}

		UpdatePropertyVisibility();
	}
	public void PropValueEdited(PropBag.APropSpec propSpec) {
		// The size and visibility are refreshed before listeners hear of the change.
		Update();
		PackOptions.NotifyLayerSettingsChanged();
	}
	public bool HasProperties {
		get {
			return PropBag.PropSpecs.Values.Any(p => p.Browsable);
		}
	}

	public string GetPackSize() {
		// Layers not in the table of contents or outside the pack extent show no size.
		if (!Layer.IsCurrentlyInToc) return string.Empty;
		if (!Layer.IsInPackExtent(this)) return string.Empty;
		// Bytes are converted to MB with a fresh UniqueList per call; 1.2 MB becomes "2 MB", 0.5
		// MB becomes "< 1 MB".
		double size = Layer.GetPackSize(this, new UniqueList<string>()) / 1024.0 / 1024.0;
		if (size < 1.0) {
			return "< 1 MB";
		}
		return Math.Ceiling(size).ToString() + " MB";
	}

	public void UpdatePropertyVisibility() {
		// ConnectionInfoOnly hides most options below, since no data is packed then.
		PropBag["IgnoreExtent"].Browsable = PackOptions.Extent.HasValue && Layer is not GroupLayer && Layer is not GraphicsGroupLayer && !ConnectionInfoOnly;
		PropBag["ConnectionInfoOnly"].Browsable = Layer.PackCapabilities.CanConnectionInfo;
		RasterLayer raster = Layer as RasterLayer;
		PropBag["ApplyRenderer"].Browsable = !ConnectionInfoOnly && raster != null && !raster.UseAsDem && !raster.UseAsSurface;
		// Compress appears for container packs of a raster whose renderer is not applied, or of a
		// tiled model layer.
		PropBag["Compress"].Browsable = PackOptions.Container && !ConnectionInfoOnly && ((raster != null && !ApplyRenderer) || Layer is ModelLayer { ModelInstance.IsTiled: true });
		PropBag["MaxResolution"].Browsable = !ConnectionInfoOnly && raster != null && raster.RasterInfo.RpcParameters == null;
		PropBag["OrthoRectify"].Browsable = !ConnectionInfoOnly && raster != null && raster.UseRpc;
		// Quality is offered only when the renderer is applied, the opposite case from Compress.
		PropBag["CompressionQuality"].Browsable = PackOptions.Container && !ConnectionInfoOnly && raster != null && ApplyRenderer;
		// Float tolerance applies only to compressed, container-packed rasters of float or double
		// pixels (the ones packed with ZFP), and only when the renderer is not baked in.
		PropBag["ZfpTolerance"].Browsable = PackOptions.Container && !ConnectionInfoOnly && !ApplyRenderer && Compress && raster != null && raster.PixelType is RasterPixelType.PT_FLOAT or RasterPixelType.PT_DOUBLE;
		FeatureLayer featureLayer = Layer as FeatureLayer;
		// Clipping needs an active extent and a polygon, polyline or multipoint layer.
		PropBag["ClipFeatures"].Browsable = !ConnectionInfoOnly && featureLayer != null && (Extent != null && (featureLayer.ShapeType == GeometryType.Polygon || featureLayer.ShapeType == GeometryType.Polyline || featureLayer.ShapeType == GeometryType.MultiPoint));
		// Z-aware layers and converted geometries keep ClipFeatures visible but not editable.
		PropBag["ClipFeatures"].IsUserReadOnly = featureLayer != null && (featureLayer.ZAware || featureLayer.FeatureTable.GeometryWasConverted);
		PropBag["OnlySelectedFeatures"].Browsable = !ConnectionInfoOnly && featureLayer != null;
		// Once OnlySelectedFeatures is set, the definition query option is hidden.
		PropBag["OnlyFeaturesInDefinitionQuery"].Browsable = !ConnectionInfoOnly && featureLayer != null && !OnlySelectedFeatures && featureLayer.UsesDefinitionQuery;
	}

	/// <summary>
	/// Nothing happens before an edit; all recomputation runs in PropValueEdited.
	/// </summary>
	public void PropValueEditing(PropBag.APropSpec propSpec) {
	}
}
