/*
 * Applies pixel edits and their undo/redo to the layer's raster, and rebuilds the on-the-fly
 * projected view of that raster whenever the map spatial reference, custom georeferencing or
 * spatial reference override changes. Raster edits and undo replays end in RasterWasEdited, which
 * records a new undo step, flushes each level cache and triggers a redraw. Projection work runs
 * under Main's lock and falls back to the unprojected levels whenever a projected view cannot be
 * built. A projection rebuild also refreshes the direct WMS cache and property-grid visibility.
 * The rest exposes raster facts, extent, source, band mapping and spatial reference override to
 * the property grid.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.UndoRedo;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using WeifenLuo.WinFormsUI.Docking;
using Color = System.Drawing.Color;
using Math = System.Math;
using Matrix4x4 = System.Numerics.Matrix4x4;
using Vector3 = System.Numerics.Vector3;
using Size = System.Drawing.Size;
using IBand = QUARONEX.LibGo.Data.Raster.IBand;

namespace QUARONEX.LibViewer.Layer
{
    public partial class RasterLayer : QUARONEX.LibGo.Data.Raster.IManagedRasterLevelsItem, ILayerWithSubLayers, IReloadData
    {
        /// <summary>
        /// Raised from RasterWasEdited after the caches are cleared and before GPU resources are
        /// disposed, so handlers do not see stale level data.
        /// </summary>
        public event RasterLayerEventHandler RasterEditedEvent;
        public event RasterLayerEventHandler LayerCacheRemovedEvent;
        /// <summary>
        /// Only a positive count is treated as an edit: the undo file is registered, caches are
        /// flushed from the full raster down to the sublevels and any separate projected levels,
        /// and the maps are refreshed. With a zero or negative count nothing changed, so an
        /// existing undo file is deleted instead of being kept on disk.
        /// </summary>
        public void RasterWasEdited(long adjustedPixelsCount, string undoFilePath)
        {
            if (adjustedPixelsCount > 0)
            {
                RasterHasEdits = true;
                // A null or empty path still marks the layer as edited and clears the caches, but
                // no undo step is added.
                if (!string.IsNullOrEmpty(undoFilePath))
                    Main.UndoRedoManager.AddUndo(new RasterUndoOperation(this, adjustedPixelsCount, undoFilePath));
                RasterLevels.GetFullRaster().FlushCache();
                RasterLevels.ClearSubLevelsCache();
                // When no projection is needed the projected levels are the raw levels, whose
                // sublevel cache was already cleared one line above.
                if (_projectedLevels != null && _projectedLevels != _rasterLevels)
                    _projectedLevels.ClearCache();
                RemoveLayerCache();
                RasterEditedEvent?.Invoke(this);
                disposeResources();
                // DEM consumers sample this raster for heights, so they must be told the values
                // changed.
                if (useAsDem)
                    Main.DemsChanged(this);
                RefreshMapsIfNeeded(MapRefresh.DelayedDrawing | UsedDrawPhasesEx);
            }
            else if (File.Exists(undoFilePath))
            {
                // File.Exists is false for a null path, so a count of zero with no undo file does
                // nothing.
                File.Delete(undoFilePath);
            }
        }
        /// <summary>
        /// Base handling runs first; only an operation it declines that is also a
        /// RasterUndoOperation is replayed here, always with a new inverse file so the step can be
        /// reversed again.
        /// </summary>
        public override bool PerformChange(IUndoRedoOperation operation)
        {
            bool ret = base.PerformChange(operation);
            if (!ret)
            {
                if (operation is RasterUndoOperation rasterUndoOperation)
                    ret = PerformRasterUndoOperation(rasterUndoOperation, true);
            }
            return ret;
        }
        /// <summary>
        /// Restores pixels from one of two undo formats and, when createUndo is set, captures the
        /// current pixels into a fresh file first so the restore itself becomes undoable. Files
        /// ending in listUndoExtension hold per-pixel records; any other path is opened as a raster
        /// chip covering the edited area. The count passed on to RasterWasEdited is the operation's
        /// stored AdjustedPixelsCount, not the number of pixels actually changed during the replay.
        /// </summary>
        public bool PerformRasterUndoOperation(RasterUndoOperation rasterUndoOperation, bool createUndo = true)
        {
            string newUndoFilePath = null;
            if (rasterUndoOperation.UndoFilePath.EndsWith(listUndoExtension))
            {
                // FileShare.None keeps any other handle off the file while it is replayed.
                FileStream undoStream = File.Open(rasterUndoOperation.UndoFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                BinaryReader undoInfoStreamReader = new(undoStream);
                FileStream redoStream = null;
                BinaryWriter redoInfoStreamWriter = null;
                if (createUndo)
                {
                    newUndoFilePath = GetNewUndoRedoFilePath(false);
                    redoStream = File.Open(newUndoFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    redoInfoStreamWriter = new BinaryWriter(redoStream);
                }
                Main.EnterLock();
                try
                {
                    // Only the first band of the full-resolution raster is replayed; the inverse
                    // records are written into redoInfoStreamWriter as each pixel is changed.
                    PerformUndo(RasterLevels.GetFullRaster()[0], undoInfoStreamReader, redoInfoStreamWriter);
                }
                finally
                {
                    Main.ExitLock();
                    // Readers and writers are closed after the lock is released, even when the
                    // replay throws.
                    undoInfoStreamReader.Close();
                    undoStream.Close();
                    redoInfoStreamWriter?.Close();
                    redoStream?.Close();
                }
            }
            else
            {
                DataRaster undoRaster = RasterCreator.OpenRasterFromFile(rasterUndoOperation.UndoFilePath, false);
                // The chip's geographic extent is converted to pixel indices of the full raster,
                // so the chip must lie in the same grid for the insert below to land on the right
                // pixels.
                IndexExtent undoExtent = RasterLevels.GetFullRaster().getIndexExtent(undoRaster.Extent);
                Main.EnterLock();
                try
                {
                    if (createUndo)
                    {
                        // The current pixels under the chip's extent are copied out before they
                        // are overwritten; doing this after InsertData would capture the restored
                        // values and make the new undo a no-op.
                        newUndoFilePath = GetNewUndoRedoFilePath(true);
                        RasterCreator.CreateChip(ProcessInfo.NoDialog, RasterLevels.GetFullRaster(), newUndoFilePath, undoExtent, RasterCreationOptions.Optimal).Dispose();
                    }
                    RasterLevels.GetFullRaster().InsertData(ProcessInfo.NoDialog, undoRaster, null, true, undoExtent.Start, false);
                }
                finally
                {
                    Main.ExitLock();
                    // The chip raster is disposed even when insertion fails, but the exception
                    // still propagates and RasterWasEdited is skipped.
                    undoRaster.Dispose();
                }
            }
            RasterWasEdited(rasterUndoOperation.AdjustedPixelsCount, newUndoFilePath);
            return true;
        }
        /// <summary>
        /// Reads (row Int32, col Int32, old Double) records until the stream ends and writes each
        /// old value back. A record whose pixel already holds the old value is skipped, so it is
        /// neither counted nor written to the redo stream. For every changed pixel the inverse
        /// record (row, col, value before the write) goes to redoInfoStreamWriter when one is
        /// given. Example: record (10, 4, 7.0) with the pixel now 9.0 sets it to 7.0, counts 1 and
        /// writes (10, 4, 9.0).
        /// </summary>
        public static long PerformUndo(IBand band, BinaryReader undoInfoStreamReader, BinaryWriter redoInfoStreamWriter)
        {
            long adjustedPixelsCount = 0;
            try
            {
                using (var pixels = band.GetPixels())
                {
                    // The loop has no exit condition; it ends only when ReadInt32 or ReadDouble
                    // hits the end of the stream.
                    while (true)
                    {
                        int row = undoInfoStreamReader.ReadInt32();
                        int col = undoInfoStreamReader.ReadInt32();
                        double oldValue = undoInfoStreamReader.ReadDouble();
                        double newValue = pixels.GetDouble(row, col);
                        if (newValue != oldValue)
                        {
                            pixels.SetDouble(row, col, oldValue);
                            adjustedPixelsCount++;
                            if (redoInfoStreamWriter != null)
                            {
                                redoInfoStreamWriter.Write(row);
                                redoInfoStreamWriter.Write(col);
                                redoInfoStreamWriter.Write(newValue);
                            }
                        }
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            // Counts pixels actually changed, which can be fewer than the records read.
            return adjustedPixelsCount;
        }
        /// <summary>
        /// Rebuilds the projected levels when there are none yet, when the current projected levels
        /// would still need reprojection to the map, or when their spatial reference differs from
        /// the map's.
        /// </summary>
        public override void OnSpatRefChanged()
        {
            var resetTransformation = _projectedLevels == null
                || ProjectedRasterReader.CheckIfProjectionNeededAndPossible(_projectedLevels.FullRasterInfo, Main.SpatialReference, useRpc)
                || !SpatRefHelpers.IsEqual(_projectedLevels.FullRasterInfo.SpatRef, Main.SpatialReference);
            if (resetTransformation)
            {
                if (customTransformation != null)
                {
                    // A transformation with no entered source points cannot be re-expressed in the
                    // new reference: an open georeferencing form refits it to the display,
                    // otherwise the custom transformation is dropped.
                    if (customTransformation.EnteredFromPoints == null)
                    {
                        if (form_GeoReferencing != null && !form_GeoReferencing.IsDisposed)
                            form_GeoReferencing.FitToDisplay();
                        else
                            SetEnteredCustomTransformation(null);
                    }
                    else
                    {
                        // With entered points, the target points are re-expressed in the new map
                        // reference and the open form, if any, is reloaded with the result.
                        customTransformation = customTransformation.CreateCustomTransformationWithTransformedToPoints(Main.SpatialReference);
                        if (form_GeoReferencing != null && !form_GeoReferencing.IsDisposed)
                        {
                            form_GeoReferencing.LoadCustomTransformation(customTransformation);
                        }
                    }
                }
                setProjectedLevels();
            }
        }
        /// <summary>
        /// The projected usage is disposed only when it is a separate object; after a fallback it
        /// is the same object as _rasterLevelsUsage, and disposing it would release the raw levels
        /// still in use.
        /// </summary>
        protected void resetProjectedLevels()
        {
            if (_projectedLevelsUsage != null && _projectedLevelsUsage != _rasterLevelsUsage)
                _projectedLevelsUsage.Dispose();
            _projectedLevelsUsage = null;
            fwTransform = null;
            bwTransform = null;
        }
        /// <summary>
        /// Builds the projected view in one of three ways: from the custom georeferencing
        /// transformation, from a map reprojection (optionally RPC-based with a DEM), or by reusing
        /// the raw levels when no projection is needed. Every failure path resets and falls back to
        /// _rasterLevelsUsage, so _projectedLevelsUsage is never left null after the lock is
        /// released.
        /// </summary>
        private void setProjectedLevels()
        {
            // While this flag is set, nothing is rebuilt, the lock is not taken and none of the
            // follow-up updates run.
            if (ignoreProjectionChanges)
                return;
            Main.EnterLock();
            try
            {
                resetProjectedLevels();
                currentProjectedResampleType = projectedResampleType;
                // Unique-value rendering uses no resampling when projecting.
                if (rendererType == RendererType.UniqueValue)
                    currentProjectedResampleType = ResamplingTypes.None;
                if (customTransformation != null)
                {
                    try
                    {
                        fwTransform = customTransformation.CreateForwardTransform();
                        bwTransform = customTransformation.CreateBackwardTransform();
                        // Both transforms are created before the transformed levels; if either
                        // throws, the catch below discards any partly set state.
                        _projectedLevelsUsage =
                            SharedRasterLevelsPool.Default.MakeShared(ManagedRasterLevels.CreateTransformedLevels(GetRasterLevelsUsageOffer(), 0, Main.SpatialReference, fwTransform, bwTransform, ProjectionQuality.Medium, currentProjectedResampleType, null, useDynamicLevelOffset));
                    }
                    catch
                    {
                        Main.ShowMessage(ResLibViewerStrings.Bad_alignment_of_GeoReferencing_points_, 2000);
                        resetProjectedLevels();
                        _projectedLevelsUsage = _rasterLevelsUsage;
                    }
                }
                else
                {
                    try
                    {
                        // Returns null when no reprojection is needed or possible, with the two
                        // out transforms filled in by the call.
                        var pl = ManagedRasterLevels.CreateProjectedLevelsIfNeededAndPossible(
                        GetRasterLevelsUsageOffer(),
                        0,
                        Main.SpatialReference, useRpc, GetRpcDem(), true, rpcDemIsGeoidal, true, null,
                        currentProjectedResampleType, useDynamicLevelOffset,
                        null,
                        out fwTransform, out bwTransform
                        );
                        if (pl != null)
                            _projectedLevelsUsage = SharedRasterLevelsPool.Default.MakeShared(pl);
                        else
                        {
                            // The out transforms are cleared explicitly so callers such as
                            // updateCenterCross see no transformation.
                            fwTransform = null;
                            bwTransform = null;
                            _projectedLevelsUsage = _rasterLevelsUsage;
                        }                  
                    }
                    catch
                    {
                        var msg1 = string.Format(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_, Name);
                        // The dialog appears only for layers in the table of contents and offers a
                        // do-not-show-again response; the status message is shown in every case.
                        if (IsCurrentlyInToc)
                        {
                            var m = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_layer___0___cannot_be_reprojected_to_current_spatial_reference_);
                            m.AllowSaveResponse = true;
                            m.UseSavedResponse = true;
                            m.Text = msg1;
                            m.Icon = MessageBoxExIcon.Warning;
                            m.Caption = this.ToString();
                            m.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                            m.ShowDialog();
                        }
                        Main.ShowMessage(msg1, 5000);
                        resetProjectedLevels();
                        _projectedLevelsUsage = _rasterLevelsUsage;                        
                    }
                }
            }
            catch (Exception e)
            {
                // The outer catch covers failures outside the two inner handlers, such as in
                // resetProjectedLevels itself.
                GlobalLog.LogError(e);
                resetProjectedLevels();
                _projectedLevelsUsage = _rasterLevelsUsage;
            }
            finally
            {
                // The lock is released before the follow-up updates, which run on success and
                // failure alike.
                Main.ExitLock();
                updateCenterCross();
                CheckIfDirectWmsIsPossible();
                UpdatePropertyVisibility();

                // The suggested no-data value follows the projected levels, since reprojection can
                // introduce a no-data value that the source lacks.
                if (_projectedLevels != null)
                    suggestedProjectedNoDataValue = _projectedLevels.FullRasterInfo.NullableNoDataValue;
                else
                    suggestedProjectedNoDataValue = null;
                setProjectedBackgroundValue();
                RemoveLayerCache();
            }
        }
        /// <summary>
        /// Creates a direct WMS bitmap cache only when the raw pixels would be shown unchanged: a
        /// WMS reader able to make custom requests, byte pixels, 3 or 4 bands, no no-data value,
        /// the direct renderer, no stretch, no background value or tolerance, no TMS caching and an
        /// identity band mapping. Any other case, or an exception (logged as a warning), tears down
        /// an existing cache.
        /// </summary>
        protected virtual void CheckIfDirectWmsIsPossible()
        {
            try
            {
                if (_rasterLevels != null)
                {
                    IWmsRasterReader wmsRasterReader = _rasterLevels.RasterReaderWriter as IWmsRasterReader;
                    if (wmsRasterReader != null &&
                        wmsRasterReader.WmsConfig.CanMakeCustomRequests &&
                        _rasterLevels.FullRasterInfo.PixelType == RasterPixelType.PT_UCHAR
                        )
                    {
                        if (
                            (_rasterLevels.FullRasterInfo.BandCount == 3 || _rasterLevels.FullRasterInfo.BandCount == 4) &&
                            _rasterLevels.FullRasterInfo.HasNoDataVal == false &&
                            rendererType == RendererType.Direct &&
                            stretchType == StretchType.None &&
                            backGroundValue < 0 &&
                            backGroundTolerance == 0 &&
                            !useTmsCaching &&
                            HasDefaultBandMapping()
                           )
                        {
                            // An existing cache is cleared before being replaced, so a map spatial
                            // reference change never reuses bitmaps from the old one.
                            if (wmsBitmapCache != null)
                                wmsBitmapCache.ClearCache();
                            wmsBitmapCache = new WmsBitmapCache(((IWmsRasterReader)_rasterLevels.RasterReaderWriter).WmsConfig, Main.SpatialReference);
                            // Returning here skips the teardown below, which runs for every failed
                            // condition.
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GlobalLog.LogWarning(e, "CheckIfDirectWmsIsPossible failed.");
            }

            if (wmsBitmapCache != null)
            {
                wmsBitmapCache.ClearCache();
                wmsBitmapCache = null;
            }
        }
        /// <summary>
        /// True when each of the first BandCount entries maps band i to itself; entries beyond
        /// BandCount are ignored. Example: BandCount 3 with [0,1,2,3] is true, while [2,1,0] is
        /// false.
        /// </summary>
        private bool HasDefaultBandMapping()
        {
            int bandCount = BandCount;
            if (BandMapping.Length < bandCount)
                return false;
            for (int i = 0; i < bandCount; i++)
            {
                if (BandMapping[i] != i)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null unless RPC is enabled, a DEM is set and it resolves to a raster layer. A
        /// DEM whose projected reference is geographic is offered through its projected levels; any
        /// other DEM is offered through its raw levels.
        /// </summary>
        public SharedUsageOffer<ManagedRasterLevels> GetRpcDem()
        {
            SharedUsageOffer<ManagedRasterLevels> ret = null;
            if (useRpc && RpcDem != null)
            {
                RasterLayer layer = rpcDem.GetLayer(Main) as RasterLayer;
                if (layer != null)
                {
                    if (layer.ProjectedLevels.FullRasterInfo.SpatRef.IsGeographic())
                        ret = layer.GetProjectedLevelsUsageOffer();
                    else
                        ret = layer.GetRasterLevelsUsageOffer();
                }
            }
            return ret;
        }
        /// <summary>
        /// The cross is read again before the forward transform is applied; if transforming fails,
        /// the freshly read geometry is kept unchanged.
        /// </summary>
        private void updateCenterCross()
        {
            if (CenterCross != null)
            {
                readCenterCross();
                if (CenterCross?.geometry != null && fwTransform != null)
                {
                    try
                    {
                        CenterCross.geometry = CenterCross.geometry.CreateTransformed(fwTransform);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Changing Band1 clears the unique-value colors and invalidates the class-break min/max,
        /// so the undo group also captures both color properties first. Undoing then restores the
        /// colors together with the band.
        /// </summary>
        protected override IUndoRedoOperation CreatePropertyChangeUndo(PropBag.APropSpec propSpec)
        {
            if (propSpec.Name == "Band1")
            {
                var uniqueValueColorsProp = propSpec.PropBag.getSpecIfAvailable("UniqueValueColors");
                var classBreakColorsProp = propSpec.PropBag.getSpecIfAvailable("ClassBreakColors");
                UndoRedoOperationGroup undoRedoOperationGroup = new();
                if (uniqueValueColorsProp != null)
                    undoRedoOperationGroup.Add(new PropertyChangeOperation(this, uniqueValueColorsProp.Name, uniqueValueColorsProp.DisplayName, uniqueValueColorsProp.Value, false));
                if (classBreakColorsProp != null)
                    undoRedoOperationGroup.Add(new PropertyChangeOperation(this, classBreakColorsProp.Name, classBreakColorsProp.DisplayName, classBreakColorsProp.Value, false));
                undoRedoOperationGroup.Add(new PropertyChangeOperation(this, propSpec.Name, propSpec.DisplayName, propSpec.Value, true));
                return undoRedoOperationGroup;
            }
            return base.CreatePropertyChangeUndo(propSpec);
        }
        /// <summary>
        /// Returns null when the property bag has no spec with that name.
        /// </summary>
        protected IUndoRedoOperation CreatePropertyChangeUndo(string propertyName)
        {
            var propSpec = propbag.getSpecIfAvailable(propertyName);
            if (propSpec != null)
                return CreatePropertyChangeUndo(propSpec);
            else
                return null;
        }
        /// <summary>
        /// Does nothing without surface properties; the bag is suspended so the level-of-detail and
        /// visibility updates are applied as one change.
        /// </summary>
        public void UpdateSurfaceLevelOfDetails(bool alsoUpdatePropertyVisibility)
        {
            if (usedSurfaceProps != null)
            {
                propbag.SuspendPropBagChanges();
                try
                {
                    usedSurfaceProps.UpdateLevelOfDetails(propbag);
                    if (alsoUpdatePropertyVisibility)
                        UpdatePropertyVisibility();
                }
                finally
                {
                    propbag.ResumePropBagChanges();
                }
            }
        }
        /// <summary>
        /// Recomputes browsability inside a single suspend/resume pair, so the grid refreshes once
        /// rather than after each of the many changes below.
        /// </summary>
        public override void UpdatePropertyVisibility()
        {
            propbag.SuspendPropBagChanges();
            try
            {
                base.UpdatePropertyVisibility();
                propbag["FilePath"].Browsable = Main.AppConfig.IsExtensionEnabled("AddData");
                bool bIs3DOpen = Main.Is3dViewerOpen;
                // Stretch settings are offered only to the color-ramp and direct renderers, and
                // each stretch sub-setting appears only for the stretch types that use it.
                bool bIsStdRenderer = (rendererType == RendererType.ColorRamp || rendererType == RendererType.Direct);
                propbag["StretchType"].Browsable = bIsStdRenderer;
                propbag["StretchFunctions"].Browsable = bIsStdRenderer && stretchType == StretchType.Custom;
                propbag["StandardDeviationFactor"].Browsable = bIsStdRenderer && stretchType == StretchType.StandardDeviation;
                propbag["Gamma"].Browsable = bIsStdRenderer && (stretchType == StretchType.MinMax || stretchType == StretchType.StandardDeviation);
                propbag["StretchStatsType"].Browsable = bIsStdRenderer && (stretchType == StretchType.MinMax || stretchType == StretchType.StandardDeviation);
                propbag["ColorRamp"].Browsable = rendererType == RendererType.ColorRamp;
                propbag["UniqueValueColors"].Browsable = rendererType == RendererType.UniqueValue;
                propbag["ClassBreakColors"].Browsable = rendererType == RendererType.Classified;
                propbag["UseAsDem"].Browsable = RasterLevels.FullRasterInfo.BandCount == 1;
                propbag["UseAsSurface"].Browsable = bIs3DOpen && RasterLevels.FullRasterInfo.BandCount == 1 && !useAsDem;
                // Direct WMS mode is offered for WMS sources with custom requests, but stays
                // read-only unless CheckIfDirectWmsIsPossible actually created a cache.
                propbag["PreferDirectWmsMode"].Browsable = RasterLevels.RasterReaderWriter as IWmsRasterReader != null && ((IWmsRasterReader)RasterLevels.RasterReaderWriter).WmsConfig.CanMakeCustomRequests;
                propbag["PreferDirectWmsMode"].IsUserReadOnly = wmsBitmapCache == null;
                propbag["Band1"].Browsable = RasterLevels.FullRasterInfo.BandCount > 1;
                // In direct rendering with several bands, Band1 is labeled as the red channel and
                // Band2 to Band4 are shown; otherwise Band1 is the single displayed channel.
                bool showRgbBands = rendererType == RendererType.Direct && RasterLevels.FullRasterInfo.BandCount > 1; ;
                if (showRgbBands)
                {
                    propbag["Band1"].DisplayName = ResLibViewerStrings.Red_Channel;
                    propbag["Band1"].Description = ResLibViewerStrings.The_band_of_the_image_that_should_be_displayed_as_red;
                }
                else
                {
                    propbag["Band1"].DisplayName = ResLibViewerStrings.Channel;
                    propbag["Band1"].Description = ResLibViewerStrings.The_band_of_the_image_that_should_be_displayed;
                }
                propbag["Band2"].Browsable = showRgbBands;
                propbag["Band3"].Browsable = showRgbBands;
                propbag["Band4"].Browsable = showRgbBands;
                propbag["HasGCPs"].Browsable = HasGCPs;
                // RPC settings appear only when the source carries RPC parameters; the DEM choice
                // also needs RPC enabled, and the 3D-related ones need the 3D viewer open.
                bool hasRpcs = RasterLevels.FullRasterInfo.RpcParameters != null;
                propbag["UseRpc"].Browsable = hasRpcs;
                propbag["RpcDem"].Browsable = hasRpcs && useRpc;
                propbag["RpcDemIsGeoidal"].Browsable = hasRpcs;
                propbag["RpcTextureBias"].Browsable = hasRpcs && bIs3DOpen;
                propbag["IsTopRpc"].Browsable = hasRpcs && bIs3DOpen;
                propbag["LineShift"].Browsable = hasRpcs;
                propbag["SampleShift"].Browsable = hasRpcs;
                propbag["UseForTimeLine"].Browsable = Main.AppConfig.IsExtensionEnabled("TimeLine");
                propbag["TimeStampType"].Browsable = Main.AppConfig.IsExtensionEnabled("TimeLine") && UseForTimeLine;
                propbag["TimeStamp"].Browsable = Main.AppConfig.IsExtensionEnabled("TimeLine") && UseForTimeLine && !(this.TimeStampType == RasterTimeStampType.Source);
                propbag["BandTimesInterval"].Browsable = propbag["BandTimesIntervalUnit"].Browsable = Main.AppConfig.IsExtensionEnabled("TimeLine") && UseForTimeLine && this.TimeStampType == RasterTimeStampType.Band;
                propbag["UseDiagramLine"].Browsable = Main.AppConfig.IsExtensionEnabled("RasterInfo") || Main.AppConfig.IsExtensionEnabled("TimeLine");
                propbag["DiagramLine"].Browsable = UseDiagramLine;
                propbag["UseTmsCaching"].Browsable = RasterLevels.RasterReaderWriter as IWmsRasterReader != null;
                propbag["UseOfflineMode"].Browsable = RasterLevels.RasterReaderWriter as IWmsRasterReader != null && UseTmsCaching;
                propbag["UseDynamicPyramidLevelOffset"].Browsable = ProjectedLevels?.RasterReaderWriter.IsDynamicLevelOffsetRelevant ?? false;
                if (usedSurfaceProps != null)
                {
                    // A DEM layer shown in 3D refreshes surface visibility for every DEM layer,
                    // each inside its own suspend/resume on that layer's bag.
                    if (useAsDem && bIs3DOpen)
                    {
                        foreach (RasterLayer dem in Main.DemLayers)
                        {
                            if (dem.usedSurfaceProps != null)
                            {
                                dem.propbag.SuspendPropBagChanges();
                                try
                                {
                                    dem.usedSurfaceProps.UpdatePropertyVisibility(dem.propbag, true);
                                }
                                finally
                                {
                                    dem.propbag.ResumePropBagChanges();
                                }
                            }
                        }
                    }
                    else
                    {
                        usedSurfaceProps.UpdatePropertyVisibility(propbag, bIs3DOpen);
                    }
                }
            }
            finally
            {
                propbag.ResumePropBagChanges();
            }

        }
        [PropGrid]
        [NotCombineable]
        [Category("Extent")]
        public double XMin
        {
            // OrigExtent can throw, for example before the raster is loaded, so each extent bound
            // reports NaN instead of breaking the property grid.
            get
            {
                try
                {
                    return OrigExtent.Min.X;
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
                    return OrigExtent.Min.Y;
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
                    return OrigExtent.Max.X;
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
                    return OrigExtent.Max.Y;
                }
                catch
                {
                }
                return double.NaN;
            }
        }
        [PropGrid]
        [NotCombineable]
        [Category("Source")]
        [Editor(typeof(QUARONEX.LibGo.WinForms.UITypeEditors.TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override string FilePath
        {
            // When isSecretFilePath is set, the grid shows a fixed label instead of the data
            // source.
            get
            {
                if (isSecretFilePath)
                    return ResLibViewerStrings.Database_Connection;
                else
                    return DataSource;
            }
        }
        [PropGrid]
        [Category("Source")]
        public int RasterWidth => RasterLevels.FullRasterInfo.Width;
        [PropGrid]
        [Category("Source")]
        public int RasterHeight => RasterLevels.FullRasterInfo.Height;
        [PropGrid]
        [Category("Source")]
        public double CellSizeX => RasterLevels.FullRasterInfo.CellSize.X;
        [PropGrid]
        [Category("Source")]
        public double CellSizeY => RasterLevels.FullRasterInfo.CellSize.Y;
        [PropGrid]
        [Category("Source")]
        public int BandCount => RasterLevels.FullRasterInfo.BandCount;
        [PropGrid]
        [Category("Source")]
        public RasterPixelType PixelType => RasterLevels.FullRasterInfo.PixelType;
        [PropGrid]
        [Category("Source")]
        public double? NoDataValue => RasterLevels.FullRasterInfo.NullableNoDataValue;
        /// <summary>
        /// False when the projected levels fell back to being the raw levels, i.e. no projection or
        /// transformation is applied.
        /// </summary>
        [PropGrid]
        [Category("Source")]
        public bool OnTheFlyProjection => ProjectedLevels != RasterLevels;
        [PropGrid]
        [Browsable(false)]
        [Category("Source")]
        [Editor(typeof(QUARONEX.LibViewer.UITypeEditors.CustomTransformationTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]

        public CustomTransformation CustomTransformation
        {
            get { return customTransformation; }
            // Only a different instance triggers work: projected levels are rebuilt first, then
            // cached resources are dropped, the open georeferencing form is reloaded and DEM users
            // are notified.
            set
            {
                if (value != customTransformation)
                {
                    customTransformation = value;
                    setProjectedLevels();
                    disposeResources();
                    if (form_GeoReferencing != null && !form_GeoReferencing.IsDisposed)
                    {
                        form_GeoReferencing.LoadCustomTransformation(value);
                    }
                    if (useAsDem)
                        Main.DemsChanged(this);
                }
            }
        }
        /// <summary>
        /// Stores the override and reloads the raster so it is opened again with the new reference.
        /// </summary>
        protected void SetSpatRefOverride(ISpatRef newSpatRef)
        {
            spatRefOverride = newSpatRef;
            ReloadData();
        }
        /// <summary>
        /// Probes whether the data source can still be opened, without building pyramids; the
        /// reader is disposed immediately and any exception counts as failure.
        /// </summary>
        protected bool TryReopeningRaster()
        {
            try
            {
                RasterCreator.OpenRasterReader(DataSource, false, NeverCreatePyramid.Instance).Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Does nothing before the raw levels are loaded. The projected usage is released first,
        /// while it can still be told apart from the raw usage; both fields are then nulled before
        /// the raw levels are reloaded, so no alias to the disposed usage survives.
        /// </summary>
        public void ReloadData()
        {
            if (_rasterLevels != null)
            {
                Main.EnterLock();
                try
                {
                    resetProjectedLevels();
                    _rasterLevelsUsage.Dispose();
                    _rasterLevelsUsage = null;
                    _projectedLevelsUsage = null;
                    LoadRasterLevelsUsage();
                    RemoveLayerCache();
                    PropValueEdited(null);
                }
                finally
                {
                    Main.ExitLock();
                }
            }
        }

        [PropGrid]
        [Category("Source")]
        [Browsable(false)]
        [NotCombineable]
        public string SpatialReferenceStringOverride
        {
            get
            {
                return spatRefOverride?.GetSpatRefWkt();
            }
            // Null or empty text clears the override; the raster reloads only when the parsed
            // reference differs from the current override.
            set
            {
                ISpatRef spatRef = null;
                if (!string.IsNullOrEmpty(value))
                    spatRef = SpatRefHelpers.CreateFromWkt(value, true);
                if (!SpatRefHelpers.IsEqual(spatRef, spatRefOverride))
                {
                    SetSpatRefOverride(spatRef);
                }
            }
        }
        [PropGrid]
        [NotCombineable]
        [Category("WMS Rendering")]
        [Browsable(false)]
        public bool PreferDirectWmsMode { get; set; }
        [PropGrid]
        [NotCombineable]
        [Category("BandMapping")]
        public string Band1
        {
            // BandMapping is zero-based; the grid shows band numbers starting at 1.
            get
            {
                return (BandMapping[0] + 1).ToString();
            }
            set
            {
                // Parses the text and clamps it into 1 to BandCount before converting to a
                // zero-based index. Example with 3 bands: "5" becomes 2, "0" becomes 0;
                // non-numeric text makes int.Parse throw.
                int bandNr = Math.Max(1, Math.Min(int.Parse(value), RasterLevels.FullRasterInfo.BandCount)) - 1;
                if (BandMapping[0] != bandNr)
                {
                    // Color tables built for the previous band no longer apply, so unique-value
                    // colors are discarded and class-break min/max must be recalculated.
                    BandMapping[0] = bandNr;
                    classBreakColors?.InvalidateMinMax();
                    uniqueValueColors = null; uniqueValueColorsFromSource = false;
                    ReCreateSubLayers();
                }
            }
        }
        [PropGrid]
        [NotCombineable]
        [Category("BandMapping")]
        public string Band2
        {
            get
            {
                return (BandMapping[1] + 1).ToString();
            }
            set
            {
                // Same clamping as Band1, but the sublayers are recreated even when the mapping is
                // unchanged, and color settings are left as they are.
                BandMapping[1] = Math.Max(1, Math.Min(int.Parse(value), RasterLevels.FullRasterInfo.BandCount)) - 1;
                ReCreateSubLayers();
            }
        }
    }
}
