/*
 * Shows a point cloud dataset as a map layer. In 2D map views it draws only the dataset's envelope
 * outline and an optional label. In the 3D view it loads the points into GPU instance buffers,
 * grouped in a grid of tiles, and draws each visible tile with its own level-of-detail step. The
 * envelope is reprojected to the map's spatial reference in OnSpatRefChanged; the world bounding
 * box wbbox is set from it there and narrowed in View3DStarted. The tile buffers are built on the
 * first render after disposeInstanceBuffers clears them, which most symbology setters do, so
 * colors are baked in again with the new settings. render and Intersect both walk the tiles
 * through enumerateBuffer, so picking tests the same tiles and instance steps that were drawn.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.PointCloud;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.UITypeEditors;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Data.Helpers;
using System.IO;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using WrappedLayerClassifiers = QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// Map layer backed by a CloudDataset. The 2D path works on the envelope only. The 3D path owns the
/// tile buffers and must release them through disposeInstanceBuffers so the session's loaded-byte
/// tally stays balanced.
/// </summary>
public class PointCloudLayer : DataLayer
{
    public const string DEFAULT_COLORRAMP = "heights3";

    public const string DEFAULT_COLORRAMP_BOXES = "rainbow";

    /// <summary>
    /// Polygon symbology used to outline the envelope in 2D, to draw its label and to build the
    /// tree node icon; it is set once in the constructor.
    /// </summary>
    private readonly Symbology? symbology;

    /// <summary>
    /// Passed to the symbology property-bag helpers for initialization and for property visibility.
    /// </summary>
    public readonly SymbologyPropertyType symbPropType;

    /// <summary>
    /// Envelope in the map's spatial reference once OnSpatRefChanged has run; it starts as the
    /// dataset's own envelope. 2D drawing, hit tests and the map extent all use it.
    /// </summary>
    private DEnvelope? envelope;

    private (Extent?, long) cachedPackSize;

    public override decimal SortIndex => 75m;

    /// <summary>
    /// The order of these steps matters. wbbox must exist before TransferFunction is set to null,
    /// because the default transfer function reads wbbox's Z range. Later, the property bag needs
    /// the attribute and list converters in place before visibility is computed.
    /// </summary>
    public PointCloudLayer(CloudDataset cloudDataset, MapViewerManager main, string name)
      : base(main, name, false)
    {
        this.CloudDataset = cloudDataset;
        this.envelope = cloudDataset.Envelope;
        Extent envelopeExtent = this.envelope.Extent;
        // Starts with the full envelope and the dataset's Z range. View3DStarted later narrows it
        // to the loaded 3D area.
        this.wbbox = new DBoundingBox(ref envelopeExtent, this.ZMin, this.ZMax);
        this.symbology = Symbology.GetDefaultPolygonSymbology(null, ColorHelpers.getRandomColor(), System.Drawing.Color.Transparent);
        SymbologyPropertyBagHelpers.InitSymbologyPropertyBag(this.propbag, this, this.symbology, this.symbPropType, this.Main.SymbolLists);
        this.propbag.addProperties(this, "General", [new PropGridAttribute()], false, false);
        this.propbag.Localize(BaseLayer.LocalizedLayerProperties);
        // Assigning through the property rather than the field fills tfAttr.ColorRamp from the
        // field's initial value.
        this.ColorRamp = this.colorRamp;
        // Null makes the setter build a default linear transfer from wbbox's minimum Z (mapped to
        // 0) to its maximum Z (mapped to 1).
        this.TransferFunction = null;
        // The transfer function editor reads these dataset statistics. The flag passed with them
        // is true only when the standard deviation is positive.
        this.tfAttr.Stats = new SimpleRasterStatsProvider([new SimpleStatsProvider(cloudDataset.Stats, cloudDataset.Stats.stdDev > 0.0)]);
        this.tfAttr.BandMapping = [0, -1, -1, -1];
        // Only these five point types are offered in the property grid, even though PointType
        // itself is an unrestricted property.
        List<PointType> pointTypeList = new List<PointType>();
        pointTypeList.Add(PointType.IFace);
        pointTypeList.Add(PointType.SphereInstances);
        pointTypeList.Add(PointType.DX);
        pointTypeList.Add(PointType.BasicPoints);
        pointTypeList.Add(PointType.DX_Points);
        this.propbag["PointType"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<PointType>().GetRestrictedList(pointTypeList));
        // Of the size units, only Meter and Scene can be chosen. GetAdjustedBoundingBox handles
        // those two and falls back to size 0 for any other.
        this.propbag["SizeUnit"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<SizeUnit>().GetRestrictedList(SizeUnit.Meter, SizeUnit.Scene));
        this.propbag["TransferFunction"].SetAttribute([this.tfAttr]);
        this.propbag["TransferFunction"].DefaultValue = this.transfer;
        ColorRampEntry colorRamp = ColorRampManager.Default.getColorRamp("rainbow");
        // Six colors are sampled evenly along the rainbow ramp at positions 0, 0.2, 0.4, 0.6, 0.8
        // and 1.0. The render-info overlay indexes them by a tile's step exponent.
        this.stepColors = new Color3[6];
        for (int index = 0; index < this.stepColors.Length; ++index)
        {
            this.stepColors[index] = colorRamp.getColor((double)(index / (float)(this.stepColors.Length - 1))).ToColor().ToColor3();
        }
        double? areaSize;
        double? lenSize;
        // Only when a metric area of the envelope can be computed does the default point size in
        // meters get derived from the point density.
        if (SpatRefHelpers.GetMetricMeasures(new DMultiPolygon(this.envelope.Extent, this.envelope.SpatRef),
                out areaSize, out lenSize, false) && areaSize.HasValue)
        {
            // The spacing estimate is 1.2 × sqrt(area / points). For example, 1,000,000 m² and
            // 10,000,000 points give 1.2 × sqrt(0.1) ≈ 0.38. That value is rounded by
            // GetNiceNumber and clamped to 0.01–1000, and it also becomes the grid's default.
            this.sizeMeter = MiscHelpers.Clamp((float)MiscHelpers.GetNiceNumber(1.2 * Math.Sqrt(areaSize.Value / this.PointCount), 2), 0.01f, 1000f);
            this.propbag["SizeMeter"].DefaultValue = this.sizeMeter;
        }
            
        // Visibility depends on PointType, SizeUnit, ColorMode and whether the 3D viewer is open,
        // so it has to be computed after all of those are set.
        this.UpdatePropertyVisibility();
        this.UpdateLayerIcon();
    }

    public CloudDataset CloudDataset { get; }

    /// <summary>
    /// Extends the base menu with entries that appear only under certain conditions. The properties
    /// entry is always added last.
    /// </summary>
    protected override LargeIconContextMenuStrip createContextMenu(IMapControl mapControl)
    {
        LargeIconContextMenuStrip contextMenu = base.createContextMenu(mapControl);
        // Export, import and apply entries for both layer properties and symbology are offered
        // only when the AddData extension is enabled.
        if (this.Main.AppConfig.IsExtensionEnabled("AddData"))
        {
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Save_Layer_File, null, new EventHandler(this.OnExportLayerFile));
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Export_Properties, null, new EventHandler(this.OnExportProperties));
            contextMenu.Items.Add(ResLibViewerStrings.Import_Properties, null, new EventHandler(this.OnImportProperties));
            contextMenu.Items.Add(ResLibViewerStrings.Apply_Properties_to, null, new EventHandler(this.OnApplyPropertiesTo));
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Export_Symbology, null, new EventHandler(this.OnExportSymbology));
            contextMenu.Items.Add(ResLibViewerStrings.Import_Symbology, null, new EventHandler(this.OnImportSymbology));
            contextMenu.Items.Add(ResLibViewerStrings.Apply_Symbology_to, null, new EventHandler(this.OnApplySymbologyTo));
        }
        // Opening the containing folder also needs a file path, which comes from the dataset.
        if (this.Main.AppConfig.IsExtensionEnabled("AddData") && this.FilePath != null)
        {
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Open_Containing_Folder, ResLibViewerImages.Folder, new EventHandler(this.OpenContainingFolder));
        }
        // The layer info viewer is offered only when there is info text to show.
        if (!string.IsNullOrEmpty(this.LayerInfo))
        {
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(ResLibViewerStrings.Show_Layer_Info, null, (e, args) => this.ShowLayerInfo(this.LayerInfo, this.Name + " " + ResLayerProperties.LayerInfo_DisplayName, ResLayerProperties.LayerInfo_DisplayName));
        }
        contextMenu.Items.Add(new ToolStripSeparator());
        contextMenu.Items.Add(ResLibViewerStrings.Properties, ResLibViewerImages.layer_settings, new EventHandler(this.OnLayerProperties));
        return contextMenu;
    }

    /// <summary>
    /// Serializes this layer's full property set to XML and applies it to every other
    /// PointCloudLayer that the predicate matches. Errors are collected in one logger and reported
    /// once at the end, instead of stopping at the first one.
    /// </summary>
    private void OnApplyPropertiesTo(object sender, EventArgs e)
    {
        ImportErrorLogger errorLogger = new ImportErrorLogger();
        try
        {
            // One settings object is used to build the XML and a separate one to apply it, so the
            // export and import sides do not share state.
            LayerExportImportSettings helperSettings = new LayerExportImportSettings(this.Main, new ExportImportSettings(null), true);
            LayerExportImportSettings importSettings = new LayerExportImportSettings(this.Main, new ExportImportSettings(null), true);
            this.ApplyPropertiesTo(new WrappedLayerClassifiers.PredicateLayerClassifier(l => l != this && l is PointCloudLayer), this.CreatePropertiesXmlNode(helperSettings), importSettings, errorLogger);
        }
        catch (Exception ex)
        {
            errorLogger.LogException(ex);
        }
        // Reports whatever was collected, including an exception caught above, in one global
        // message.
        errorLogger.GlobalLogErrorIfAny(null);
    }

    /// <summary>
    /// Same flow as OnApplyPropertiesTo, but only the symbology node is copied to the other point
    /// cloud layers.
    /// </summary>
    private void OnApplySymbologyTo(object sender, EventArgs e)
    {
        ImportErrorLogger errorLogger = new ImportErrorLogger();
        try
        {
            LayerExportImportSettings exportImportSettings = new LayerExportImportSettings(this.Main, new ExportImportSettings(null), true);
            // The predicate excludes this layer itself and any layer that is not a point cloud.
            this.ApplyPropertiesTo(new WrappedLayerClassifiers.PredicateLayerClassifier(l => l != this && l is PointCloudLayer), this.CreateSymbologyXmlNode(), exportImportSettings, errorLogger);
        }
        catch (Exception ex)
        {
            errorLogger.LogException(ex);
        }
        errorLogger.GlobalLogErrorIfAny(null);
    }

    /// <summary>
    /// Rebuilds the tree icon from the symbology's rectangle icon. It runs after each property edit
    /// so that symbology changes show in the tree.
    /// </summary>
    protected void UpdateLayerIcon()
    {
        this.NodeIcon = new ImageIconDrawer(this.symbology.GetRectangleIcon(SymbolCacheInstance.DefaultSymbolCacheInstance));
    }

    /// <summary>
    /// Each edit can change point type, size or shadow settings, so cached 3D shadow maps and
    /// viewsheds are invalidated first. The base then handles the edit, the map refresh is
    /// scheduled with a delay, and the icon is redrawn.
    /// </summary>
    public override void PropValueEdited(PropBag.APropSpec spec)
    {
        View3DSession? view3dSession = this.Main.View3dExtension?.Session;
        // The session is null while no 3D view runs, and then there is nothing to invalidate.
        if (view3dSession != null)
            view3dSession.InvalidateShadowMapsAndViewsheds();
        base.PropValueEdited(spec);
        this.Main.RefreshMapsIfNeededDelayed(this);
        this.UpdateLayerIcon();
    }

    /// <summary>
    /// Shows and hides grid properties to match the current settings. Changes are suspended while
    /// the flags are set and resumed in finally, so the bag is never left suspended if a step
    /// throws.
    /// </summary>
    public override void UpdatePropertyVisibility()
    {
        this.propbag.SuspendPropBagChanges();
        try
        {
            base.UpdatePropertyVisibility();
            SymbologyPropertyBagHelpers.UpdatePropertyVisibility(this.propbag, this.symbology, this.symbPropType, false);
            // The file path is shown only with the AddData extension, which matches the
            // file-related menu entries.
            this.propbag["FilePath"].Browsable = this.Main.AppConfig.IsExtensionEnabled("AddData");
            // All 3D symbology properties are hidden while no 3D viewer is open.
            bool is3dOpen = this.Main.Is3dViewerOpen;
            bool sizeRelevant = SimplePointSymbol3D.IsPointTypeRelevantForSize(this.pointType);
            this.propbag["LodFactor"].Browsable = is3dOpen;
            this.propbag["PointType"].Browsable = is3dOpen;
            this.propbag["ColorMode"].Browsable = is3dOpen;
            this.propbag["ShowRenderInfo"].Browsable = is3dOpen;
            // Size settings appear only for point types where size matters, and then only the
            // field that matches the chosen unit.
            this.propbag["SizeUnit"].Browsable = is3dOpen && sizeRelevant;
            this.propbag["SizeScene"].Browsable = is3dOpen && sizeRelevant && this.SizeUnit == SizeUnit.Scene;
            this.propbag["SizeMeter"].Browsable = is3dOpen && sizeRelevant && this.SizeUnit == SizeUnit.Meter;
            // The step size factor enlarges points in thinned tiles. It has an effect only when
            // level of detail is active, that is when LodFactor is above 0.
            this.propbag["InstanceStepSizeFactor"].Browsable = is3dOpen && sizeRelevant && this.LodFactor > 0f;
            // Shadows and shading share one visibility rule, decided by whether the point type can
            // take part in shadows.
            this.propbag["CastAndReceiveShadows"].Browsable = this.propbag["Shading"].Browsable = is3dOpen && SimplePointSymbol3D.IsPointTypeRelevantForShadows(this.pointType);
            // Eye-dome lighting is used in render only for the DX point type, and its factor only
            // when the lighting is switched on.
            this.propbag["EyeDomeLighting"].Browsable = is3dOpen && this.pointType == PointType.DX;
            this.propbag["EyeDomeLightingFactor"].Browsable = is3dOpen && this.EyeDomeLighting && this.pointType == PointType.DX;
            // Class colors, the color ramp and the transfer function are each shown only in the
            // color mode that uses them.
            this.propbag["UniqueValueColors"].Browsable = is3dOpen && this.colorMode == PointCloudColorMode.Classes;
            this.propbag["ColorRamp"].Browsable = is3dOpen && this.colorMode == PointCloudColorMode.HeightColormap;
            this.propbag["TransferFunction"].Browsable = is3dOpen && this.colorMode == PointCloudColorMode.HeightColormap;
        }
        finally
        {
            this.propbag.ResumePropBagChanges();
        }
    }

    public override string? DataSource => this.CloudDataset.FilePath;

    public override bool RemoveLayerCanBeUndone => false;

    protected override MapRefresh OnLayerSelectionChanged() => MapRefresh.Selection;

    /// <summary>
    /// These two phases match DrawSelections and DrawBgGraphics, which are the only 2D drawing this
    /// layer does.
    /// </summary>
    public override MapRefresh UsedDrawPhases => MapRefresh.Selection | MapRefresh.Background;

    /// <summary>
    /// Outlines the envelope with the shared selection symbology when the layer is selected and
    /// checked. A drawing exception goes to OnDrawException and does not propagate to the caller.
    /// </summary>
    public override void DrawSelections(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Renderer renderer)
    {
        try
        {
            // The envelope can be null; in that case nothing is drawn.
            if (this.envelope == null || !this.IsSelected || !nodeStates.IsChecked(this))
                return;
            renderer.DrawGeometry(this.envelope, mapInfo, this.Main.ViewingSettings.SelectedSymbology, 1f);
        }
        catch (Exception ex)
        {
            this.OnDrawException(ex);
        }
    }

    /// <summary>
    /// Draws the envelope outline with the layer's symbology inside its scale range, plus the layer
    /// name at the envelope's center when labels are on. Exceptions are handled the same way as in
    /// DrawSelections.
    /// </summary>
    public override void DrawBgGraphics(ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      Renderer renderer)
    {
        try
        {
            // The scale range is checked here but not in DrawSelections, so a selected layer is
            // outlined at any scale.
            if (this.envelope == null || !nodeStates.IsChecked(this) || !this.IsInScaleRange(mapInfo.MapScale))
                return;
            float symbScale = 1f;
            renderer.DrawGeometry(this.envelope, mapInfo, this.symbology, symbScale);
            // When labels are off, this returns right after the outline.
            if (!this.symbology.ShowLabel)
                return;
            int x;
            int y;
            // The label is placed at the pixel position of the envelope's center.
            mapInfo.MapToPixel(this.envelope.Extent.Center.X, this.envelope.Extent.Center.Y, out x, out y);
            renderer.DrawLabel(this.Name, x, y, mapInfo, this.symbology, symbScale);
        }
        catch (Exception ex)
        {
            this.OnDrawException(ex);
        }
    }

    public override DGeometry? GetInfoGeometry() => this.envelope;

    /// <summary>
    /// Point query: adds this layer, with no feature info, when the point lies on its envelope
    /// within the pick tolerance.
    /// </summary>
    public override void GetLayers(
      ILayerCheckStateProvider? nodeStates,
      DrawMapInfo mapInfo,
      DVector2 pos,
      LayerCollection layers)
    {
        BaseLayer topMostLayer = this.GetTopMostLayer(nodeStates, mapInfo, pos, out object featureInfo);
        if (topMostLayer == null)
            return;
        layers.Add(topMostLayer, featureInfo);
    }

    /// <summary>
    /// Extent query. Because &amp;&amp; binds tighter than ||, this returns when a state provider
    /// is given and the layer is not fully checked, or when the envelope misses the extent.
    /// includeBgLayers is not consulted.
    /// </summary>
    public override void GetLayers(
      ILayerCheckStateProvider? nodeStates,
      DrawMapInfo mapInfo,
      Extent extent,
      bool includeBgLayers,
      LayerCollection layers)
    {
        // A null nodeStates skips the check-state test, so only the envelope test is left.
        if (nodeStates != null && !nodeStates.IsFullyChecked(this) || !this.envelope.HitTest(extent))
            return;
        layers.Add(this);
    }

    /// <summary>
    /// Hit-tests the envelope, with the layer's whole envelope as the only possible feature.
    /// featureInfo is always null.
    /// </summary>
    public override BaseLayer? GetTopMostLayer(
      ILayerCheckStateProvider nodeStates,
      DrawMapInfo mapInfo,
      DVector2 pos,
      out object? featureInfo)
    {
        featureInfo = null;
        if (nodeStates == null || nodeStates.IsFullyChecked(this))
        {
            // Converts the snap distance from pixels to map units. For example, 5 px at a cell
            // size of 0.2 map units gives a tolerance of 1.
            double tol = this.Main.FeatureEditingSettings.SnapDistPixel * mapInfo.MinCellSize;
            if (this.envelope.HitTest(pos, tol))
                return this;
        }
        return null;
    }

    /// <summary>
    /// This is the dataset's own reference, not the map's; envelope holds the reprojected geometry.
    /// </summary>
    public override ISpatRef SpatialReference
    {
        get => this.CloudDataset.Envelope.SpatRef;
    }

    /// <summary>
    /// Brings the envelope into the map's reference and resets all 3D state derived from it. If
    /// reprojection throws, the user sees a 5-second message and the untransformed envelope is
    /// kept.
    /// </summary>
    public override void OnSpatRefChanged()
    {
        // When the references are equal, or no transform between them is possible, the dataset
        // envelope is used as it is.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(this.Main.SpatialReference, this.SpatialReference))
        {
            using (ICoordTransform reprojectionTransform = SpatRefHelpers.GetReprojectionTransform(this.SpatialReference, this.Main.SpatialReference))
            {
                try
                {
                    // NaN is passed as the second argument of CreateTransformedEnvelope.
                    this.envelope = this.CloudDataset.Envelope.CreateTransformedEnvelope(reprojectionTransform, double.NaN);
                }
                catch
                {
                    Main.ShowMessage(string.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, this.Name), 5000);
                    this.envelope = this.CloudDataset.Envelope;
                }
            }
        }
        else
            this.envelope = this.CloudDataset.Envelope;
        // Tiles were built with the old transform, so they are released and rebuilt on the next
        // render. The area of interest is cleared until View3DStarted sets it again.
        this.disposeInstanceBuffers();
        this.aoiExtent = Extent.Empty;
        this.checkAoiExtent = false;
        // wbbox is rebuilt from the new envelope and keeps the dataset's Z range.
        Extent envelopeExtent = this.envelope.Extent;
        this.wbbox = new DBoundingBox(ref envelopeExtent, this.ZMin, this.ZMax);
    }

    /// <summary>
    /// An unchecked layer contributes an empty extent. A null state provider counts the layer as
    /// checked.
    /// </summary>
    public override Extent GetMapExtent(ILayerCheckStateProvider nodeStates)
    {
        return nodeStates == null || nodeStates.IsChecked(this) ? this.envelope.Extent : Extent.Empty;
    }

    /// <summary>
    /// Writes the layer into XML in one of three ways. For a plain export, or a pack-and-go set to
    /// connection info only, it writes a relative file reference. For a compressed LAS file that
    /// needs no clipping, the original file is packed. In all other pack-and-go cases, the points
    /// are written in native format to a .pntc file, clipped and reprojected as needed.
    /// </summary>
    public override XmlNode ExportLayerToXml(
      LayerExportImportSettings exportSettings,
      XmlDocument XmlDoc,
      int ID)
    {
        XmlNode xmlNode = base.ExportLayerToXml(exportSettings, XmlDoc, ID);
        // The pack-and-go branch runs only when the layer's settings ask for data rather than just
        // connection info.
        if (exportSettings is PackAndGoSettings packSettings && !packSettings.GetPackAndGoLayerSettings(this).ConnectionInfoOnly)
        {
            PackAndGoLayerSettings settings = packSettings.GetPackAndGoLayerSettings(this);
            Extent envelopeExtent = this.envelope.Extent;
            // Clipping is needed only when a clip extent is set and it does not fully contain the
            // envelope.
            bool needsClip = settings.Extent.HasValue && !settings.Extent.Value.Contains(ref envelopeExtent);
            // A compressed LAS file is copied as it is, which applies even when the dataset's
            // reference differs from the map's.
            if (this.CloudDataset is LasCloudDataset cloudDataset && cloudDataset.IsCompressed && !needsClip)
            {
                // The size estimate passed to PackFile is the point count times the in-memory
                // CloudPoint size, not the file's size on disk.
                long storageSize = this.CloudDataset.PointCount * Unsafe.SizeOf<CloudPoint>();
                string packFileName = packSettings.PackFile(this.CloudDataset.FilePath, "PointClouds", new long?(storageSize));
                XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "File", packFileName);
                XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "PointCloudFormat", this.CloudDataset.Format);
                this.CloudDataset.ExportLoaderInfo(exportSettings, xmlNode);
            }
            else
            {
                // The .pntc name comes from the layer name, cleaned and made unique under the
                // PointClouds folder.
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(this.Name);
                string packFileName = packSettings.GetFreeFileName(Path.Combine("PointClouds", FileHelpers.CleanFileName(fileNameWithoutExtension, false) + ".pntc"));
                string fileName = packFileName;
                // Inside a shared binary storage the full relative path is the entry name. A
                // separate storage file uses only the bare file name.
                if (!packSettings.IsBinaryStorage)
                    fileName = Path.GetFileName(packFileName);
                // Takes the shared storage offered by the pack settings when binary storage is
                // used; otherwise it opens a separate storage file in the pack folder.
                using (SharedUsage<BinaryStorage> sharedUsage = packSettings.IsBinaryStorage ? packSettings.GetBinaryStorageUsageOffer().Take() : BinStoragePool.Default.OpenStorage(Path.Combine(packSettings.Folder, packFileName), true, 8, 0L))
                {
                    DEnvelope dEnvelope = this.CloudDataset.Envelope;
                    HugeList<CloudPoint> positions;
                    using (IReprojectionTransform ct = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(this.CloudDataset.Envelope.SpatRef, this.Main.SpatialReference))
                    {
                        // With no clipping and no reprojection, the dataset's point list is
                        // written directly without being copied.
                        if (!needsClip && ct == null)
                        {
                            positions = this.CloudDataset.Points;
                        }
                        else
                        {
                            // Otherwise a filtered copy is built, and the Z range is tracked from
                            // the points that are kept.
                            positions = new HugeList<CloudPoint>();
                            double minZ = double.MaxValue;
                            double maxZ = double.MinValue;
                            foreach (CloudPoint cloudPoint in this.CloudDataset.EnumeratePoints())
                            {
                                CloudPoint point = cloudPoint;

                                DVector3 dVector3 = point.Coordinate;
                                DVector2 position = dVector3.getVec2();
                                // XY is reprojected before the clip test, so the clip extent is
                                // compared in the map's reference.
                                if (ct != null)
                                    position = ct.Transform(position);
                                // Points outside the clip extent are dropped.
                                if (settings.Extent.HasValue)
                                {
                                    Extent pointExtent = settings.Extent.Value;
                                    if (!pointExtent.isPointInside(ref position))
                                        continue;
                                }
                                // A reprojected point is rebuilt with the new XY and keeps its Z,
                                // classification and color; without reprojection the original
                                // point is kept.
                                CloudPoint keptPoint = ct != null ? new CloudPoint() { Coordinate = new DVector3(ref position, point.Coordinate.Z), Classification = point.Classification, Color = point.Color } : point;
                                minZ = Math.Min(keptPoint.Coordinate.Z, minZ);
                                maxZ = Math.Max(keptPoint.Coordinate.Z, maxZ);
                                positions.Add(ref keptPoint);
                            }
                            // The output extent is the envelope's, intersected with the clip
                            // extent when one is set.
                            Extent extent = this.envelope.Extent;
                            if (settings.Extent.HasValue)
                            {
                                Extent clipExtent = settings.Extent.Value;
                                extent = Extent.Intersect(ref clipExtent, ref envelopeExtent);
                            }
                            // If no point is kept, minZ and maxZ stay at double.MaxValue and
                            // double.MinValue in the new envelope.
                            dEnvelope = new DEnvelope(extent, minZ, maxZ, this.envelope.SpatRef);
                        }
                    }
                    // The created object is not kept, so the export relies only on what its
                    // constructor does with the storage, the points and the envelope. Brotli is
                    // used for both compression settings.
                    new PointCloudDatasetObject(packSettings.ProcessInfo, sharedUsage.Resource, fileName, CompressionType.BrotliOptimal, CompressionType.BrotliOptimal, dEnvelope, positions, this.CloudDataset.Stats);
                    // The XML records the path relative to the export folder and marks the format
                    // as native.
                    XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "File", exportSettings.GetRelativePath(PathEx.Combine(exportSettings.Folder, packFileName), true));
                    XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "PointCloudFormat", PointCloudFormat.NativePointCloud);
                }
            }
        }
        else
        {
            // The reference to the source file is written relative to the export location,
            // together with the format and the dataset's loader info.
            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "File", exportSettings.GetRelativePath(this.DataSource, true));
            XmlHelper.exportAttribute(exportSettings, XmlDoc, xmlNode, "PointCloudFormat", this.CloudDataset.Format);
            this.CloudDataset.ExportLoaderInfo(exportSettings, xmlNode);
        }
        return xmlNode;
    }

    public override PackCapabilities PackCapabilities
    {
        get => PackCapabilities.GetDefaultPackCapabilities(this, true);
    }

    /// <summary>
    /// Rebuilds a layer from XML. A missing name falls back to the "unnamed" resource string, and a
    /// missing format falls back to Las. The file path is made absolute. If loading fails, the
    /// connection is confirmed again, and an empty answer skips the layer by returning null. Any
    /// other error is wrapped with the connection string in its message.
    /// </summary>
    public static BaseLayer? ImportLayerFromXml(
      LayerExportImportSettings importSettings,
      XmlNode xmlNode,
      ImportErrorLogger? errorLogger = null)
    {
        string unnamedWithNumber = ResLibGoStrings.unnamed;
        // The attribute is optional; when it is absent, the default set above is kept.
        XmlHelper.importAttribute<string>(importSettings, xmlNode, "Name", ref unnamedWithNumber, errorLogger);
        string connectionString = null;
        // The path is resolved to an absolute path only when the File attribute exists; otherwise
        // it stays null.
        if (XmlHelper.importAttribute<string>(importSettings, xmlNode, "File", ref connectionString, errorLogger))
            connectionString = importSettings.GetAbsolutePath(connectionString, true);
        PointCloudFormat format = PointCloudFormat.Las;
        XmlHelper.importAttribute<PointCloudFormat>(importSettings, xmlNode, "PointCloudFormat", ref format, errorLogger);
        try
        {
            CloudDataset cloudDataset;
            PointCloudLayer pointCloudLayer;
            try
            {
                // The first attempt calls ConfirmImportedLayerConnection with false as its last
                // argument, and then loads.
                importSettings.Main.ConfirmImportedLayerConnection(importSettings, unnamedWithNumber, ref connectionString, false);
                cloudDataset = CloudDatasetLoader.Load(format, connectionString, importSettings, xmlNode, errorLogger);
            }
            catch
            {
                // On failure the connection is confirmed again with true. Comparing against the
                // earlier path tells whether a different path came back.
                string previousConnectionString = connectionString;
                importSettings.Main.ConfirmImportedLayerConnection(importSettings, unnamedWithNumber, ref connectionString, true);
                // An empty or null path after the second confirmation makes the import return null
                // instead of throwing.
                if (string.IsNullOrEmpty(connectionString))
                    return null;
                // The same path would fail again, so the original exception is rethrown and
                // wrapped by the outer handler.
                if (connectionString == previousConnectionString)
                    throw;
                cloudDataset = CloudDatasetLoader.Load(format, connectionString, importSettings, xmlNode, errorLogger);
            }
            pointCloudLayer = new PointCloudLayer(cloudDataset, importSettings.Main, unnamedWithNumber);
            pointCloudLayer.ImportLayerPropertiesFromXml(importSettings, xmlNode, errorLogger);
            return pointCloudLayer;
        }
        catch (Exception ex)
        {
            // Wraps every failure, including the rethrow above, with the connection string.
            throw new Exception(string.Format(ResLibViewerStrings.Error_at_loading, connectionString), ex);
        }
    }

    /// <summary>
    /// Read-only in the grid; it shows the dataset's file path.
    /// </summary>
    [PropGrid]
    [NotCombineable]
    [Category("Source")]
    [Editor(typeof(TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public override string? FilePath => this.DataSource;

    /// <summary>
    /// Taken from the dataset. It is also the total used for the default size, the LOD estimate,
    /// tile sizing and the loaded-byte count.
    /// </summary>
    [PropGrid]
    [NotCombineable]
    [Category("Source")]
    public long PointCount => this.CloudDataset.PointCount;

    /// <summary>
    /// This and the following five extent properties read the dataset's own envelope, not the
    /// reprojected one. Each returns NaN when reading the envelope throws.
    /// </summary>
    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double XMin
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.XMin;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double YMin
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.YMin;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double XMax
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.XMax;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double YMax
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.YMax;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double ZMin
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.ZMin;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    [PropGrid]
    [NotCombineable]
    [Category("Extent")]
    public double ZMax
    {
        get
        {
            try
            {
                return this.CloudDataset.Envelope.ZMax;
            }
            catch
            {
            }
            return double.NaN;
        }
    }

    /// <summary>
    /// A negative value means the factor is not yet set; View3DStarted then derives one from the
    /// point count. 0 turns level of detail off, and values above 0 thin distant tiles.
    /// </summary>
    [PropGrid]
    [Category("Symbology3D")]
    [NumberEditorInfo(0.0, 50.0, 0)]
    public float LodFactor { get; set; } = -1f;

    protected PointType pointType;
    /// <summary>
    /// Target number of points per tile, handed to BuildTileBuffers when the tile grid is sized.
    /// </summary>
    private int maxCountPerBuffer;
    private PointCloudColorMode colorMode;
    private string colorRamp = ColorRampManager.Default.CheckColorRampName("heights2");
    private RasterTransferFunctions? transfer;
    private UniqueValueColors? uniqueValueColors;
    /// <summary>
    /// The loaded world extent of the 3D view when it clips to that extent; otherwise empty.
    /// </summary>
    private Extent aoiExtent;
    /// <summary>
    /// True only when the 3D view clips and the area of interest does not contain the whole
    /// envelope. It switches on the per-point containment test during the tile build.
    /// </summary>
    private bool checkAoiExtent;
    /// <summary>
    /// Result of View3DStarted's overlap test, exposed through IsIn3DExtent.
    /// </summary>
    private bool isIn3DExtent;
    /// <summary>
    /// World bounding box of the drawn data. It is empty when the layer lies outside the 3D extent,
    /// and render and Intersect then return at once.
    /// </summary>
    private DBoundingBox wbbox;
    private RasterTransferFunctionsAttribute tfAttr = new();
    private readonly Color3[] stepColors;
    private MaterialShaderData material;
    /// <summary>
    /// Default means not built; render builds the buffers on its next call. An empty array means
    /// built with no points.
    /// </summary>
    private ImmutableArray<TileBuffer> instanceBuffers;
    /// <summary>
    /// Bytes last added to the session's tally. disposeInstanceBuffers subtracts the same amount.
    /// </summary>
    private long loadedBytes;
    /// <summary>
    /// These two counters are reset and filled by each enumerateBuffer pass and shown in the render
    /// info.
    /// </summary>
    private int tileCount;
    private int pointCount;

    [PropGrid]
    [Category("Symbology3D")]
    public PointType PointType
    {
        get => this.pointType;
        set => this.pointType = value;
    }

    protected bool shading;

    [PropGrid]
    [Category("Symbology3D")]
    public bool Shading
    {
        get => this.shading;
        set => this.shading = value;
    }

    [PropGrid]
    [Category("Symbology3D")]
    public bool CastAndReceiveShadows { get; set; } = true;

    protected bool eyeDomeLighting;

    [PropGrid]
    [Category("Symbology3D")]
    public bool EyeDomeLighting
    {
        get => this.eyeDomeLighting;
        set => this.eyeDomeLighting = value;
    }

    /// <summary>
    /// Multiplied by 100 and divided by the dataset size in render to give the eye-dome strength
    /// sent to the shader.
    /// </summary>
    public float eyeDomeLightingFactor;

    [PropGrid]
    [Category("Symbology3D")]
    [NumberEditorInfo(0.0, 10.0, 2)]
    public float EyeDomeLightingFactor
    {
        get => this.eyeDomeLightingFactor;
        set => this.eyeDomeLightingFactor = value;
    }

    public float eyeDomeLightingMin;

    /// <summary>
    /// Not shown in the grid; render passes it unchanged to DrawPoints.
    /// </summary>
    public float EyeDomeLightingMin
    {
        get => this.eyeDomeLightingMin;
        set => this.eyeDomeLightingMin = value;
    }

    public SizeUnit sizeUnit;

    [PropGrid]
    [Category("Symbology3D")]
    public SizeUnit SizeUnit
    {
        get => this.sizeUnit;
        set => this.sizeUnit = value;
    }

    protected float sizeMeter;

    [PropGrid]
    [Category("Symbology3D")]
    [NumberEditorInfo(0.0, 1000.0, 2)]
    public float SizeMeter
    {
        get => this.sizeMeter;
        set => this.sizeMeter = value;
    }

    protected float sizeScene;

    [PropGrid]
    [Category("Symbology3D")]
    [NumberEditorInfo(0.0, 100.0, 2)]
    public float SizeScene
    {
        get => this.sizeScene;
        set => this.sizeScene = value;
    }

    /// <summary>
    /// The hidden scale is the scene size times 1.25. For example, SizeScene 2 reads as 2.5, and
    /// setting 5 stores a SizeScene of 4.
    /// </summary>
    [PropGrid]
    [NotExportable]
    [Browsable(false)]
    public float SizeScale
    {
        get => this.sizeScene * 1.25f;
        set => this.sizeScene = value / 1.25f;
    }

    [PropGrid]
    [Category("Symbology3D")]
    [NumberEditorInfo(0.0, 1.0, 2)]
    public float InstanceStepSizeFactor { get; set; } = 0.5f;

    /// <summary>
    /// Changing the tile capacity drops the built tiles so they are rebuilt with the new grid.
    /// </summary>
    public int MaxCountPerBuffer
    {
        get => this.maxCountPerBuffer;
        set
        {
            this.maxCountPerBuffer = value;
            this.disposeInstanceBuffers();
        }
    }

    /// <summary>
    /// Colors are baked into the instances, so a new mode drops the buffers.
    /// </summary>
    [PropGrid]
    [Category("Symbology3D")]
    public PointCloudColorMode ColorMode
    {
        get => this.colorMode;
        set
        {
            this.colorMode = value;
            this.disposeInstanceBuffers();
        }
    }

    [PropGrid]
    [Category("Symbology3D")]
    [Editor(typeof(ColorRampGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ColorRampStringConverter))]
    public string ColorRamp
    {
        // The getter returns only the name. The setter also updates tfAttr's ramp, which both the
        // editor and render read.
        get => this.colorRamp;
        set
        {
            this.colorRamp = value;
            this.tfAttr.ColorRamp = ColorRampManager.Default.getColorRamp(this.colorRamp);
            this.disposeInstanceBuffers();
        }
    }

    [PropGrid]
    [Category("Symbology3D")]
    [NotCombineable]
    [Editor(typeof(RasterTransferFunctionsEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public RasterTransferFunctions? TransferFunction
    {
        get => this.transfer;
        // Assigning the same non-null instance does nothing. Anything else, including null,
        // replaces the function and drops the buffers.
        set
        {
            if (this.transfer == value && value != null)
                return;
            // The default is linear over wbbox's Z range. For example, with Z from 100 to 300, a
            // point at 200 maps to 0.5 on the ramp.
            if (value == null)
                this.transfer = new RasterTransferFunctions([new BandTransferFunction([new DVector2(this.wbbox.Min.Z, 0.0), new DVector2(this.wbbox.Max.Z, 1.0)])]);
            else
                this.transfer = value;
            this.disposeInstanceBuffers();
        }
    }

    [PropGrid]
    [Category("Symbology3D")]
    [NotCombineable]
    [Editor(typeof(UniqueValueColorsTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public UniqueValueColors? UniqueValueColors
    {
        get => this.uniqueValueColors;
        set
        {
            // Null becomes an empty collection, so render can always look up and add class colors.
            // During a build, classes seen for the first time receive random colors.
            if (value == null)
                value = new UniqueValueColors();
            this.uniqueValueColors = value;
            this.disposeInstanceBuffers();
        }
    }

    [PropGrid]
    [Category("Symbology3D")]
    public bool ShowRenderInfo { get; set; } = false;


    /// <summary>
    /// Prepares the layer for a 3D session. It sets the LOD factor if still unset, limits wbbox to
    /// the loaded world extent when the view clips, and drops the buffers so they are rebuilt for
    /// this session.
    /// </summary>
    public override void View3DStarted(View3DSession session)
    {
        if ((double)this.LodFactor < 0.0)
        {
            // For example, 10,000,000 points with a performance rating of 100 give 10,000,000 /
            // 100 / 5000 = 20.
            this.LodFactor = this.PointCount / session.Config.PerformanceRating / 5000L;
            this.UpdatePropertyVisibility();
        }
        // Without clipping, the area of interest is empty and the layer always counts as inside.
        this.aoiExtent = session.Transform.ClipWithLoadedWorldExtent ? session.Transform.LoadedWorldExtent : Extent.Empty;
        Extent extent = this.envelope.Extent;
        this.isIn3DExtent = !session.Transform.ClipWithLoadedWorldExtent || Extent.Intersects(ref this.aoiExtent, ref extent);
        if (this.isIn3DExtent)
        {
            // The per-point test is needed only when the area of interest cuts through the
            // envelope. In that case wbbox is limited to their intersection and keeps the
            // dataset's Z range.
            this.checkAoiExtent = session.Transform.ClipWithLoadedWorldExtent && !this.aoiExtent.Contains(ref extent);
            if (this.checkAoiExtent)
                extent = Extent.Intersect(ref extent, ref this.aoiExtent);
            this.wbbox = new DBoundingBox(ref extent, this.ZMin, this.ZMax);
        }
        else
        {
            // An empty box makes render and Intersect skip the layer for this session.
            this.wbbox = DBoundingBox.Empty;
        }
        // This also runs after the first LOD estimate, so no tiles from an earlier session
        // survive.
        this.disposeInstanceBuffers();
    }

    public override bool IsIn3DExtent => this.isIn3DExtent;

    public override bool CanDraw3D => true;

    public sealed override DBoundingBox WorldBBox => this.wbbox;

    /// <summary>
    /// Shadows need both the user setting and a point type that can take part in shadows.
    /// </summary>
    protected bool IsCastAndReceiveShadowsActive()
    {
        return this.CastAndReceiveShadows && SimplePointSymbol3D.IsPointTypeRelevantForShadows(this.pointType);
    }

    /// <summary>
    /// Widens the shadow-map box to include this layer when it casts shadows.
    /// </summary>
    public override void DetermineShadowMapBBox(
      ref DBoundingBox bbox,
      ref float preferredResolution,
      ref bool viewDependent)
    {
        if (!this.IsCastAndReceiveShadowsActive())
            return;
        // With level of detail active, the points drawn depend on the viewer's position, so the
        // shadow map has to follow the view.
        if ((double)this.LodFactor > 0.0)
            viewDependent = true;
        bbox.Include(ref this.wbbox);
    }

    /// <summary>
    /// Tile positions are stored in local coordinates, so a change in local scaling makes them
    /// stale.
    /// </summary>
    public override void LocalScalingChanged() => this.disposeInstanceBuffers();

    /// <summary>
    /// Disposes every GPU tile buffer, marks the array as not built and removes its bytes from the
    /// session's tally. It does nothing when nothing is built, so repeated calls are harmless.
    /// </summary>
    protected void disposeInstanceBuffers()
    {
        if (this.instanceBuffers.IsNotDefault<TileBuffer>())
        {
            foreach (TileBuffer instanceBuffer in this.instanceBuffers)
                instanceBuffer.Dispose();
            this.instanceBuffers = default(ImmutableArray<TileBuffer>);
            // The amount subtracted is the amount that render added, which keeps the session's
            // loaded-byte total balanced.
            this.Main.View3dExtension.Session.Content.SubtractLoadedBytes(this.loadedBytes);
            this.loadedBytes = 0L;
        }
    }

    protected override void disposeResources() => this.disposeInstanceBuffers();

    /// <summary>
    /// Returns the local bounding box of the data, grown so that point sprites at the edge still
    /// count as inside. It also returns the half point size and the larger horizontal side of the
    /// data, which callers use as datasetSize.
    /// </summary>
    public BoundingBox GetAdjustedBoundingBox(ViewSettings activeView, out float size, out float datasetSize)
    {
        // The box is taken relative to the view origin, in local units.
        BoundingBox localFromWorld = activeView.Transform.getLocalFromWorld(in activeView.vOrigin, in this.wbbox);
        Vector3 vector = localFromWorld.Max - localFromWorld.Min;
        datasetSize = Math.Max(vector.X, vector.Y);
        // IFace takes its size from the view's pixel factor for the box. The other point types use
        // half the metric size or half the scene size, and the scene size is scaled by the loaded
        // extent's length.
        switch (this.pointType)
        {
            case PointType.IFace:
                size = activeView.GetToPixelFactor(in localFromWorld);
                break;
            default:
                if (this.sizeUnit == SizeUnit.Meter)
                {
                    size = 0.5f * this.sizeMeter;
                    break;
                }
                if (this.sizeUnit == SizeUnit.Scene)
                {
                    size = 0.5f * this.sizeScene * activeView.Transform.LoadedLocalExtentMaxLenThousands;
                    break;
                }
                size = 0.0f;
                break;
        }
        Vector3 grownSize;
        // With level of detail active, points in distant tiles are drawn larger. The box is grown
        // by the largest step this view could use so that culling stays conservative.
        if (this.pointType != PointType.IFace && (double) this.InstanceStepSizeFactor > 0.0 && (double) this.LodFactor > 0.0)
        {
            Vector3 vector3 = localFromWorld.GetCenter() - activeView.vHead;
            // The distance here is the horizontal distance from the eye to the box center plus the
            // box's horizontal diagonal, a larger value than the per-tile distance in
            // enumerateBuffer.
            float distance = vector3.ToVector2().Length() + vector.ToVector2().Length();
            int lodFactor = Math.Max(1, (int) ((double) this.LodFactor * (double) distance / (double) datasetSize));
            int stepExponent = Math.Min(6, (int) Math.Round(Math.Log(lodFactor, 2.0)));
            // Example: LodFactor 10, distance 3000 and datasetSize 1000 give 30. log2(30) ≈ 4.9
            // rounds to 5, and with a step factor of 0.5 the size grows by 1.5^5 ≈ 7.6.
            grownSize = new Vector3(size * (float) Math.Pow((double) (1f + this.InstanceStepSizeFactor), stepExponent));
        }
        else
            grownSize = new Vector3(size);
        // Expanded grows the box by the grown size on each side.
        localFromWorld = localFromWorld.Expanded(in grownSize);
        return localFromWorld;
    }

    /// <summary>
    /// Draws the layer in a 3D view. The tiles are built lazily: points are reprojected, limited to
    /// the area of interest, colored and bucketed into tiles. The visible tiles are then drawn
    /// through enumerateBuffer, optionally followed by box outlines colored by LOD step.
    /// </summary>
    protected override unsafe void render(ViewSettings view, ID3D11DeviceContext context)
    {
        bool shadowsActive = this.IsCastAndReceiveShadowsActive();
        // A shadow-map pass skips layers that do not cast shadows, and an empty wbbox means the
        // layer lies outside the 3D extent.
        if (view.vpType == VPType.vpShadowMap && !shadowsActive || this.wbbox.isEmpty)
            return;
        float size;
        float datasetSize;
        BoundingBox adjustedBoundingBox = this.GetAdjustedBoundingBox(view, out size, out datasetSize);
        // The whole layer is culled first against the grown box, before any tile work.
        if (!Collision.FrustumIntersectsBox(in view.Frustum, in adjustedBoundingBox))
            return;
        Vector3 localPosition;
        DVector3 wbboxMin = this.wbbox.Min;
        // The build happens on the first render after the buffers were dropped, while a progress
        // indicator is shown.
        if (this.instanceBuffers.IsDefault)
        {
            // The progress scope is created at Trace log level.
            using (ProcessInfo.Create(out ProcessInfo processInfo, ResLibGoDataStrings.Loading_Data___, null, null, null, LogLevel.Trace, null))
            {
                using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Blocks))
                {
                    QUARONEX.LibGo.Drawing.ColorRamp asRamp = this.tfAttr.ColorRamp;
                    BandTransferFunction transfer = this.transfer.Transfers[0];
                    Color4 byteVector4 = Color4Ex.White4;

                    // The grid spans wbbox relative to its own minimum. Positions are also stored
                    // relative to wbbox.Min, which keeps float values small.
                    BuildTileBuffers environmentBuffers = new(
                        view.Transform.getLocalFromWorld(in wbboxMin, in this.wbbox),
                        this.CloudDataset.PointCount,
                        this.maxCountPerBuffer);

                    using (Disposer disposer = new Disposer())
                    {
                        ICoordTransform innerCt = null;
                        // The transform is needed only when the dataset's reference differs from
                        // the map's. When possible, an approximate transform is built from the
                        // envelope's corners; the disposer releases both transforms after the
                        // build.
                        if (!SpatRefHelpers.IsEqualOrCannotTransform(this.SpatialReference, this.Main.SpatialReference))
                        {
                            innerCt = disposer.Register<ICoordTransform>(
                                SpatRefHelpers.GetReprojectionTransform(this.SpatialReference, this.Main.SpatialReference));

                            DVector2[] corners = this.CloudDataset.Envelope.Extent.getCorners();
                            if (innerCt != null && innerCt.CanCreateFasterApproxTransform)
                            {
                                DVector2[] apprCorners;
                                bool exact;
                                innerCt = disposer.Register<ICoordTransform>(innerCt.CreateFastApproxTransform(corners, out apprCorners, out exact));
                            }
                        }
                        foreach (CloudPoint cloudPoint in this.CloudDataset.EnumeratePoints())
                        {
                            DVector3 dVector3 = cloudPoint.Coordinate;
                            // Only XY is reprojected; Z stays as stored.
                            if (innerCt != null)
                                dVector3.setVec2(innerCt.Transform(dVector3.getVec2()));
                            // The containment test runs only when the area of interest cuts the
                            // envelope, and runs on the reprojected coordinates.
                            if (!this.checkAoiExtent || this.aoiExtent.isPointInside(dVector3.X, dVector3.Y))
                            {
                                localPosition = view.Transform.getLocalFromWorld(in wbboxMin, in dVector3);

                                // The color is fixed per instance at build time. A mode not listed
                                // here keeps the previous point's color, which starts as white.
                                switch (this.colorMode)
                                {
                                    case PointCloudColorMode.SourceColor:
                                        byteVector4 = cloudPoint.Color.ToColor4();
                                        break;
                                    case PointCloudColorMode.HeightColormap:
                                        double t = transfer.Transfer(dVector3.Z);
                                        byteVector4 = asRamp.getColor(t).ToARGB().ToColor4();
                                        break;
                                    case PointCloudColorMode.Classes:
                                        // A class met for the first time gets a random color,
                                        // which is stored so that all of its points and later
                                        // builds match.
                                        if (!this.uniqueValueColors.TryGetValue(cloudPoint.Classification, out ColorWithName dcolor))
                                        {
                                            dcolor = new ColorWithName(ColorHelpers.getRandomARGB(), null);
                                            this.uniqueValueColors.Add(cloudPoint.Classification, dcolor);
                                        }
                                        byteVector4 = dcolor.Color.ToColor4();
                                        break;
                                }

                                // Every instance is stored with size 1; the drawn size comes from
                                // the parameters passed to DrawPoints.
                                var InstancePositionSizeColor = new InstancePositionSizeColor(localPosition, 1f, byteVector4);
                                environmentBuffers.Add(in InstancePositionSizeColor);
                            }
                        }
                        // Empty tiles are dropped during Build, so buffer indices do not follow
                        // grid cells.
                        ImmutableArray<TileBuffer> immutableArray = environmentBuffers.Build(view.Content.Device);
                        this.instanceBuffers = immutableArray;
                        // The byte count uses the dataset's full PointCount, not the number of
                        // points kept.
                        this.loadedBytes = this.CloudDataset.PointCount * Unsafe.SizeOf<InstancePositionSizeColor>();
                        view.Content.AddLoadedBytes(this.loadedBytes);
                    }
                }
            }
        }
        // Nothing was kept, for example when every point fell outside the area of interest.
        if (this.instanceBuffers.Length <= 0)
            return;
        // Moves tile-local positions, which are relative to wbbox.Min, into the view-origin frame
        // through the world matrix.
        Vector3 originOffset = view.Transform.getLocalFromWorld(in view.vOrigin, in wbboxMin);
        SharedShaderParameters content = view.Content.SharedShaderParameters;
        content.SetWorldMatrix(context, in originOffset);
        float eyeDomeFactor = 0.0f;
        // Eye-dome strength scales inversely with the data size. For example, factor 1.5 over 2000
        // local units gives 1.5 × 100 / 2000 = 0.075.
        if (this.eyeDomeLighting && this.pointType == PointType.DX)
            eyeDomeFactor = this.eyeDomeLightingFactor * 100f / datasetSize;
        this.material.AlbedoFactor = Color3Ex.White3;
        content.Material.SetValue(context, in this.material);
        // enumerateBuffer is passed unevaluated, so tile culling and the step choice happen while
        // DrawPoints iterates.
        view.Content.DrawPoints(view, context, this.pointType, view.EffectMode.WithLight(this.shading).WithShadowOrViewshed(shadowsActive), size, this.InstanceStepSizeFactor, eyeDomeFactor, this.eyeDomeLightingMin, enumerateBuffer(view, originOffset, size, datasetSize));
        // The overlay and HUD text appear only in normal views and only when requested.
        if (!this.ShowRenderInfo || view.vpType == VPType.vpShadowMap)
            return;
        View3DSession view3dSession = this.Main.View3dExtension.Session;
        if (view3dSession == null)
            return;
        PositionEffect effectPosition = view.Content.EffectPosition;
        // The unit box-line buffer is stretched over each visible tile's box to draw its outline
        // without shadows.
        effectPosition.SetShaders(context, Vortice.Direct3D.PrimitiveTopology.LineList, view.EffectMode.NoShadowOrViewshed());
        foreach (DrawInstancesInfo<InstancePositionSizeColor> instancesInfo in enumerateBuffer(view, originOffset, size, datasetSize))
        {
            BoundingBox localFromWorld = this.instanceBuffers[instancesInfo.Index].BBox;
            Vector3 boxSize = localFromWorld.Max - localFromWorld.Min;
            Vector3 boxMin = localFromWorld.Min + originOffset;
            content.SetWorldMatrix(context, in boxSize, in boxMin);
            // The color comes from the step exponent. Steps 1 to 32 map to the rainbow samples,
            // and step 64 (exponent 6) lies past the six entries and is drawn white.
            int stepExponent = MiscHelpers.Log2(instancesInfo.InstanceStep);
            this.material.AlbedoFactor = stepExponent < this.stepColors.Length ? this.stepColors[stepExponent] : Color3Ex.White3;
            content.Material.SetValue(context, in this.material);
            effectPosition.Draw(context, view.Content.VbBoxLines01);
        }
        // The counts come from the enumeration just completed in the loop above, which reset them.
        view3dSession.HUD.AddRenderInfo($"{Name}: {tileCount} Tiles; {pointCount} Points");

    }

    /// <summary>
    /// Yields the tiles whose grown box lies in the view frustum, each with an instance step of 2^k
    /// that grows with distance. tileCount and pointCount are reset and then updated as iteration
    /// proceeds. Both render and Intersect consume this sequence.
    /// </summary>
    private IEnumerable<DrawInstancesInfo<InstancePositionSizeColor>> enumerateBuffer(
      ViewSettings view,
      Vector3 translation,
      float baseSize,
      float datasetSize)
    {
        tileCount = 0;
        pointCount = 0;
        Vector3 vHead = view.vHead;

        // The same di is filled again for each tile. Index advances for every tile, including
        // culled ones, so it always matches the tile's position in instanceBuffers.
        DrawInstancesInfo<InstancePositionSizeColor> di = new DrawInstancesInfo<InstancePositionSizeColor>()
        {
            InstanceStep = 1
        };
        di.Index = 0;
        // Sizes grow with the step only for non-IFace types with level of detail active; otherwise
        // every tile uses the base size.
        float instanceStepSizeFactor = this.pointType != PointType.IFace && (double)this.LodFactor > 0.0 ? this.InstanceStepSizeFactor : 0.0f;
        Vector3 size = new Vector3(baseSize);
        int currentStep = 1;
        foreach (TileBuffer instanceBuffer in this.instanceBuffers)
        {
            BoundingBox boundingBox1 = instanceBuffer.BBox;

            boundingBox1 = boundingBox1.Added(in translation);

            float tileWidth = boundingBox1.Max.X - boundingBox1.Min.X;
            // The horizontal vector from each tile's center to the eye decides that tile's step.
            Vector3 v1 = vHead - 0.5f * (boundingBox1.Max + boundingBox1.Min);
            Vector2 vector2 = new Vector2(v1.X, v1.Y);
            // Subtracting the tile width favors large tiles. Near or inside a tile the distance
            // turns negative, and lodFactor is then clamped to 1.
            float distance = vector2.Length() - tileWidth;
            int lodFactor = Math.Max(1, (int)((double)this.LodFactor * (double)distance / (double)datasetSize));
            int stepExponent = Math.Min(6, (int)Math.Round(Math.Log(lodFactor, 2.0)));
            // Example: LodFactor 10, datasetSize 1000 and distance 400 give 4, log2(4) = 2, so
            // step 4. Every fourth instance is drawn, and with factor 0.5 the size grows by 1.5² =
            // 2.25. The step is capped at 64.
            int tileStep = 1 << stepExponent;
            // The size is recomputed only when the step changes from the previous tile's.
            if (tileStep != currentStep && (double)instanceStepSizeFactor > 0.0)
            {
                currentStep = tileStep;
                size = new Vector3(baseSize * (float)Math.Pow((double)(1f + instanceStepSizeFactor), stepExponent));
            }
            // Culling uses the tile box grown by the current point size, so points on the tile's
            // edge are not lost.
            boundingBox1 = boundingBox1.Expanded(in size);
            if (Collision.FrustumIntersectsBox(in view.Frustum, in boundingBox1))
            {
                    di.InstanceStep = tileStep;
                    di.Buffer = instanceBuffer.Buffer;
                    tileCount++;
                    // Counts the instances drawn at this step, at least 1. For example, 10,000
                    // points at step 8 give 1,250.
                    pointCount += Math.Max(1, di.Buffer.ElementCount / di.InstanceStep);
                yield return di;
            }
            ++di.Index;
        }
    }

    /// <summary>
    /// Picks the nearest point that is drawn. It rejects early against the grown layer box, then
    /// tests every step-th instance of each visible tile as a box around the point. The returned
    /// info carries the tile index, not the point index.
    /// </summary>
    public override BaseLayer? Intersect(
      ViewSettings view,
      in DRay ray,
      IntersectMode isecMode,
      out IntersectInformation closestii)
    {
        // Outside the 3D extent the layer cannot be hit.
        if (this.wbbox.isEmpty)
            return BaseLayer.NoIntersection(out closestii);
        float size;
        BoundingBox localFromWorld = this.GetAdjustedBoundingBox(view, out size, out float _);
        Ray localFromWorld1 = view.Transform.getLocalFromWorld(view.vOrigin, ray);
        float dist;
        // A hit distance beyond 1.0 along the ray also counts as a miss.
        if (!Collision.RayIntersectsBox(in localFromWorld1, in localFromWorld, out dist) || (double)dist > 1.0)
            return BaseLayer.NoIntersection(out closestii);
        closestii = IntersectInformation.NoIntersection;
        BaseLayer layer = null;
        if (this.instanceBuffers.IsNotDefault<TileBuffer>())
        {
            DVector3 wbboxMin = this.wbbox.Min;
            Vector3 localFromWorld2 = view.Transform.getLocalFromWorld(view.vOrigin, in wbboxMin);
            // The adjusted box's larger horizontal side takes the place of datasetSize here, so
            // the steps are chosen on the same scale as in render.
            float boxSize = Math.Max(localFromWorld.Max.X - localFromWorld.Min.X, localFromWorld.Max.Y - localFromWorld.Min.Y);
            Vector3 pickSize = new Vector3(size);
            int instanceStep = 1;
            float instanceStepSizeFactor = this.pointType != PointType.IFace && (double)this.LodFactor > 0.0 ? this.InstanceStepSizeFactor : 0.0f;
            // Only instances drawn in the current view are tested, with the same steps as
            // enumerateBuffer.
            foreach (DrawInstancesInfo<InstancePositionSizeColor> instancesInfo in enumerateBuffer(view, localFromWorld2, size, boxSize))
            {
                int tileStep = instancesInfo.InstanceStep;
                ImmutableArray<InstancePositionSizeColor> instances = this.instanceBuffers[instancesInfo.Index].Instances;
                if (tileStep != instanceStep && (double)instanceStepSizeFactor > 0.0)
                {
                    instanceStep = tileStep;
                    int stepExponent = MiscHelpers.Log2(instanceStep);
                    pickSize = new Vector3(size * (float)Math.Pow((double)instanceStepSizeFactor + 1.0, stepExponent));
                }
                // Skipping by tileStep matches the thinning of the drawn instances.
                for (int index = 0; index < instances.Length; index += tileStep)
                {
                    Vector3 center = instances[index].Position + localFromWorld2;
                    // IFace points have a size that depends on the view, so each one gets its own
                    // pick box.
                    if (this.pointType == PointType.IFace)
                        pickSize = new Vector3(view.GetToPixelFactor(center));
                    BoundingBox boundingBox = new BoundingBox(center - pickSize, center + pickSize);
                    // Using <= means a later hit at an equal distance replaces the earlier one.
                    if (Collision.RayIntersectsBox(in localFromWorld1, in boundingBox, out dist) && (double)dist <= closestii.Dist)
                    {
                        layer = this;
                        closestii = new IntersectInformation(in ray, (double)dist, instancesInfo.Index);
                    }
                }
            }
        }
        return layer;
    }

    /// <summary>
    /// Buckets instances into a uniform XY grid sized so that each cell holds about the requested
    /// number of points. Cells start with inverted Z bounds, and the first point added sets them.
    /// </summary>
    public class BuildTileBuffers
    {
        readonly BuildTileBuffer[] tiles;
        int xCount;
        int yCount;
        int xCountM1;
        int yCountM1;
        readonly float xMin;
        readonly float yMin;
        readonly float xLen;
        readonly float yLen;

        public BuildTileBuffers(BoundingBox totalBBox, long totalCount, int approxInstancesPerBuffer)
        {
            // Uses long integer division. For example, 4,000,000 points at 250,000 per buffer give
            // 16, and sqrt(16) gives 4 cells along the longer side.
            int mm = Math.Max(1, (int)Math.Sqrt(totalCount / approxInstancesPerBuffer));
            
            Vector3 totalSize = totalBBox.Max - totalBBox.Min;
            float len = Math.Max(totalSize.X, totalSize.Y) / mm;

            // Continuing the example, a 2000 × 1000 box gives a cell length of 500, so 4 × 2 cells
            // of 500 × 500. Each axis always has at least one cell.
            xCount = Math.Max(1, (int)(totalSize.X / len));
            xCountM1 = xCount - 1;
            xMin = totalBBox.Min.X;
            xLen = totalSize.X / xCount;

            yCount = Math.Max(1, (int)(totalSize.Y / len));
            yCountM1 = yCount - 1;
            yMin = totalBBox.Min.Y;
            yLen = totalSize.Y / yCount;

            tiles = new BuildTileBuffer[xCount * yCount];

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    // The Z range starts at MaxValue over MinValue so that BuildTileBuffer.Add can
                    // widen it with Min and Max.
                    BoundingBox bBox = new BoundingBox(
                        new Vector3(xMin + xLen * x, yMin + yLen * y, float.MaxValue ),
                        new Vector3(xMin + xLen * (x + 1), yMin + yLen * (y + 1), float.MinValue));

                    tiles[y * xCount + x] = new BuildTileBuffer(in bBox);
                }
            }
        }

        /// <summary>
        /// Cell indices are truncated and clamped. A point on the maximum edge or outside the box
        /// falls into a border cell rather than being dropped.
        /// </summary>
        public void Add(in InstancePositionSizeColor instance)
        {
            int modx = MiscHelpers.Clamp((int)((instance.Position.X - xMin) / xLen), 0, xCountM1);
            int tIndex = MiscHelpers.Clamp((int)((instance.Position.Y - yMin) / yLen), 0, yCountM1) * xCount + modx;
            tiles[tIndex].Add(in instance);
        }

        /// <summary>
        /// Builds GPU buffers only for cells that received points. An all-empty grid yields an
        /// empty array.
        /// </summary>
        public ImmutableArray<TileBuffer> Build(Vortice.Direct3D11.ID3D11Device device)
        {
            IntelligentArrayList<TileBuffer> immutableBuffers = new(tiles.Length);

            foreach (BuildTileBuffer tile in tiles)
            {
                if (tile.InstanceCount > 0)
                    immutableBuffers.Add(tile.Build(device));
            }

            return immutableBuffers.MoveOrCopyToImmutable();
        }
    }

    /// <summary>
    /// Collects one cell's instances. Its XY bounds stay fixed to the cell, while Z grows to
    /// enclose the points added.
    /// </summary>
    public class BuildTileBuffer
    {
        readonly ImmutableArray<InstancePositionSizeColor>.Builder list = ImmutableArray.CreateBuilder<InstancePositionSizeColor>();
        private Vector3 bboxMin;
        private Vector3 bboxMax;

        public int InstanceCount => list.Count;

        public BuildTileBuffer(in BoundingBox bbox)
         {
            this.bboxMin = bbox.Min;
            this.bboxMax = bbox.Max;
        }
        /// <summary>
        /// Widens only Z; XY comes from the grid cell.
        /// </summary>
        public void Add(in InstancePositionSizeColor instance)
        {
            list.Add(instance);
            bboxMin.Z = Math.Min(instance.Position.Z, bboxMin.Z);
            bboxMax.Z = Math.Max(instance.Position.Z, bboxMax.Z);
        }

        /// <summary>
        /// Turns the collected instances into an immutable array and uploads them as a vertex
        /// buffer. The array is also kept in the TileBuffer for CPU picking in Intersect.
        /// </summary>
        public TileBuffer Build(Vortice.Direct3D11.ID3D11Device device)
        {
            var instances = list.MoveOrCopyToImmutable();
            var bbox = new BoundingBox(bboxMin, bboxMax);
            var buffer = VertexBuffer.New<InstancePositionSizeColor>(device, instances.AsSpan());
            return new TileBuffer(in bbox, instances, buffer);
        }
    }

    /// <summary>
    /// A built tile holds its bounding box, the instances for picking and the GPU vertex buffer
    /// used for drawing.
    /// </summary>
    public sealed class TileBuffer : IDisposable
    {
        public readonly BoundingBox BBox;
        public readonly ImmutableArray<InstancePositionSizeColor> Instances;
        public readonly VertexBuffer<InstancePositionSizeColor> Buffer;

        public TileBuffer(in BoundingBox bBox, ImmutableArray<InstancePositionSizeColor> instances, VertexBuffer<InstancePositionSizeColor> buffer)
        {
            BBox = bBox;
            Instances = instances;
            Buffer = buffer;
        }

        /// <summary>
        /// Only the GPU buffer is released; the managed instance array stays readable.
        /// </summary>
        public void Dispose()
        {
            Buffer.Dispose();
        }
    }


}
