/*
 * Wraps a virtual raster item as a catalog entry whose pixel values are adjusted either by one
 * scale and offset or by per-band transfer functions, and exposes those settings through a
 * property bag with undo support. Property edits pass through PropValueEditing, which records an
 * undo of the old value, and PropValueEdited, which switches which adjustment properties are
 * browsable and refreshes maps. The setters notify the owning catalog layer only while the item is
 * active. Calibrate fits transfer functions against a reference item over their shared footprint,
 * and a histogram viewer window can edit the functions interactively, feeding its results back
 * into StretchFunctions. The item round-trips through XML, and a small SketchStep class holds a
 * snapped sketch position with its candidate snaps.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Numerics.RadiometricCalibration;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using static QUARONEX.LibGo.Vector.DGeometry;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.UITypeEditors;

namespace QUARONEX.LibViewer.Helpers;

// ################################################################################################
public class SimpleRasterCatalogItem : RasterCatalogItem, IProperties, ICanUndoRedo, ICustomStretchableItem
{
	// --------------------------------------------------------------------------------------------
	public static SimpleRasterCatalogItem Create(RasterCatalogCache catalogCache, string filePath, RasterInformation? rasterInfo = null, BandStats?[]? bandStats = null, string? name = null)
	{
		// An empty or null name is replaced by one derived from the file path; rasterInfo and
		// bandStats may be null and are handed on unchanged.
		var rasterItem = new VirtualRasterItem(
			catalogCache,
			string.IsNullOrEmpty(name) ? RasterHelpers.GetDtedName(filePath) : name,
			filePath,
			rasterInfo,
			bandStats);

		return new SimpleRasterCatalogItem(rasterItem);
	}

	// --------------------------------------------------------------------------------------------
	public const string CategoryKeyAdjustments = "Adjustments";

	// --------------------------------------------------------------------------------------------
	private readonly RasterTransferFunctionsAttribute tfAttr = new();

	/// <summary>
	/// Backing values for the plain scale-and-offset mode; SetValueAdjustments reads them only
	/// while CustomValueTransfer is false.
	/// </summary>
	private double scaleFactor = 1.0;
	private double offset = 0;

	// --------------------------------------------------------------------------------------------
	public static readonly bool TryRadiometicCalibrationWithClip;

	// --------------------------------------------------------------------------------------------
	public readonly PropBag PropBag;

	// --------------------------------------------------------------------------------------------
	public SimpleRasterCatalogItem(VirtualRasterItem rasterItem)
		: base(rasterItem)
	{
		// The bag must be filled before the by-name lookups below and in UpdatePropertyVisibility,
		// which index it with "StretchFunctions", "ValueOffset" and "ValueScaleFactor".
		PropBag = new PropBag();
		PropBag.addProperties(this, "Source", [new PropGridAttribute()]);
		PropBag.Localize(BaseLayer.LocalizedLayerProperties);

		// The stats provider lives on the attribute, so both the property editor and
		// ShowCustomStretchEditor read band statistics from the same source.
		this.tfAttr.Stats = new VirtualRasterItemStatsProvider(RasterItem);

		// Visibility is set once here so that only the controls of the current adjustment mode
		// show from the start.
		PropBag["StretchFunctions"].SetAttribute([tfAttr]);
		UpdatePropertyVisibility();
	}

	// --------------------------------------------------------------------------------------------
	public void PropValueEdited(PropBag.APropSpec propSpec)
	{
		// Runs after every edit, so toggling CustomValueTransfer swaps the visible adjustment
		// controls.
		UpdatePropertyVisibility();

		CatalogLayer?.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | CatalogLayer.UsedDrawPhasesEx);
	}
	// --------------------------------------------------------------------------------------------
	public void PropValueEditing(PropBag.APropSpec propSpec)
	{
		// Called before the value changes, so the undo captures the value that is about to be
		// replaced.
		var undo = CreatePropertyChangeUndo(propSpec);
		if (undo != null)
		{
			CatalogLayer?.Main.UndoRedoManager.AddUndo(undo);
		}
	}

	// --------------------------------------------------------------------------------------------
	public void UpdatePropertyVisibility()
	{
		// The two modes exclude each other: scale and offset are shown only with custom transfer
		// off, the stretch functions only with it on.
		PropBag["ValueOffset"].Browsable      =       !this.CustomValueTransfer;
		PropBag["ValueScaleFactor"].Browsable =       !this.CustomValueTransfer;
		PropBag["StretchFunctions"].Browsable =        this.CustomValueTransfer;
	}

	// --------------------------------------------------------------------------------------------
	[PropGrid, Category(CategoryKeyAdjustments)]
	public bool CustomValueTransfer
	{
		get => this.customValueTransfer;
		set
		{
			// Unlike the numeric setters there is no equality check, so every assignment notifies
			// an active layer; visibility is left to PropValueEdited.
			this.customValueTransfer = value;

			if (this.IsActive)
			{
				CatalogLayer?.ItemsChanged();
			}
		}
	}

	// --------------------------------------------------------------------------------------------
	[PropGrid, Category(CategoryKeyAdjustments)]
	public double ValueScaleFactor
	{
		get => this.scaleFactor;
		set
		{
			// The equality check skips the layer notification when nothing changes; a NaN value
			// never compares equal, so assigning NaN always notifies.
			if (value != this.scaleFactor)
			{
				this.scaleFactor = value;
				if (this.IsActive)
				{
					CatalogLayer?.ItemsChanged();
				}
			}
		}
	}

	// --------------------------------------------------------------------------------------------
	[PropGrid, Category(CategoryKeyAdjustments)]
	public double ValueOffset
	{
		get => this.offset;
		set
		{
			if (value != this.offset)
			{
				this.offset = value;
				if (this.IsActive)
				{
					CatalogLayer?.ItemsChanged();
				}
			}
		}
	}

	// --------------------------------------------------------------------------------------------
	[PropGrid, Category(CategoryKeyAdjustments), NotCombineable]
	[Editor(typeof(RasterLayerCustomTransferFunctionsEditor), typeof(UITypeEditor))]
	public RasterTransferFunctions StretchFunctions
	{
		get
		{
			// Lazily builds a default only with custom transfer on and a SimpleRasterCatalogLayer
			// owner: one line per band from (TargetMin, 0) to (TargetMax, 1), e.g. (0, 0) to (255,
			// 1) for a 0–255 target. Otherwise the field stays null and null is returned.
			if (this.stretchFunctions == null)
			{
				if (CustomValueTransfer)
				{
					if (CatalogLayer is SimpleRasterCatalogLayer catalogLayer)
					{
						var functions = new BandTransferFunction[RasterInfo.BandCount];
						for (int i = 0; i < functions.Length; i++)
						{
							functions[i] = new BandTransferFunction([new DVector2(catalogLayer.TargetMin, 0), new DVector2(catalogLayer.TargetMax, 1)]);
						}

						this.stretchFunctions = new(functions);
					}
				}
			}
			return this.stretchFunctions;
		}
		set
		{
			// Proceeds when nothing is stored yet or the new value differs, and always resizes the
			// result to the raster's band count.
			if (this.stretchFunctions == null || !this.stretchFunctions.IsSame(value))
			{
				if (value == null)
				{
					// A null value resets every band to a function built from that band's
					// statistics, fetched without a dialog and with GetStatsMode.None.
					var functions = new BandTransferFunction[RasterInfo.BandCount];
					for (int i = 0; i < functions.Length; i++)
					{
						functions[i] = new BandTransferFunction(RasterItem.TryGetBandStats(ProcessInfo.NoDialog, i, false, false, GetStatsMode.None, false));
					}
					this.stretchFunctions = new(functions);
				}
				else if (value.Transfers.Length != RasterInfo.BandCount)
				{
					// Band-count mismatch: with 4 bands and 3 supplied functions, bands 0–2 are
					// copied and band 3 is built from its statistics; with 5 supplied, the fifth
					// is dropped.
					var functions = new BandTransferFunction[RasterInfo.BandCount];
					for (int i = 0; i < functions.Length; i++)
					{
						// Use supplied band functions where possible.
						if (i < value.Transfers.Length && value.Transfers[i] != null)
						{
							functions[i] = value.Transfers[i];
						}
						else
						{
							functions[i] = new BandTransferFunction(RasterItem.TryGetBandStats(ProcessInfo.NoDialog, i, false, false, GetStatsMode.None, false));
						}
					}
					this.stretchFunctions = new(functions);
				}
				else
				{
					this.stretchFunctions = value;
				}
				if (this.IsActive)
				{
					CatalogLayer?.ItemsChanged();
				}

				// Passes the getter's value so an open viewer shows the stored, resized functions
				// rather than the raw argument.
				this.form_HistogramViewer?.RefreshFunctions(this.StretchFunctions);
			}
		}
	}

	// --------------------------------------------------------------------------------------------
	private RasterTransferFunctions? stretchFunctions = null;

	/// <summary>
	/// Backing field of CustomValueTransfer; false until set.
	/// </summary>
	private bool customValueTransfer;

	// --------------------------------------------------------------------------------------------
	public bool Calibrate(ProcessInfo processInfo, SimpleRasterCatalogItem reference, bool tryClip, RadiometricCalibrationType calibrationType, UndoRedoOperationGroup? undoRedoOperationGroup = null)
	{
		// Upper bound on samples, given both to the calibration object and to the sampling helper.
		int sampleCount = 500000;

		// Set when either side swaps its extent polygon for its clip polygon, which enables the
		// fallbacks below.
		var clipped = false;
		var polygonSource = ProjectedExtentPolygon;
		if (tryClip && RasterItem.ClipPolygon != null)
		{
			polygonSource = RasterItem.ClipPolygon;
			clipped = true;
		}
		var polygonReference = reference.ProjectedExtentPolygon;
		if (tryClip && reference.RasterItem.ClipPolygon != null)
		{
			polygonReference = reference.RasterItem.ClipPolygon;
			clipped = true;
		}

		// The overlap of the two footprints; a null result is taken to mean they share no area.
		var intersection = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(polygonSource, polygonReference));
		// Fallback order: first drop the reference clip, then also the source clip. If only the
		// source was clipped, the first retry recomputes the same pair and the second drops the
		// source clip.
		if (intersection == null && clipped)
		{
			polygonReference = reference.ProjectedExtentPolygon;
			intersection = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(polygonSource, polygonReference));
			if (intersection == null)
			{
				polygonSource = ProjectedExtentPolygon;
				intersection = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(polygonSource, polygonReference));
			}
		}

		if (intersection == null)
		{
			return false;
		}
		// Reprojected into this raster's spatial reference; only its bounding envelope is used for
		// sampling.
		intersection = intersection.To<DMultiPolygon>(RasterInfo.SpatRef);
		var polExtent = intersection.Extent;

		IRadiometricCalibrations calibration;
		// LinearAdjustment selects linear regression, the two pseudo-invariant-feature types
		// select PIF with 0 or 90, and every other type falls through to BestMeanDiff.
		if (calibrationType == RadiometricCalibrationType.LinearAdjustment)
		{
			calibration = new LinearRegressionRadiometricCalibration(RasterInfo.BandCount, sampleCount);
		}
		else if (calibrationType == RadiometricCalibrationType.PseudoInvariantFeatures)
		{
			calibration = new PIFRadiometricCalibration(RasterInfo.BandCount, 0, sampleCount);
		}
		else if (calibrationType == RadiometricCalibrationType.PseudoInvariantFeaturesAcrossBandCorrel90)
		{
			calibration = new PIFRadiometricCalibration(RasterInfo.BandCount, 90, sampleCount);
		}
		else
		{
			calibration = new BestMeanDiffRadiometricCalibration(RasterInfo.BandCount, sampleCount);
		}

		// Fills the calibration with samples from both rasters inside the envelope; cancellation
		// is checked before anything on the item is changed.
		VirtualRasterItemRadiometricCalibrationHelper.RadiometricCalibration(processInfo, RasterItem, reference.RasterItem, calibration, polExtent, sampleCount);
		processInfo.ThrowIfCancellationRequested();

		// Without samples nothing has been modified yet, so returning false leaves the item as it
		// was.
		if (calibration.SampleCount == 0)
		{
			return false;
		}

		// Undo entries are added before the assignments below so that they hold the previous
		// functions and mode.
		undoRedoOperationGroup?.Add(CreatePropertyChangeUndo(nameof(StretchFunctions)));
		undoRedoOperationGroup?.Add(CreatePropertyChangeUndo(nameof(CustomValueTransfer)));

		// The cast throws if the owner is not a SimpleRasterCatalogLayer; its target range is
		// needed to build the functions.
		var catalogLayer = (SimpleRasterCatalogLayer)CatalogLayer!;

		var fns            = calibration.GetBandTransferFunctions(catalogLayer.TargetMin, catalogLayer.TargetMax);
		// Goes through the setter, which resizes to the band count, notifies the layer and
		// refreshes an open viewer.
		StretchFunctions   = new(fns);

		CustomValueTransfer = true;
		// Pushes the new mode and functions into the raster item right away instead of waiting for
		// a layer refresh.
		SetValueAdjustments();
		return true;
	}

	// --------------------------------------------------------------------------------------------
	public override void SetValueAdjustments()
	{
		// In custom mode each band's transfer becomes its own adjustment, with the layer's target
		// maximum passed before the minimum; reading StretchFunctions may create the default
		// functions here.
		if (CustomValueTransfer)
		{
			RasterItem.ValueAdjustments = ValueAdjustments.Create(
				StretchFunctions.Transfers.Select(
					s => new BandTransferFunctionValueAdjustment(
						s,
						((SimpleRasterCatalogLayer)CatalogLayer!).TargetMax,
						((SimpleRasterCatalogLayer)CatalogLayer!).TargetMin)).Cast<IValueAdjustment>().ToArray());
		}
		else
		{
			// Otherwise a single scale-and-offset adjustment built from the stored values applies.
			RasterItem.ValueAdjustments = ValueAdjustments.Create(ScaleOffset.Create(this.scaleFactor, this.offset));
		}
	}

	// --------------------------------------------------------------------------------------------
	private HistogramViewerForm? form_HistogramViewer;

	// --------------------------------------------------------------------------------------------
	public void ShowCustomStretchEditor()
	{
		// An existing, undisposed window is reused and only brought forward further down.
		if (this.form_HistogramViewer == null || this.form_HistogramViewer.IsDisposed)
		{
			var selectedColorRamp = this.tfAttr.ColorRamp;

			var functions = this.StretchFunctions;
			var stats = this.tfAttr.Stats;
			var bandMapping = this.tfAttr.BandMapping;
			// With an explicit band mapping only its first three entries are checked; without one,
			// every transfer is checked through a default mapping.
			var bandCount = 3;
			if (bandMapping == null)
			{
				bandCount = functions.Transfers.Length;
				bandMapping = RasterHelpers.GetDefaultMapping(bandCount);
			}


			// the histogram requires that either all stats are there or all stats can be recomputed
			var allAreComputable = true;
			// First pass: for each mapped band that has no cached stats, recomputation must be
			// possible; unmapped entries are skipped.
			for (int i = 0; i < bandCount; i++)
			{
				if (bandMapping[i] != RasterHelpers.NotMapped)
				{
					var bandStatsProvider = stats.GetBandStatsProvider(bandMapping[i]);
					if (bandStatsProvider.TryGetStats(false, GetStatsMode.None) == null)
					{
						// The &= makes a single band that cannot recompute its stats block the
						// viewer.
						allAreComputable &= bandStatsProvider.CanRecomputeStats;
					}
				}
			}


			if (allAreComputable)
			{
				var allHaveStatsAndAreValid = true;

				// Second pass computes stats under a cancellable process and stops at the first
				// band whose stats are missing or whose min or max is infinite or NaN.
				using (ProcessInfo.Create(out var processInfo, ResLibViewerStrings.Custom_Transformation, CancellationValue.CreateAllowed()))
				{
					try
					{
						for (int i = 0; i < bandCount; i++)
						{
							if (bandMapping[i] != RasterHelpers.NotMapped)
							{
								var bandStatsProvider = stats.GetBandStatsProvider(bandMapping[i]);
								var bandStats = bandStatsProvider.GetStats(processInfo, false, GetStatsMode.None);
								if (bandStats == null || double.IsInfinity(bandStats.min) || double.IsInfinity(bandStats.max) || double.IsNaN(bandStats.min) || double.IsNaN(bandStats.max))
								{
									allHaveStatsAndAreValid = false;
									break;
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any exception while computing stats is logged and the viewer is not
						// opened.
						processInfo.LogError(ex);
						return;
					}
				}


				if (allHaveStatsAndAreValid)
				{
					this.form_HistogramViewer = new(
						Name,
						new(functions),
						stats,
						this.tfAttr.BandMapping,
						selectedColorRamp,
						((SimpleRasterCatalogLayer)CatalogLayer!).TargetMax,
						((SimpleRasterCatalogLayer)CatalogLayer!).TargetMin,
						0,
						0);

					// Edits made in the viewer come back through TransferFunctionUpdated.
					this.form_HistogramViewer.NewTransferFunction += TransferFunctionUpdated;
				}
				else
				{
					ResLibGoStrings.Could_not_compute_statistics.Show(ResLibGoStrings.Statistics, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
					return;
				}
			}
			else
			{
				// Bands that lack stats and cannot recompute them close this path without any
				// message.
				return;
			}


			// Only a newly created window is placed on top of the main form; an existing one goes
			// straight to the show, focus and restore steps.
			this.form_HistogramViewer.ShowOnTopOf(CatalogLayer?.Main.Form);
		}

		if (!this.form_HistogramViewer.Visible)
		{
			this.form_HistogramViewer.Show(CatalogLayer?.Main.Form);
		}
		this.form_HistogramViewer.Focus();
		// A minimized window is restored so that the focus call leaves it visible.
		if (this.form_HistogramViewer.WindowState == FormWindowState.Minimized)
		{
			this.form_HistogramViewer.WindowState = FormWindowState.Normal;
		}
	}

	// --------------------------------------------------------------------------------------------
	private void TransferFunctionUpdated(RasterTransferFunctionsSettings e, bool createUndo)
	{
		// The undo is recorded before assignment, so it captures the functions being replaced.
		if (createUndo)
		{
			CatalogLayer!.Main.UndoRedoManager.AddUndo(CreatePropertyChangeUndo(nameof(StretchFunctions)));
		}
		var f = e.Create();
		// Compares against the stored field rather than the getter, so no default functions are
		// created just for the comparison.
		if (f != this.stretchFunctions)
		{
			this.StretchFunctions = f;
			CatalogLayer.RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | CatalogLayer.UsedDrawPhases);
		}
	}

	// --------------------------------------------------------------------------------------------
	public override string ToString()
	{
		return RasterItem.Name;
	}

	// --------------------------------------------------------------------------------------------
	public void ExportToXml(LayerExportImportSettings exportSettings, XmlDocument XmlDoc, XmlNode itemsNode)
	{
		var itemNode = XmlHelper.createNode(XmlDoc, itemsNode, "Item");
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "Name", Name);

		// Stored relative to the export location; ImportFromXml resolves it back with
		// GetAbsolutePath.
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "File", exportSettings.GetRelativePath(FilePath));

		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "Active", IsActive);

		var rasterInfo = RasterInfo;

		XmlHelper.exportDEnvelope(exportSettings, XmlDoc, itemNode, "Extent", new DEnvelope(rasterInfo.Extent, rasterInfo.SpatRef));
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "Width", rasterInfo.Width);
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "Height", rasterInfo.Height);
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "BandCount", rasterInfo.BandCount);
		XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "PixelType", rasterInfo.PixelType);
		// NoDataValue is written only when the raster has one; import leaves it null when the
		// attribute is absent.
		if (rasterInfo.HasNoDataVal)
		{
			XmlHelper.exportAttribute(exportSettings, XmlDoc, itemNode, "NoDataValue", rasterInfo.DoubleNoDataValue);
		}

		// Cached stats may be missing, in which case no per-band stats are written.
		var stats = RasterItem.GetCachedOriginalStats();
		if (stats != null)
		{
			for (int i = 0; i < stats.Length; i++)
			{
				RasterInfoAndStats.ExportStats(exportSettings, XmlDoc, itemNode, i, stats[i], CustomValueTransfer);
			}
		}

		// The property bag goes last, after the raster description and the stats.
		PropBag.ExportPropertiesToXml(exportSettings, XmlDoc, itemNode);
	}

	// --------------------------------------------------------------------------------------------
	public static SimpleRasterCatalogItem? ImportFromXml(RasterCatalogCache catalogCache, LayerExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		string? name = null;
		// Name is optional, so Create falls back to a name derived from the file; File is a
		// required attribute.
		_ = XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Name", ref name, errorLogger);
		string? oldFilePath = null;
		_ = XmlHelper.importAttribute(importSettings, xmlNode, "File", ref oldFilePath, errorLogger);
		var filePath = importSettings.GetAbsolutePath(oldFilePath);

		DEnvelope? extent = null;
		_ = XmlHelper.importDEnvelope(importSettings, xmlNode, "Extent", ref extent, errorLogger);
		// The -1 sentinels, like PT_UNKNOWN below, mark missing values and block building
		// rasterInfo.
		int width = -1;
		_ = XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Width", ref width, errorLogger);
		int height = -1;
		_ = XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Height", ref height, errorLogger);
		int bandCount = -1;
		_ = XmlHelper.importOptionalAttribute(importSettings, xmlNode, "BandCount", ref bandCount, errorLogger);

		RasterPixelType pixelType = RasterPixelType.PT_UNKNOWN;
		_ = XmlHelper.importOptionalAttribute(importSettings, xmlNode, "PixelType", ref pixelType, errorLogger);
		double? noDataValue = null;
		double noDataVal = 0;
		if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "NoDataValue", ref noDataVal, errorLogger))
		{
			noDataValue = noDataVal;
		}
		BandStats[]? bandStats = null;
		RasterInformation? rasterInfo = null;
		// A stored description is used only when every part is present and valid; otherwise
		// rasterInfo and bandStats stay null and Create receives nulls.
		if (extent != null && width > 0 && height > 0 && bandCount > 0 && pixelType != RasterPixelType.PT_UNKNOWN)
		{
			bandStats = RasterInfoAndStats.ImportBandStats(importSettings, xmlNode, bandCount, errorLogger);
			rasterInfo = new(width, height, pixelType, noDataValue, bandCount, extent.Extent, extent.SpatRef);
		}

		var item = Create(catalogCache, filePath, rasterInfo, bandStats, name);

		double scale = 1.0;
		// ScaleFactor and Offset are applied only when present, so missing attributes keep the
		// defaults of 1.0 and 0.
		if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "ScaleFactor", ref scale, errorLogger))
		{
			item.ValueScaleFactor = scale;
		}
		double offset = 0;
		if (XmlHelper.importOptionalAttribute(importSettings, xmlNode, "Offset", ref offset, errorLogger))
		{
			item.ValueOffset = offset;
		}
		item.PropBag.ImportPropertiesFromXml(importSettings, xmlNode, errorLogger);

		// Passing null is accepted because PropValueEdited does not read its argument; it syncs
		// visibility with the imported CustomValueTransfer.
		item.PropValueEdited(null);

		bool active = false;
		// Active is read last and applied only when the attribute was read successfully.
		if (XmlHelper.importAttribute(importSettings, xmlNode, "Active", ref active, errorLogger))
		{
			item.IsActive = active;
		}

		return item;
	}

	// --------------------------------------------------------------------------------------------
	public virtual bool PerformChange(IUndoRedoOperation operation)
	{
		// Only property changes are handled; they report true even when the property is unknown,
		// so the operation counts as consumed.
		if (operation is PropertyChangeOperation propertyChangeOperation)
		{
			var propSpec = PropBag.getSpecIfAvailable(propertyChangeOperation.PropertyName);
			if (propSpec != null)
			{
				// Before overwriting, the current value is recorded as the opposite operation, so
				// undo and redo keep swapping values.
				if (propertyChangeOperation.CreateRedo)
				{
					CatalogLayer?.Main.UndoRedoManager.AddUndo(CreatePropertyChangeUndo(propSpec));
				}
				propSpec.Value = propertyChangeOperation.PropertyValue;
				PropValueEdited(propSpec);
				// Visibility and refresh run through PropValueEdited first, then listeners of the
				// bag are told it changed.
				PropBag.OnPropBagChanged();
			}
			return true;
		}
		return false;
	}

	// --------------------------------------------------------------------------------------------
	public IUndoRedoOperation? CreatePropertyChangeUndo(string propertyName)
	{
		var propSpec = PropBag.getSpecIfAvailable(propertyName);
		if (propSpec != null)
		{
			return CreatePropertyChangeUndo(propSpec);
		}
		return null;
	}

	// --------------------------------------------------------------------------------------------
	public IUndoRedoOperation? CreatePropertyChangeUndo(PropBag.APropSpec propSpec)
	{
		// Captures the property's current value, so the operation restores the state from before
		// the coming edit.
		return new PropertyChangeOperation(this, propSpec.Name, propSpec.DisplayName, propSpec.Value, true);
	}

	// --------------------------------------------------------------------------------------------
	protected override void Dispose(bool disposing)
	{
		// Closes the viewer only while it is still open; the reference is cleared either way so
		// that a later ShowCustomStretchEditor would create a new window.
		if (disposing)
		{
			if (this.form_HistogramViewer != null && !this.form_HistogramViewer.IsDisposed)
			{
				this.form_HistogramViewer.Close();
			}
			this.form_HistogramViewer = null;
		}

		base.Dispose(disposing);
	}
}



// ################################################################################################
public sealed class SketchStep
{
	// --------------------------------------------------------------------------------------------
	public readonly SketchSource SketchSource;

	/// <summary>
	/// The chosen snap position, kept alongside the candidate snaps it was picked from.
	/// </summary>
	public readonly DVector3 BestSnapPosition;
	public readonly List<SnapPosition> SnapPositions;

	/// <summary>
	/// Optional line segment; it is the only field that stays writable after construction.
	/// </summary>
	public DLine? LinePart;

	// --------------------------------------------------------------------------------------------
	public SketchStep(DVector3 bestSnapPosition, SketchSource sketchSource)
	{
		this.BestSnapPosition = bestSnapPosition;
		this.SketchSource = sketchSource;
		// An empty list, so SnapPositions is never null when this constructor is used; the other
		// constructor stores the list it is given.
		this.SnapPositions = new List<SnapPosition>(0);
	}
	// --------------------------------------------------------------------------------------------
	public SketchStep(DVector3 bestSnapPosition, List<SnapPosition> snapPositions, DLine? linePart, SketchSource sketchSource)
	{
		this.BestSnapPosition = bestSnapPosition;
		this.SketchSource = sketchSource;
		this.SnapPositions = snapPositions;
		this.LinePart = linePart;
	}
}
