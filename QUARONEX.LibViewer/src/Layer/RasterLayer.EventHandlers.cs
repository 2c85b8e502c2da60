/*
 * Handles the raster layer's user commands and its tree lifecycle. It duplicates the layer, copies
 * its properties or symbology to other raster layers through XML property nodes, zooms the map so
 * raster cells match screen pixels, and opens single-instance export, georeferencing and
 * stretch-editor windows. It also recomputes statistics and reopens the data source.
 * OnAddingToTree opens the shared raster levels and registers the layer; RemoveLayerInternal
 * releases them with the windows, caches and 3D DEM mosaic use. As a DEM, FillHeightBuffer fills
 * 3D height maps from a pyramid level, holding Main's lock like the other code that opens or
 * releases the levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using System.CodeDom.Compiler;
using Microsoft.Extensions.Logging;
using Silk.NET.OpenXR;
using QUARONEX.LibGo;

namespace QUARONEX.LibViewer.Layer
{
  /// <summary>
  /// The RasterLayer class is obtained from BaseLayer and contains raster display functionality.
  /// </summary>
  public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem,
                                     ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo,
                                     ILayerWithSubLayers
  {
    #region ILayer Members
    /// <summary>
    /// Duplicates an ILayer.
    /// </summary>
    public override DataLayer DuplicateLayer()
    {
      // Any exception is logged and null is returned, so callers must expect null instead of a
      // half-built copy.
      try
      {
        // The copy gets its raster levels from GetRasterLevelsUsageOffer() and carries over
        // spatRefOverride before any properties are applied.
        var newLayer = new RasterLayer(GetRasterLevelsUsageOffer(), Main, Name) { spatRefOverride = spatRefOverride };
        LayerExportImportSettings settingsNormal = new LayerExportImportSettings(Main, new ExportImportSettings(), false);
        LayerExportImportSettings settingsCopy = new LayerExportImportSettings(Main, new ExportImportSettings(), true);
        // This layer's properties are written to an XML node with the copy flag off and read back
        // into the new layer with the copy flag on.
        newLayer.ApplyPropertiesFrom(settingsCopy, CreatePropertiesXmlNode(settingsNormal), new ImportErrorLogger(), null);
        // uniqueValueColorsFromSource is set on the copy only when it is true here.
        if (uniqueValueColorsFromSource)
          newLayer.uniqueValueColorsFromSource = true;
        // The copy is inserted directly below this layer under the same parent.
        Main.AddLayersToParent(ParentNode, NodeIndex + 1, true, newLayer);
        return newLayer;
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
      return null;
    }

    #region Properties
    #region Events
    /// <summary>
    /// Sends this layer's full property XML to every other RasterLayer the predicate matches.
    /// Exceptions go into the logger, which reports them once at the end, so none escape the menu
    /// handler.
    /// </summary>
    private void OnApplyPropertiesTo(object sender, EventArgs e)
    {
      ImportErrorLogger importErrorLogger = new ImportErrorLogger();
      try
      {
        LayerExportImportSettings settingsNormal = new LayerExportImportSettings(Main, new ExportImportSettings(), true);
        LayerExportImportSettings settingsCopy = new LayerExportImportSettings(Main, new ExportImportSettings(), true);
        ApplyPropertiesTo(
          new PredicateLayerClassifier(delegate(INode l) { return l != this && l is RasterLayer; }),
          CreatePropertiesXmlNode(settingsNormal), settingsCopy, importErrorLogger);
      }
      catch (Exception ex)
      {
        importErrorLogger.LogException(ex);
      }
      importErrorLogger.GlobalLogErrorIfAny();
    }

    /// <summary>
    /// Same flow as OnApplyPropertiesTo, but only the symbology XML node is sent to the other
    /// raster layers.
    /// </summary>
    private void OnApplySymbologyTo(object sender, EventArgs e)
    {
      ImportErrorLogger importErrorLogger = new ImportErrorLogger();
      try
      {
        LayerExportImportSettings settingsNormal = new LayerExportImportSettings(Main, new ExportImportSettings(), true);
        ApplyPropertiesTo(
          new PredicateLayerClassifier(
            delegate (INode l) { return l != this && l is RasterLayer; }),
            CreateSymbologyXmlNode(), settingsNormal, importErrorLogger);
      }
      catch (Exception ex)
      {
        importErrorLogger.LogException(ex);
      }
      importErrorLogger.GlobalLogErrorIfAny();
    }

    #region Public Properties

    private void OnZoomToActualPixels(MapControl mapControl)
    {
      // Uses the full-resolution raster; holding Ctrl also snaps the view edges to cell borders.
      zoomToActualPixels(mapControl, ProjectedLevels.FullRasterInfo, CurrentKeyState.IsControlPressed());
      Main.ShowMessage(ResLibViewerStrings.Zoomed_to_actual_pixels, 2000);
    }

    /// <summary>
    /// Zooms the map around its centre so that one cell of ri fills one screen pixel. With
    /// alignToPixels the view is also moved so that its edges fall on cell borders of ri.
    /// </summary>
    private static void zoomToActualPixels(MapControl mapControl, RasterInformation ri, bool alignToPixels)
    {
      // The map keeps its pixel size and centre; only its extent changes so that width times cell
      // size fits. Example: 800x600 pixels, 0.5 cells, centre (1000,2000) gives min (800,1850) and
      // max (1200,2150).
      DrawMapInfo mapInfo = mapControl.MapInfo;
      // Absolute values keep the extent positive even when the raster stores a negative cell step,
      // such as a downward Y step.
      double cellX = Math.Abs(ri.CellSize.X);
      double cellY = Math.Abs(ri.CellSize.Y);
      DVector2 center = mapInfo.Extent.Center;
      DVector2 min = new DVector2(center.X - 0.5 * mapInfo.Width * cellX, center.Y - 0.5 * mapInfo.Height * cellY);
      if (alignToPixels)
      {
        // Snaps min to the nearest cell border of ri. Example: raster min X 10.2, cell 0.5, min X
        // 800: (800-10.2)/0.5 = 1579.6, which rounds to 1580, giving 10.2+790 = 800.2.
        min = new DVector2(ri.Extent.Min.X + Math.Round((min.X - ri.Extent.Min.X) / cellX) * cellX,
                           ri.Extent.Min.Y + Math.Round((min.Y - ri.Extent.Min.Y) / cellY) * cellY);
      }
      mapControl.SetMapExtent(new Extent(min, new DVector2(min.X + mapInfo.Width * cellX, min.Y + mapInfo.Height * cellY)));
    }

    private void OnZoomToActualPixelsCurrentLevel(MapControl mapControl)
    {
      // GetSuggestedLevel picks the pyramid level for the current map cell size, bias and
      // minUsedLevel, so the zoom matches the level actually drawn.
      int level = ProjectedLevels.GetSuggestedLevel((mapControl.MapInfo).CellSize.X, pyramidLevelBiasValue, minUsedLevel);
      RasterInformation ri = ProjectedLevels.GetLevelRaster(level);
      zoomToActualPixels(mapControl, ri, CurrentKeyState.IsControlPressed());
      Main.ShowMessage(string.Format(ResLibViewerStrings.Zoomed_to_actual_pixels_Level, level), 2000);
    }

    private void OnZoomToSpecifiedLevel(MapControl mapControl)
    {
      try
      {
        int level = ProjectedLevels.GetSuggestedLevel((mapControl.MapInfo).CellSize.X, pyramidLevelBiasValue, minUsedLevel);
        // The suggested level is the dialog's default; the entered number is truncated to int.
        level = (int)QUARONEX.LibGo.WinForms.GuiHelpers.GetUserNumber(ResLibViewerStrings.Pyramid_Level,
                                   level, HelpTopicZoomToSpecificLevel);
        // The level is clamped to MinLevel..MaxLevel before the level raster is fetched.
        RasterInformation ri = ProjectedLevels.GetLevelRaster( MiscHelpers.Clamp(level, ProjectedLevels.MinLevel, ProjectedLevels.MaxLevel) );
        zoomToActualPixels(mapControl, ri, CurrentKeyState.IsControlPressed());
        Main.ShowMessage(string.Format(ResLibViewerStrings.Zoomed_to_actual_pixels_Level, level), 2000);
      }
      catch (Exception ex)
      { GlobalLog.LogError(ex); }
    }

    #endregion

    private void OnExportRaster(object sender, EventArgs e)
    {
      ShowExportRasterDialog(null);
    }

    /// <summary>
    /// Opens the Export-Raster dialog for this raster layer, optionally with the
    /// given extent. The form is reused if it is already open.
    /// </summary>
    /// <param name="extent">Optional spatial extent handed to the export form; may be <see langword="null"/>.</param>
    public void ShowExportRasterDialog(DEnvelope extent)
    {
      // Single-instance window: a new form is built only when none exists or the old one was
      // disposed. The extent is therefore used only on creation; a later call just brings the open
      // form forward.
      if (form_ExportRaster == null || form_ExportRaster.IsDisposed)
      {
        form_ExportRaster = new ExportRasterForm(this, null, extent);
        GuiHelpers.ShowOnTopOf(form_ExportRaster, Main.Form);
      }
      if (!form_ExportRaster.Visible)
        form_ExportRaster.Show(Main.Form);
      form_ExportRaster.Focus();
      // Restores a minimized form so the Focus call is visible to the user.
      if (form_ExportRaster.WindowState == FormWindowState.Minimized)
        form_ExportRaster.WindowState = FormWindowState.Normal;
    }

    private void OnGeoReferencing(object sender, EventArgs e)
    {
      ShowGeoReferencing();
    }

    public void ShowGeoReferencing()
    {
      if (form_GeoReferencing == null || form_GeoReferencing.IsDisposed)
      {
        form_GeoReferencing = new GeoReferencingForm(this);
        // The current CustomTransformation is loaded only when the form is created, not each time
        // it is shown again.
        form_GeoReferencing.LoadCustomTransformation(CustomTransformation);
        GuiHelpers.ShowOnTopOf(form_GeoReferencing, Main.Form);
      }
      if (!form_GeoReferencing.Visible)
        form_GeoReferencing.Show(Main.Form);
      form_GeoReferencing.Focus();
      if (form_GeoReferencing.WindowState == FormWindowState.Minimized)
        form_GeoReferencing.WindowState = FormWindowState.Normal;
    }

    public void ShowCustomStretchEditor()
    {
      // A new histogram viewer needs valid statistics for each mapped band, and getting them may
      // be costly, so it first checks what is cached.
      if (form_HistogramViewer == null || form_HistogramViewer.IsDisposed)
      {
        ColorRamp cr = tfAttr.ColorRamp;
        IRasterStatsProvider stats = tfAttr.Stats;
        int[] BandMapping = tfAttr.BandMapping;
        // With an explicit band mapping, three entries are read; otherwise there is one default
        // entry per stretch transfer function.
        int numBands = 3;
        if (BandMapping == null)
        {
          numBands = StretchFunctions.Transfers.Length;
          BandMapping = RasterHelpers.GetDefaultMapping(numBands);
        }
        bool canRecompute = true;
        bool needsRecompute = false;
        // First pass uses TryGetStats, which does not compute. A missing band that cannot
        // recompute makes canRecompute false, and the method then returns without a message.
        for (int i = 0; i < numBands; i++)
          if (BandMapping[i] != -1)
          {
            IBandStatsProvider bsp = stats.GetBandStatsProvider(BandMapping[i]);
            if (bsp.TryGetStats() == null)
            {
              needsRecompute = true;
              canRecompute &= bsp.CanRecomputeStats;
            }
          }
        // The user is asked only when some statistics are missing; answering No returns without
        // opening the form.
        if (canRecompute && (!needsRecompute || MessageBoxEx.Show(ResLibGoStrings.Statistics_have_to_be_calculated__continue_, ResLibGoStrings.Continue,
          MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes))
        {
          bool gotStats = true;
          using (ProcessInfo.Create(out ProcessInfo pi, ResLibViewerStrings.Custom_Transformation, true))
          {
            try
            {
              // Second pass computes the statistics under a progress dialog. A null result or a
              // NaN or infinite min or max stops the loop and leads to the warning below.
              for (int i = 0; i < numBands; i++)
                if (BandMapping[i] != -1)
                {
                  IBandStatsProvider bsp = stats.GetBandStatsProvider(BandMapping[i]);
                  BandStats bwtats = bsp.GetStats(pi, false);
                  if (bwtats == null || double.IsInfinity(bwtats.min) || double.IsInfinity(bwtats.max)
                                     || double.IsNaN(bwtats.min) || double.IsNaN(bwtats.max))
                  {
                    gotStats = false;
                    break;
                  }
                }
            }
            catch (Exception ex)
            {
              // An exception is logged to the progress info, and the method returns with no form.
              pi.LogError(ex);
              return;
            }
          }
          if (gotStats)
          {
            // The form gets a settings copy of the current stretch functions. Its
            // NewTransferFunction event drives TransferFunctionUpdated.
            form_HistogramViewer = new HistogramViewerForm(Name,
              new RasterTransferFunctionsSettings(this.stretchFunctions),
              stats, tfAttr.BandMapping, cr, 255, 0, 0, 0);
            form_HistogramViewer.NewTransferFunction += TransferFunctionUpdated;
          }
          else
          {
            MessageBoxEx.Show(ResLibGoStrings.Could_not_compute_statistics, ResLibGoStrings.Statistics,
                            MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            return;
          }
        }
        else
          return;
        GuiHelpers.ShowOnTopOf(form_HistogramViewer, Main.Form);
      }
      if (!form_HistogramViewer.Visible)
        form_HistogramViewer.Show(Main.Form);
      form_HistogramViewer.Focus();
      if (form_HistogramViewer.WindowState == FormWindowState.Minimized)
        form_HistogramViewer.WindowState = FormWindowState.Normal;
    }

    /// <summary>
    /// Applies an edited transfer function, optionally adding an undo step.
    /// </summary>
    private void TransferFunctionUpdated(RasterTransferFunctionsSettings e, bool createUndoStep)
    {
      // The undo step stores the current StretchFunctions before they are replaced, and only when
      // the property bag knows the property.
      if (createUndoStep)
      {
        PropBag.APropSpec propSpec = propbag.getSpecIfAvailable(nameof(StretchFunctions)); // ignore translations here
        if (propSpec != null)
          Main.UndoRedoManager.AddUndo(new QUARONEX.LibGo.UndoRedo.PropertyChangeOperation(
                                        this, propSpec.Name, propSpec.DisplayName,
                                        StretchFunctions, true));
      }
      RasterTransferFunctions rf = e.Create();
      // Only a real change replaces the functions, drops the layer cache and schedules a delayed
      // redraw; an identical result leaves the map alone.
      if (!rf.IsSame(this.stretchFunctions))
      {
        StretchFunctions = rf;
        RemoveLayerCache();
        RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhases);
      }
    }

    /// <summary>
    /// Throws away every cached statistic and recomputes basic stats for all bands of the full
    /// dataset.
    /// </summary>
    public void OnRecomputeStats(object sender, EventArgs e)
    {
      using (ProcessInfo.Create(out ProcessInfo pi, ResLibViewerStrings.Recompute_Statistics, true))
      {
        try
        {
          DataRaster ds = RasterLevels.GetFullRaster();
          // Records which bands already had a histogram, so recomputing builds histograms only for
          // those.
          bool[] hist = new bool[ds.BandCount];
          for (int i = 0; i < ds.BandCount; i++)
          {
            BandStats stats = ds[i].TryGetStats();
            hist[i] = stats != null && stats.hist != null;
          }
          RasterLevels.ClearCachedStats();
          // Projected levels are cleared separately only when they are a different object from the
          // source levels, as with a reprojected raster.
          if (_projectedLevels != _rasterLevels)
            _projectedLevels.ClearCachedStats();
          ds.ClearCachedStats();
          // calculate basic stats for all bands of full dataset
          for (int i = 0; i < ds.BandCount; i++)
          {
            ds[i].ComputeStats(pi, hist[i]);
          }
          // Cached tiles and sub layers may depend on the old statistics, so both are rebuilt
          // before the redraw.
          RemoveLayerCache();
          ReCreateSubLayers();
          RefreshMapsIfNeeded(UsedDrawPhasesEx);
        }
        catch (Exception ex)
        {
          pi.LogError(ex);
        }
      }
    }
    #endregion

    public void OnOverrideSpatialReference(object sender, EventArgs e)
    {
      // A null selection means the dialog was cancelled, and nothing changes.
      ISpatRef selectedSpatRef = SelectSpatialReferenceForm.SelectSpatialReference(spatRefOverride, Main);
      if (selectedSpatRef != null)
      {
        // The raster is reopened first; if that fails the error is shown and the old override
        // stays in place.
        if (!TryReopeningRaster())
        {
          MessageBoxEx.Show(ResLibViewerStrings.The_raster_could_not_be_reloaded_, ResLibGoStrings.Error,
            MessageBoxExButtons.OK, MessageBoxExIcon.Error);
          return;
        }
        SetSpatRefOverride(selectedSpatRef);
        // Passing null marks a whole-layer change, so PropValueEdited also refreshes the height
        // buffer.
        PropValueEdited(null);
      }
    }

    public void OnReloadData(object sender, EventArgs e)
    {
      // ReloadData runs only after the raster was reopened; on failure the user sees an error and
      // no reload happens.
      if (!TryReopeningRaster())
      {
        MessageBoxEx.Show(ResLibViewerStrings.The_raster_could_not_be_reloaded_, ResLibGoStrings.Error,
            MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        return;
      }
      ReloadData();
    }

    /// <summary>
    /// Every property edit drops the layer cache, rechecks direct WMS use and invalidates 3D shadow
    /// maps and viewsheds before the base handler runs.
    /// </summary>
    public override void PropValueEdited(PropBag.APropSpec spec)
    {
      RemoveLayerCache();
      CheckIfDirectWmsIsPossible();
      View3DSession session = Main.View3dExtension?.Session;
      session?.InvalidateShadowMapsAndViewsheds();
      base.PropValueEdited(spec);
      MapRefresh mapRefresh = MapRefresh.DelayedDrawing | UsedDrawPhases;
      // A null spec, meaning a whole-layer change, always includes the height buffer.
      if (spec == null)
        mapRefresh |= MapRefresh.HeightBuffer;
      else if (spec.CategoryKey == PropBag.APropSpec.ToCategoryKey(RpcCategoryKey) || spec.Name == nameof(CustomTransformation)
          || spec.Name == nameof(SpatialReferenceStringOverride))
      {
        // RPC, custom transformation and spatial reference override edits move the raster's
        // geometry, which matters to the height buffer only when the layer is a DEM.
        if (useAsDem)
          mapRefresh |= MapRefresh.HeightBuffer;
      }
      else if (spec.Name == nameof(UseAsDem) || (useAsDem && spec.Name == nameof(InterpolationMode)))
        mapRefresh |= MapRefresh.HeightBuffer;
      if (useAsDem && spec != null && spec.Name == nameof(View3D.Helpers.SurfaceProps.Shading))
        Main.View3dExtension?.Session?.View3DForm.OnMainStatesChanged();
      // A DEM with the 3D viewer open forces a refresh; otherwise RefreshMapsIfNeeded decides.
      if (useAsDem && Main.Is3dViewerOpen)
        Main.RefreshMaps(mapRefresh);
      else
        RefreshMapsIfNeeded(mapRefresh);
    }

    public override void RemoveLayerInternal()
    {
      base.RemoveLayerInternal();

      // Undoes the NodesInserted subscription made in OnAddingToTree.
      Main.HiddenRootLayer.GetTreeModelEvents().NodesInserted -= SubNodesInserted;
      // Each window is closed and its field set to null, so a later Show call would build a fresh
      // one.
      if (form_GeoReferencing != null && !form_GeoReferencing.IsDisposed)
        form_GeoReferencing.Close();
      form_GeoReferencing = null;
      if (form_HistogramViewer != null && !form_HistogramViewer.IsDisposed)
        form_HistogramViewer.Close();
      form_HistogramViewer = null;
      if (form_ExportRaster != null && !form_ExportRaster.IsDisposed)
        form_ExportRaster.Close();
      form_ExportRaster = null;
      // Projected levels and the raster levels usage are released under Main's lock, and both
      // usage fields are set to null.
      if (_rasterLevels != null)
      {
        Main.EnterLock();
        try
        {
          resetProjectedLevels();
          _rasterLevelsUsage.Dispose();
          _rasterLevelsUsage = null;
          _projectedLevelsUsage = null;
          RemoveLayerCache();
        }
        finally
        {
          Main.ExitLock();
        }
      }
      // Matches the AddUser call in OnAddingToTree.
      Main.LayerCacheManager.RemoveUser(keyObject);
      wmsBitmapCache?.ClearCache();
      wmsBitmapCache = null;
      base.ClearSubNodes();
      View3DSession session = Main.View3dExtension?.Session;
      if (session != null)
      {
        // The 3D DEM mosaic is disposed only if it uses this layer. The DEM and texture check
        // flags are then turned off.
        if (session.DemMosaic.IsRasterLayerUsed(this))
          session.DemMosaic.DisposeMosaic();
        session.DemMosaic.SetCheckDemLayers(false);
        session.DemMosaic.SetCheckTextureLayers(false);
      }
      if (useAsDem)
        Main.DemsChanged(this);
    }

    /// <summary>
    /// Temporary rasters are never saved to the project, and removing them cannot be undone.
    /// </summary>
    public override bool SaveToProject => base.SaveToProject && !RasterLevels.IsTempRaster;

    public override bool RemoveLayerCanBeUndone => !RasterLevels.IsTempRaster;

    #endregion

    /// <summary>
    /// Opens the raster levels once, with nearest neighbour resampling and no pyramid creation.
    /// </summary>
    protected void LoadRasterLevelsUsage()
    {
      Main.EnterLock();
      try
      {
        // The early return still runs ExitLock in finally, but it also skips the projected-level,
        // sub-layer and caching setup below.
        if (_rasterLevelsUsage != null)
          return;
        ResamplingTypes rt = ResamplingTypes.NearestNeighbor;
        // Without an override, edit mode opens private levels and wraps them in the default pool;
        // otherwise levels come from the shared pool. With an override, a reader is opened, given
        // the override and then wrapped.
        if (spatRefOverride == null)
          _rasterLevelsUsage = editMode
            ? SharedRasterLevelsPool.Default.MakeShared(RasterCreator.OpenRasterLevels(
                DataSource, rt, null, NeverCreatePyramid.Instance, editMode, OpenOptions))
            : RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Shared, DataSource,
                OpenOptions, rt, NeverCreatePyramid.Instance);
        else
        {
          IRasterReaderWriter reader = RasterCreator
            .OpenRasterReader(DataSource, editMode, OpenOptions, NeverCreatePyramid.Instance);
          reader.SetSpatRefOverride(new Setting<ISpatRef>(spatRefOverride));
          _rasterLevelsUsage = SharedRasterLevelsPool.Default
            .MakeShared(ManagedRasterLevels.Create(reader, true, rt, null));
        }
      }
      finally
      {
        Main.ExitLock();
      }
      // These run after the lock is released and need _rasterLevelsUsage to be set.
      setProjectedLevels();
      ReCreateSubLayers();
      // Offline mode is enabled only when TMS caching is on.
      SetCaching(useTmsCaching, useOfflineMode && useTmsCaching);
    }

    protected override void OnAddingToTree()
    {
      // Levels are loaded and the layer registered with the cache manager only if no usage exists
      // yet.
      if (_rasterLevelsUsage == null)
      {
        LoadRasterLevelsUsage();
        Main.LayerCacheManager.AddUser(keyObject, this);
      }
      Main.HiddenRootLayer.GetTreeModelEvents().NodesInserted += SubNodesInserted;
      base.OnAddingToTree();
    }

    protected override void OnAddedToTree()
    {
      base.OnAddedToTree();
      // DEM users are notified only after the base class has finished adding the node.
      if (useAsDem)
        Main.DemsChanged(this);
    }

    /// <summary>
    /// Lets derived classes call DataLayer's tree hooks directly, skipping RasterLayer's loading
    /// and DEM notification.
    /// </summary>
    protected void baseOnAddingToTree()
    {
      base.OnAddingToTree();
    }

    protected void baseOnAddedToTree()
    {
      base.OnAddedToTree();
    }

    /// <summary>
    /// Dragged sub nodes must be direct children, and DummyLayerNode entries must stay before all
    /// other nodes. Example with [D1,D2,L1,L2]: L1 may drop at index 2 but not 1; D1 may drop at 2
    /// but not 3. A mix of kinds is refused.
    /// </summary>
    public override bool IsNodeValidDropTarget(int dropPosIndex, IEnumerable<INode> draggedNodes)
    {
      List<INode> nodes = draggedNodes.ToList();
      // Only if called on same tree!
      if (nodes.Any(n => n.ParentNode != this))
        return false;
      int numDragged = nodes.Count;
      int numDummyLayerNodes = nodes.Count(n => n is DummyLayerNode);
      if (numDummyLayerNodes == 0)
        return base.SubNodes.Skip(dropPosIndex).All(n => !(n is DummyLayerNode));
      if (numDummyLayerNodes == numDragged)
        return base.SubNodes.Take(dropPosIndex).All(n => n is DummyLayerNode);
      return false;
    }
    #endregion

    #region IHasHeightMap Members

    public override void OnNodeExpanded()
    {
      base.OnNodeExpanded();
      // Sub layers are rebuilt each time the node is expanded.
      ReCreateSubLayers();
    }

    public override bool AffectsHeightBuffer => useAsDem;

    public override void FillHeightBuffer(ILayerCheckStateProvider nodeStates, HeightMap heightMap)
    {
      // Does nothing unless the layer is a DEM and projected levels exist.
      if (!useAsDem || ProjectedLevels == null)
        return;
      Main.EnterLock();
      try
      {
        // Determine raster display level based on area of view, fill height buffer with
        // bilinearly interpolated pixel values.
        int bandIndex = 0; // Bilinear Interpolation using band 0(red) only
        RasterInformation rasterViewInfo = heightMap.Info;
        // The level is chosen from the height map's cell size, as for drawing.
        int level = ProjectedLevels.GetSuggestedLevel(rasterViewInfo.CellSize.X, pyramidLevelBiasValue, minUsedLevel);
        DataRaster dr = ProjectedLevels.GetLevelRaster(level);
        IBand band = dr[bandIndex];
        double noDataValue = band.Info.DoubleNoDataValue;

        RasterInformation levelBandInfo = band.Info;
        // areaOfView is the set of height map pixels that cover the level raster's extent; an
        // empty range leaves heights untouched.
        IndexExtent areaOfView = rasterViewInfo.getRelevantPixelRange(levelBandInfo.Extent);
        bool setAnyPixelInExtent = false;
        if (!areaOfView.isEmpty)
        {
          Extent drawExtent = rasterViewInfo.Extent;
          // The read hint covers two more level cells on each side so bilinear sampling at the
          // edges finds its neighbours. A failed hint is reported, but sampling still goes on.
          drawExtent.Expand(2 * levelBandInfo.CellSize.X, 2 * levelBandInfo.CellSize.Y);
          IndexExtent bandDrawExtent = levelBandInfo.getRelevantPixelRange(drawExtent);
          try
          {
            dr.AdviseRead(ProcessInfo.NoDialog, stackalloc int[1] { bandIndex }, bandDrawExtent);
          }
          catch (Exception ex)
          {
            OnDrawException(ex);
          }
          // The border grows with the ratio of level cell size to height map cell size, at least 1
          // and at most heightMap.Border. Example: 10 over 2 gives 5, capped to 4 for a border of
          // 4.
          int border = Math.Min(heightMap.Border,
            Math.Max(1, (int)(levelBandInfo.CellSize.X / rasterViewInfo.CellSize.X))); // Add one pixel wide area
          int xe = areaOfView.End.X + border;
          int ye = areaOfView.End.Y + border;
          using (IBandPixels pixels = band.GetPixels())
          {
            double dy;
            for (int y = areaOfView.Start.Y - border; y <= ye; y++)
            {
              // Each height map pixel is mapped to a fractional pixel of the level raster and
              // sampled bilinearly. Samples equal to no-data leave the cell unchanged.
              dy = levelBandInfo.MapToDPixelY(rasterViewInfo.PixelToMapY(y));
              for (int x = areaOfView.Start.X - border; x <= xe; x++)
              {
                double dx = levelBandInfo.MapToDPixelX(rasterViewInfo.PixelToMapX(x));
                double pixelValue = pixels.GetBilinear(dx, dy);
                if (pixelValue != noDataValue)
                {
                  setAnyPixelInExtent = true;
                  heightMap[x, y] = pixelValue;
                }
              }
            }
          }
        }

        double pixelArea = 0;
        long numPixels = 0;
        BandStats stats = null;
        // NotNeeded skips statistics, so HeightWasSet gets zero area, zero pixels and null stats.
        if (heightMap.StatsMode != HeightMapStatsMode.NotNeeded)
        {
          using (ProcessInfo.Create(out ProcessInfo pi, ResLibGoStrings.Computing_Band_Statistics))
          {
            if (heightMap.StatsMode == HeightMapStatsMode.TotalDatasets)
            {
              IBand b = RasterLevels.GetFullRaster()[bandIndex];
              stats = b.ComputeStats(pi);
              // Total-dataset stats use the full-resolution band; multiplying as long keeps large
              // rasters from overflowing int.
              numPixels = (long)b.Info.Width * b.Info.Height;
              pixelArea = ProjectedLevels.GetFullRaster()[bandIndex].Info.CellSize.X;
            }
            else if (heightMap.StatsMode == HeightMapStatsMode.AreaOfView)
            {
              // Area-of-view stats are approximate and cover the level band's pixels inside the
              // height map's full extent.
              IndexExtent ie = levelBandInfo.getRelevantPixelRange(heightMap.Info.FullExtent);
              if (!ie.isEmpty)
              {
                stats = band.ComputeApproxPartStatistics(pi, true, ref ie);
                numPixels = (long)ie.Width * ie.Height;
                pixelArea = levelBandInfo.CellSize.X;
              }
            }
          }
        }
        heightMap.HeightWasSet(setAnyPixelInExtent, levelBandInfo.CellSize.X, pixelArea, numPixels, stats);
      }
      finally
      {
        Main.ExitLock();
      }
    }
    #endregion

    protected override MapRefresh OnLayerSelectionChanged()
    {
      // Selection changes need only the selection pass redrawn.
      return MapRefresh.Selection;
    }

    public override void DrawSelections(ILayerCheckStateProvider nodeStates, DrawMapInfo mapInfo, Renderer renderer)
    {
      try
      {
        // The extent outline is drawn only for a selected, checked layer with projected levels;
        // drawing errors go to OnDrawException.
        if ((ProjectedLevels != null) && IsSelected && nodeStates.IsChecked(this))
          renderer.DrawGeometry(
            new DEnvelope(ProjectedLevels.FullRasterInfo.Extent, Main.SpatialReference), mapInfo,
            SelectionSymbology, 1f);
      }
      catch (Exception ex)
      {
        OnDrawException(ex);
      }
    }

    public void CheckRpcDem(DrawMapInfo mapInfo)
    {
      // If an RPC transform in use lacks its DEM, the projected levels are rebuilt once. If it
      // still has none, rpcDem is cleared so later calls skip the check.
      if (useRpc && rpcDem != null)
      {
        RpcTransform rpc = GetUsedRpcTransform();
        if (rpc != null && !rpc.HasDem)
        {
          setProjectedLevels();
          rpc = GetUsedRpcTransform();
          if (!rpc.HasDem)
            rpcDem = null;
        }
      }
    }
  }
}
