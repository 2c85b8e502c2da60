/*
 * Draws a raster layer on the map and keeps its tree sub-nodes, colour tables and timeline state
 * in step with its rendering settings. DrawBgGraphics picks a pyramid level for the view's cell
 * size, then either draws a cached WMS bitmap or renders the visible pixels through a render from
 * createRasterRenderer, splitting large views into parts of 4096 pixels. createRasterRenderer
 * first calls PrepareDrawing, which may compute band statistics, class break colours or unique
 * value colours under Main's lock and then rebuild the sub-layers on the form's thread.
 * ComputeUniqueValues takes values from a histogram when an integer band has unit-wide bins, and
 * otherwise scans every pixel. The remaining members answer hit tests, snapping, WMS feature info
 * requests and timeline queries against the projected raster extent.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.HistogramViewer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.Layer;

public partial class RasterLayer : DataLayer, IUniqueValueColorsComputer, IManagedRasterLevelsItem,
    ICustomStretchableItem, IReloadData, IDXResourceContainer, ISnapInfo, ILayerWithSubLayers
{
    public override void DrawBgGraphics(ILayerCheckStateProvider? nodeStates,
        DrawMapInfo mapInfo, Renderer renderer) {
        // Runs before the check-state test, so it happens for every draw call, even when the layer
        // is unchecked or out of scale range.
        CheckRpcDem(mapInfo);
        if (nodeStates is not null && nodeStates.IsChecked(this)
            && IsInScaleRange(mapInfo.MapScale)
            && ProjectedLevels is not null) {
            // A minUsedLevel of 0 counts as unset; the fallback is the levels' own minimum, but
            // never below -10 (a MinLevel of -14 gives -10).
            int minlevel = minUsedLevel;
            if (minlevel == 0) minlevel = Math.Max(ProjectedLevels.MinLevel, -10);
            // The level follows the view's horizontal cell size, shifted by the layer's pyramid
            // bias, with minlevel passed along.
            int preferedLevel = ProjectedLevels.GetSuggestedLevel(
                mapInfo.CellSize.X, pyramidLevelBiasValue, minlevel);
            DataRaster raster = ProjectedLevels.GetLevelRaster(preferedLevel);
            // Pixel range of that level that falls inside the view; when it is empty the method
            // returns before the centre cross is drawn too.
            IndexExtent relevantIndexExtent = raster.getRelevantPixelRange(mapInfo.Extent);
            if (relevantIndexExtent.isEmpty) return;

            // The cached WMS path is only tried when a cache exists and the view is at most 4096
            // pixels on each side.
            if (PreferDirectWmsMode && wmsBitmapCache is not null
                && mapInfo.Width <= 4096 && mapInfo.Height <= 4096) {
                try {
                    // Raster pixels are turned back into a map extent, then into whole view
                    // pixels, and that pixel range into a map extent again, so the requested
                    // bitmap lines up exactly with the view's pixel grid.
                    IndexExtent rasterExtent = mapInfo.getRelevantPixelRange(
                        raster.getExtent(relevantIndexExtent));
                    Extent saveDirExtent = mapInfo.getExtent(rasterExtent);
                    IDrawableBitmap bitmap = wmsBitmapCache.GetDrawableBitmap(saveDirExtent, rasterExtent.Width, rasterExtent.Height);
                    // Transparency is a percentage; 25 gives an alpha of 0.75.
                    bitmap.Alpha = 1.0f - this.transparency / 100.0f;
                    // The bitmap was requested at exactly rasterExtent's size, so it is placed
                    // unscaled at that range's first view pixel.
                    bitmap.DrawImageUnscaled(renderer, rasterExtent.Start.X,
                        rasterExtent.Start.Y, ImageInterpolationMode.NearestNeighbor);
                    // Don't dispose bitmap because it is cached
                    return;
                }
                catch (Exception exc) {
                    // On any failure the error is reported and the cache is cleared and dropped,
                    // so this draw falls through to the normal render path below and later draws
                    // skip the WMS branch.
                    OnDrawException(exc);
                    wmsBitmapCache.ClearCache();
                    wmsBitmapCache = null;
                }
            }
            // Normal path: when the needed raster pixels fit in 4096 on each side, one render
            // covers them.
            if (relevantIndexExtent.Width <= 4096 && relevantIndexExtent.Height <= 4096) {
                drawRaster(raster, preferedLevel, relevantIndexExtent, mapInfo, renderer);
            } else {
                // Otherwise the view pixels covered by those raster pixels are split by
                // IndexExtentParts with a part size of 4096, and each part is rendered on its own.
                IndexExtent fullIndexExtent = mapInfo.getIndexExtent(raster.getExtent(relevantIndexExtent));
                IndexExtentParts parts = IndexExtentParts.GetParts(ref fullIndexExtent, 4096);
                foreach (IndexExtent saveDirIndexExtent in parts.EnumerateParts()) {
                    // Each part gets its own DrawMapInfo, whose pixel origin is the part's start,
                    // and its own raster pixel range; parts the raster does not cover are skipped.
                    DrawMapInfo saveDirMapInfo = mapInfo.GetPartDrawMapInfo(saveDirIndexExtent);
                    relevantIndexExtent = raster.getRelevantPixelRange(saveDirMapInfo.Extent);
                    if (relevantIndexExtent.isEmpty) continue;
                    var oldTransform = renderer.Transform;
                    var oldClip = renderer.Clip;
                    try {
                        // The clip is set in pixel-edge coordinates (start - 0.5) so a part cannot
                        // draw over its neighbours, and the translation moves the part's local
                        // pixel origin to its place in the view.
                        renderer.IntersectClip(new System.Drawing.RectangleF(
                                     saveDirIndexExtent.Start.X - 0.5f, saveDirIndexExtent.Start.Y - 0.5f,
                                     saveDirIndexExtent.Width, saveDirIndexExtent.Height));
                        renderer.TranslateTransform(saveDirIndexExtent.Start.X, saveDirIndexExtent.Start.Y);
                        drawRaster(raster, preferedLevel,
                            relevantIndexExtent, saveDirMapInfo, renderer);
                    }
                    finally {
                        // Restored in finally, so the next part and later drawing see the original
                        // transform and clip even if drawRaster throws.
                        renderer.Transform = oldTransform;
                        renderer.Clip = oldClip;
                        oldClip.Dispose();
                    }
                }
            }
            // Drawn after the raster so it sits on top, using the full view's mapInfo.
            ShapeElement? centerCross = CenterCross;
            if (centerCross is not null) centerCross.DrawGraphics(nodeStates, mapInfo, renderer);
        }
    }

    /// <summary>
    /// For the Direct renderer the distinct non-negative BandMapping entries are returned in
    /// mapping order, e.g. {2,1,2,-1} gives {2,1}; other renderers use only the first entry, and a
    /// negative first entry gives an empty span.
    /// </summary>
    public ReadOnlySpan<int> GetUsedBands() {
        ReadOnlySpan<int> usedBands = default;
        if (RendererType == RendererType.Direct) {
            List<int> uniqueBands = new List<int>(4);
            foreach (int band in BandMapping) {
                if (band >= 0 && !uniqueBands.Contains(band)) uniqueBands.Add(band);
            }
            usedBands = uniqueBands.ToArray().AsSpan();
        } else if (BandMapping[0] >= 0) {
            usedBands = BandMapping.AsSpan(0, 1);
        }
        return usedBands;
    }

    /// <summary>
    /// Create the sub layers fitting to the current properties.
    /// </summary>
    public void ReCreateSubLayers() {
        Main.ReCreateSubLayersFor(this);
    }

    /// <summary>
    /// Builds the nodes that fit the renderer type, then replaces the DummyLayerNode entries at the
    /// front of SubNodes with them; colorRampNode is reset first, so it stays null unless the
    /// ColorRamp branch sets it.
    /// </summary>
    void ILayerWithSubLayers.ReCreateSubLayersInternal() {
        List<BaseLayer> newSubLayers = new List<BaseLayer>();
        colorRampNode = null;
        // Direct rendering with several bands gets one node per red, green and blue channel; the
        // fourth, transparent-coloured node appears only when BandMapping[3] is not -1.
        if (_rasterLevels is not null && rendererType == RendererType.Direct && BandCount > 1) {
            newSubLayers.Add(new SimplePixelColorNode(Main, ResLibGoStrings.Band + " " + Band1, new ARGB(Color.Red)));
            newSubLayers.Add(new SimplePixelColorNode(Main, ResLibGoStrings.Band + " " + Band2, new ARGB(Color.Green)));
            newSubLayers.Add(new SimplePixelColorNode(Main, ResLibGoStrings.Band + " " + Band3, new ARGB(Color.Blue)));
            if (BandMapping[3] != -1) {
                newSubLayers.Add(new SimplePixelColorNode(Main, ResLibGoStrings.Band + " " + Band4, new ARGB(Color.Transparent)));
            }
        } else if (rendererType == RendererType.ColorRamp) {
            // The node receives a copy of the ramp bitmap, or null when the ramp has none.
            colorRampNode = new ColorRampNode(Main, "",
                ((Image)ColorRampManager.Default.getColorRamp(this.colorRamp).Bitmap)?.Clone() as Bitmap);
            newSubLayers.Add(colorRampNode);
            if (_rasterLevels is not null && this.StretchType != StretchType.None) {
                // Statistics come from TryGetStats; when it returns null no min/max labels are
                // added.
                BandStats? bandStats = _rasterLevels.GetFullRaster()[BandMapping[0]].TryGetStats(GetStatsMode.None);
                if (bandStats is not null) {
                    string approx = "";
                    // A "~" prefix marks approximate statistics, e.g. "Min: ~3.5".
                    if (bandStats.isApprox) approx = "~";
                    string strMin, strMax;
                    // Float bands format their bounds at float precision rather than as doubles.
                    if (PixelType == RasterPixelType.PT_FLOAT) {
                        strMin = ((float)bandStats.min).ToString();
                        strMax = ((float)bandStats.max).ToString();
                    } else {
                        strMin = bandStats.min.ToString();
                        strMax = bandStats.max.ToString();
                    }
                    newSubLayers.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Min + ": " + approx + strMin));
                    newSubLayers.Add(new SimpleLabelNode(Main, ResLibViewerStrings.Max + ": " + approx + strMax));
                }
            }
        } else if (rendererType == RendererType.UniqueValue) {
            if (uniqueValueColors is not null) {
                // Below 300 values each one gets its own node, in sorted key order; at 300 or more
                // a single label shows only the count.
                if (uniqueValueColors.ColorCount < 300) {
                    foreach (double val in uniqueValueColors.EnumerateSortedKeys()) {
                        newSubLayers.Add(new RasterUniqueValueNode(Main, val,
                             uniqueValueColors[val], this.LayerAdjustable));
                    }
                } else {
                    newSubLayers.Add(new SimpleLabelNode(Main,
                        uniqueValueColors.ColorCount.ToString() + " " + ResLibViewerStrings.unique_values));
                }
            }
        } else if (rendererType == RendererType.Classified) {
            ClassBreakColors? usedColors = this.classBreakColors;
            if (usedColors is not null) {
                for (int i = 0; i < usedColors.ClassCount; i++) {
                    newSubLayers.Add(new RasterClassBreakNode(Main, i,
                        usedColors.GetBreak(i), usedColors.GetColorByIndex(i), usedColors.GetClassLabel(i)));
                }
            }
        } else if (rendererType == RendererType.ContourLevels) {
            // Contour and slope level nodes take their breaks and colours from Main, not from this
            // layer.
            ClassBreakColors usedColors = Main.ContourClassBreakColors!;
            if (usedColors is not null) {
                for (int i = 0; i < usedColors.ClassCount; i++) {
                    newSubLayers.Add(new RasterContourLevelNode(Main, i,
                        usedColors.GetBreak(i), usedColors.GetColorByIndex(i), usedColors.GetClassLabel(i)));
                }
            }
        } else if (rendererType == RendererType.SlopeLevels) {
            ClassBreakColors usedColors = Main.SlopeClassBreakColors!;
            if (usedColors is not null) {
                for (int i = 0; i < usedColors.ClassCount; i++) {
                    newSubLayers.Add(new RasterSlopeLevelNode(Main, i,
                        usedColors.GetBreak(i), usedColors.GetColorByIndex(i), usedColors.GetClassLabel(i)));
                }
            }
        }
        // Insert events stay suspended and the tree update stays open until finally, so one tree
        // change is reported for the whole swap, even on failure.
        SuspendSubNodesInsertedEvent = true;
        Main.BeginTreeUpdate();
        try {
            // Only DummyLayerNode entries at the very front are removed, stopping at the first
            // other node; each is taken out of the selection first so the selection does not keep
            // detached nodes.
            while (SubNodes.Count > 0 && SubNodes[0] is DummyLayerNode node) {
                Main.LayerSelection.SelectedLayers.Remove(node);
                SubNodes.RemoveAt(0);
            }
            // Inserting at index i puts the new nodes at the front in list order, ahead of any
            // remaining sub nodes.
            for (int i = 0; i < newSubLayers.Count; i++) {
                SubNodes.Insert(i, newSubLayers[i]);
            }
        }
        finally {
            Main.EndTreeUpdate();
            SuspendSubNodesInsertedEvent = false;
        }
    }

    /// <summary>
    /// Draws the pixels relevantIndexExtent of raster (a level of the projected levels) through the
    /// layer's render, with its transparency, stretched over their place in mapInfo.
    /// </summary>
    private void drawRaster(DataRaster raster, int level, IndexExtent relevantIndexExtent, DrawMapInfo mapInfo, Renderer renderer) {
        // The render spans the whole level raster with the layer's transparency and area-of-view
        // stretch allowed, while the bitmap covers only relevantIndexExtent, built with the
        // application's worker thread count.
        IndexExtent fullIndexExtent = new IndexExtent(0, 0, raster.Width - 1, raster.Height - 1);
        using BaseRasterRender render = createRasterRenderer(raster, ProjectedLevels, fullIndexExtent, transparency, NoDataColorValue, true);
        using IDrawableBitmap bitmap = renderer.Core.CreateRenderedBitmap(render, relevantIndexExtent, ApplicationInfo.WorkerThreadCount);
        // Top-left uses the extent's minimum X and maximum Y, and bottom-right the reverse,
        // because map Y rises upward while view Y runs downward.
        Extent pixelsExtent = raster.getExtent(relevantIndexExtent);
        DVector2 topLeft = mapInfo.MapToDPixel(new DVector2(pixelsExtent.Min.X, pixelsExtent.Max.Y));
        DVector2 bottomRight = mapInfo.MapToDPixel(new DVector2(pixelsExtent.Max.X, pixelsExtent.Min.Y));
        // MapToDPixel puts pixel centres on whole numbers, so these corners already lie on the
        // pixel edges (-0.5 for the first pixel) where GDI+ draws them.
        bitmap.DrawImage(renderer, new RectangleF((float)topLeft.X, (float)topLeft.Y,
            (float)(bottomRight.X - topLeft.X), (float)(bottomRight.Y - topLeft.Y)), interpolationMode);
    }
    /// <summary>
    /// Create a raster render like it is used to draw the layer data. This method is useful for operations that work exactly
    /// on the drawn pixels (e.g. save current area, compute statistics of visible area).
    /// </summary>
    /// <param name="level"></param>
    /// <param name="useMainSpatRef"></param>
    /// <param name="noDataColorValue"></param>
    /// <param name="allowAreaOfViewStretch">
    /// Allow using the statistics of the area of view even if this is normally not used.
    /// This is usefull if the spatial reference is different from the map or the resulting render
    /// is then used in an export.
    /// </param>
    /// <returns></returns>
    public BaseRasterRender CreateRasterRenderer(int level, bool useMainSpatRef,
        ColorValue noDataColorValue, bool allowAreaOfViewStretch = true) {
        ManagedRasterLevels levels;
        // The main spatial reference selects the projected levels, otherwise the source levels are
        // used.
        if (useMainSpatRef) levels = ProjectedLevels;
        else levels = RasterLevels;
        DataRaster rasterToUse = levels.GetLevelRaster(level);
        return CreateRasterRenderer(rasterToUse, RasterLevels, noDataColorValue,
            allowAreaOfViewStretch);
    }

    /// <summary>
    /// Create a raster render like it is used to draw the layer data. This method is useful for operations that work exactly
    /// on the drawn pixels (e.g. save current area, compute statistics of visible area).
    /// </summary>
    /// <param name="usedRaster"></param>
    /// <param name="usedLevels"></param>
    /// <param name="noDataColorValue"></param>
    /// <param name="allowAreaOfViewStretch"></param>
    /// <returns></returns>
    public BaseRasterRender CreateRasterRenderer(DataRaster usedRaster, ManagedRasterLevels usedLevels,
        ColorValue noDataColorValue, bool allowAreaOfViewStretch = true) {
        // Transparency is passed as 0, so renders made here are fully opaque, unlike drawRaster's,
        // which use the layer's transparency.
        IndexExtent fullIndexExtent = new IndexExtent(0, 0, usedRaster.Width - 1, usedRaster.Height - 1);
        return createRasterRenderer(usedRaster, usedLevels, fullIndexExtent, 0,
            noDataColorValue, allowAreaOfViewStretch);
    }

    /// <summary>
    /// Prepare some internal states necessary for drawing like e.g. creation of UniqueValueColors.
    /// Call this before the parallel gathering of the data images for the render items is started.
    /// </summary>
    public void PrepareDrawing() {
        // Classified: band statistics of the first mapped band are computed over the full raster,
        // under Main's lock, only when there are no class colours yet or their min/max are out of
        // date.
        if (rendererType == RendererType.Classified) {
            if (classBreakColors is null || !classBreakColors.MinMaxUpToDate) {
                Main.EnterLock();
                try {
                    BandStats bandStats;
                    using (ProcessInfo.Create(out ProcessInfo psInfo, ResLibGoStrings.Computing_Band_Statistics)) {
                        bandStats = RasterLevels.GetFullRaster()[BandMapping[0]].ComputeStats(psInfo, false);
                    }
                    // The first time, five classes between the band's min and max are built from
                    // the layer's colour ramp and the sub-layers are rebuilt; later calls only
                    // move the existing classes' min/max.
                    if (classBreakColors is null) {
                        ClassBreakColorsSettings settings = new ClassBreakColorsSettings(bandStats.min, bandStats.max);
                        settings.CreateClassColors(5, colorRamp, ColorRampManager.Default.getColorRamp(colorRamp),
                            false, false);
                        ClassBreakColors temp = settings.Create();
                        classBreakColors = temp;
                        invokeReCreateSubLayers();
                    } else {
                        classBreakColors.UpdateMinMax(bandStats.min, bandStats.max);
                    }
                }
                finally { Main.ExitLock(); }
            }
        } else if (rendererType == RendererType.UniqueValue) {
            // UniqueValue: runs only while no list exists; a list stored with the raster levels is
            // preferred, and only otherwise are values computed from the pixels.
            if (uniqueValueColors is null) {
                UniqueValueColors? usedUniqueValueColors = RasterLevels.GetUniqueValueColors(BandMapping[0]);
                if (usedUniqueValueColors is not null) { //read precomputed list
                    uniqueValueColors = usedUniqueValueColors;
                    uniqueValueColorsFromSource = true;
                } else {
                    uniqueValueColors = new UniqueValueColors();
                    uniqueValueColorsFromSource = false;
                    using(ProcessInfo.Create(out ProcessInfo psInfo, ResLibViewerStrings.Unique_Value_Colors, true)) {
                        try {
                            ComputeUniqueValues(psInfo, uniqueValueColors, out bool modified,
                                false, out double[] unused);
                        } catch (Exception exc) {
                            // A failed computation is logged and leaves the new list as far as it
                            // got, possibly empty; the sub-layers are rebuilt in either case.
                            psInfo.LogError(exc);
                        }
                    }
                }
                invokeReCreateSubLayers();
            }
        }
        return;
    }

    private void invokeReCreateSubLayers() {
        // When called off the form's thread, the rebuild is posted with BeginInvoke and runs
        // later, so this call does not wait for the UI thread.
        if (Main.Form is System.Windows.Forms.Control form && form.InvokeRequired) {
            form.BeginInvoke(new Action(ReCreateSubLayers));
        } else {
            ReCreateSubLayers();
        }
    }

    /// <summary>
    /// Adds each value of the first mapped band that uniqueValues lacks, with a random colour, and
    /// sets modified when any was added; with determineUnusedValues it also returns keys of
    /// uniqueValues that the band does not contain. All of it runs under Main's lock.
    /// </summary>
    public void ComputeUniqueValues(ProcessInfo processInfo, UniqueValueColors uniqueValues,
        out bool modified, bool determineUnusedValues, out double[] unusedValues) {
        bool valuesDone = false;

        modified = false;
        unusedValues = [];
        Main.EnterLock();
        try {
            IBand band = RasterLevels.GetFullRaster()[BandMapping[0]];

            UniqueList<double> uniqueRasterValues = new UniqueList<double>();
            if (RasterInformation
                .IsIntegerPixelType(band.Info.PixelType)) {
                // An integer band whose value range is under 65535 can be read from its histogram:
                // if the first bin is exactly 1 wide, every bin with a non-zero count stands for
                // one value.
                BandStats stats = band.ComputeStats(processInfo, true);
                if (stats.max - stats.min < 65535 && stats.hist is not null && stats.hist.BinCount > 0) {
                    Histogram hist = stats.hist;
                    hist.GetBinBorder(0, out double binBorder0, out double binBorder1);
                    if (binBorder1 - binBorder0 == 1) { //pixel values are decribed by a histogram with values nicely stepped by 1
                        for (int i = 0; i < hist.BinCount; i++) {
                            if (hist.GetCount(i) > 0) {
                                int val = hist.GetBinIntegerMiddle(i); //nicest way to compute the value -> the middle value without rounding errors.
                                uniqueRasterValues.Add(val);
                            }
                        }
                        valuesDone = true;
                    }
                }
            }
            if (!valuesDone) {
                // A full pixel scan is refused for rasters that are neither only local nor
                // temporary and have over 25,000,000 pixels, e.g. 5000 x 5001; the long cast keeps
                // the product from overflowing int.
                if (!RasterLevels.OnlyLocalData && !RasterLevels.IsTempRaster && band.Info.Width * (long)band.Info.Height > 25000000)
                    throw new Exception(ResLibViewerStrings.Can_t_compute_unique_values_);

                uniqueRasterValues = computeUniqueValues(processInfo, band);
            }

            // The no-data value is removed so it never receives a colour.
            if (band.Info.HasNoDataVal)
                uniqueRasterValues.Remove(band.Info.DoubleNoDataValue);

            if (determineUnusedValues) {//determine unused values
                List<double> tempUnused = new List<double>();
                foreach (double val in uniqueValues.Keys) {
                    if (!uniqueRasterValues.Contains(val) && val != band.Info.DoubleNoDataValue)
                        tempUnused.Add(val);
                }
                unusedValues = tempUnused.ToArray();
            }


            // New values are added in ascending order, so keys enter uniqueValues sorted by value.
            foreach (double val in uniqueRasterValues.Where((double v) => !uniqueValues.ContainsKey(v)).OrderBy(v => v)) {
                uniqueValues.Add(val, new ColorWithName(ColorHelpers.getRandomARGB(), null));
                modified = true;
            }
        } finally { Main.ExitLock(); }
    }

    private BaseRasterRender createRasterRenderer(DataRaster usedRaster, ManagedRasterLevels usedLevels,
        IndexExtent fullIndexExtent, int transparency, ColorValue noDataColorValue, bool allowAreaOfViewStretch) {
        // PrepareDrawing runs first so class break and unique value colours exist before the
        // render is built.
        PrepareDrawing();
        ClassBreakColors? usedClassBreakColors = null;
        // Only contour, slope and classified renderers use class breaks; for every other type
        // usedClassBreakColors stays null.
        if (rendererType == RendererType.ContourLevels)
            usedClassBreakColors = Main.ContourClassBreakColors;
        else if (rendererType == RendererType.SlopeLevels)
            usedClassBreakColors = Main.SlopeClassBreakColors;
        else if (rendererType == RendererType.Classified)
            usedClassBreakColors = this.classBreakColors;

        // Without area-of-view stretch the stats type is forced to Dataset, and transparency
        // becomes opacity, e.g. 30 gives 0.7.
        return RasterRenderCreator.CreateRasterRender(usedLevels, usedRaster, fullIndexExtent,
            this.rendererType, this.stretchType, stretchFunctions, standardDeviationFactor, gamma,
            allowAreaOfViewStretch ? stretchStatsType : StretchStatsType.Dataset,
            adjustedStatsHelper,
            tfAttr.ColorRamp, BandMapping, uniqueValueColors, usedClassBreakColors,
            1.0 - transparency / 100.0, backGroundValue, backGroundTolerance, noDataColorValue);
    }

    private static UniqueList<double> computeUniqueValues(ProcessInfo processInfo, IBand band) {
        using IProgressBar? progressBar = processInfo.Pbc?.Create(ResLibViewerStrings.RasterLayer_Determining_Unique_Values, ProgressStyle.DetailProcessInfo);
        UniqueList<double> uniqueValues = new UniqueList<double>();
        RasterInformation rasterInfo = band.Info;

        using IBandPixels pixels = band.GetPixels();
        {
            for (int y = 0; y < rasterInfo.Height; y++) {
                // The limit is checked only at the start of each row, so up to one row of extra
                // values can be collected before TooManyUniqueValuesException is thrown.
                if (uniqueValues.Count > maxUniqueValCount)
                    throw new TooManyUniqueValuesException();

                for (int x = 0; x < rasterInfo.Width; x++) {
                    double val = pixels.GetDouble(x, y);
                    uniqueValues.Add(val);
                }
                // Cancellation is checked and progress reported once per row, as the fraction of
                // rows done.
                processInfo.ThrowIfCancellationRequested();
                if (progressBar is not null)
                    progressBar.SetProgress(y / (double)rasterInfo.Height);
            }
        }
        return uniqueValues;
    }

    public void ApplySymbologyFrom(RasterLayer? otherRasterLayer) {
        // A null layer leaves this layer unchanged; otherwise the other layer's symbology is
        // written to XML and imported here, and errors from the import are gathered in the logger
        // and reported once at the end.
        if (otherRasterLayer is not null) { //simple copy of the XML Symbology
            ImportErrorLogger logger = new ImportErrorLogger();
            try {
                LayerExportImportSettings iSettings = new LayerExportImportSettings(Main,
                new ExportImportSettings(null), true);
                ImportLayerPropertiesFromXml(iSettings, otherRasterLayer.CreateSymbologyXmlNode(), logger);
            } catch (Exception exc) {
                logger.LogException(exc);
            }
            logger.GlobalLogErrorIfAny(null);
        }
    }

    public void SetEnteredCustomTransformation(CustomTransformation? newTransformation) {
        if (newTransformation != customTransformation) {
            // The undo entry records the old transformation before it is replaced, and only when
            // the property bag has a spec for it.
            PropBag.APropSpec? propSpec = propbag.getSpecIfAvailable(nameof(CustomTransformation));
            if (propSpec is not null) { //Apply the change on the undo redo stack
                Main.UndoRedoManager.AddUndo(new PropertyChangeOperation(this, propSpec.Name,
                    propSpec.DisplayName, this.customTransformation, true));
            }

            customTransformation = newTransformation;
            // Projected levels are rebuilt for the new transformation and resources are released;
            // DEM users are notified only when the layer serves as a DEM.
            setProjectedLevels();
            disposeResources();
            if (useAsDem) Main.DemsChanged(this);
        }
    }

    /// <inheritdoc/>
    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        Extent extent, bool includeBgLayers, LayerCollection layers) {
        // The layer is listed only when background layers are requested, it is fully checked (or
        // there are no check states), and its projected extent meets the requested extent.
        if (includeBgLayers && (nodeStates is null || nodeStates.IsFullyChecked(this))
            && Extent.Intersects(in ProjectedLevels.FullRasterInfo.Extent, in extent)) {
            layers.Add(this);
        }
    }

    /// <inheritdoc/>
    public override void GetLayers(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, LayerCollection layers) {
        if (nodeStates is null || nodeStates.IsFullyChecked(this)) {
            if (ProjectedLevels.FullRasterInfo.Extent.isPointInside(ref pos)) {
                // The entry carries the WMS feature info request for pos, which is null for
                // non-WMS rasters.
                layers.Add(this, GetFeatureInfo(mapInfo, pos));
            }
        }
    }

    /// <summary>
    /// For a WMS layer, the GetFeatureInfo request for pos in the map view, in the form the
    /// identify form opens: "user:password|url" when the service has a user, else the url. The
    /// request is the view's GetMap request with the pixel of pos (X/Y for WMS 1.1, I/J later)
    /// and HTML as info format. Null for other rasters.
    /// </summary>
    private string? GetFeatureInfo(DrawMapInfo mapInfo, DVector2 pos) {
        if (RasterLevels.RasterReaderWriter is not IWmsRasterReader wmsReader || !wmsReader.WmsConfig.IsWms)
            return null;
        WmsConfig config = wmsReader.WmsConfig;
        // The first GetMap URL template is filled with the view's extent and size in invariant
        // culture; a reprojected layer requests it in the main spatial reference.
        string url = string.Format(System.Globalization.CultureInfo.InvariantCulture,
            config.GetMapRequestUrls(IsReprojected ? Main.SpatialReference : null)[0],
            mapInfo.Extent.Min.X, mapInfo.Extent.Min.Y, mapInfo.Extent.Max.X, mapInfo.Extent.Max.Y, mapInfo.Width, mapInfo.Height);
        // The request type is swapped case-insensitively, keeping all other GetMap parameters.
        url = MiscHelpers.ReplaceString(url, "REQUEST=GetMap", "REQUEST=GetFeatureInfo", StringComparison.InvariantCultureIgnoreCase);
        Index2 pixel = mapInfo.MapToPixel(pos);
        url += "&QUERY_LAYERS=" + config.Service!.Layers + "&INFO_FORMAT=text/html"
            + (config.IsVersion11 ? "&X=" : "&I=") + pixel.X + (config.IsVersion11 ? "&Y=" : "&J=") + pixel.Y;
        return config.UserPwd != null && config.UserPwd.Contains(':') ? config.UserPwd + "|" + url : url;
    }

    public override void AddSnapPositions(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, double maxSnapDist, bool checkLines, List<SnapPosition> snapPositions) {
        if (nodeStates is null || nodeStates.IsFullyChecked(this)) {
            // Snapping targets the envelope of the layer's map extent; an empty extent adds no
            // positions.
            Extent mapExtent = GetMapExtent();
            if (!mapExtent.isEmpty) {
                DEnvelope envelope = new DEnvelope(mapExtent, Main.SpatialReference);
                envelope.AddSnapPositions(pos, maxSnapDist, checkLines, false, this, snapPositions);
            }
        }
    }

    /// <summary>
    /// Rasters contribute no trace lines.
    /// </summary>
    public override void AddTraceLines(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo, List<DPolyline> lines) {
    }

    public override BaseLayer? GetTopMostLayer(ILayerCheckStateProvider? nodeStates, DrawMapInfo mapInfo,
        DVector2 pos, out object? featureInfo) {
        // Feature info is always null; a hit needs only pos inside the projected extent and the
        // layer fully checked (or no check states).
        featureInfo = null;
        if (nodeStates is null || nodeStates.IsFullyChecked(this)) {
            if (ProjectedLevels.FullRasterInfo.Extent.isPointInside(ref pos)) {
                return this;
            }
        }
        return null;
    }

    /// <inheritdoc/>
    public override void ApplyTimeLineStatus(IMapControl mapControl, DateTime timeStamp, bool incremental) {
        if (UseForTimeLine) {
            // The check state before the first timeline step is stored once, so
            // ResetTimeLineStatus can restore it.
            if (!timelineStatusIsSet) {
                wasCheckedBeforeTimetime = mapControl.IsChecked(this);
                timelineStatusIsSet = true;
            }
            // With a layer time stamp, or source mode without band times, the whole layer is
            // shown: in incremental mode once the timeline reaches its stamp, otherwise only on an
            // exact match.
            if (TimeStampType == RasterTimeStampType.Layer || timeStampType == RasterTimeStampType.Source && bandTimes.Count == 0) {
                if (incremental) mapControl.SetChecked(this, TimeStamp <= timeStamp);
                else mapControl.SetChecked(this, TimeStamp.Equals(timeStamp));
            } else {
                // With band times, the band for timeStamp becomes Band1 as a 1-based string (index
                // 2 gives "3"), and the layer is checked only when such a band exists.
                bool found = bandTimes.TryGetValue(timeStamp, out int mNo);
                if (found) {
                    Band1 = (mNo + 1).ToString();
                    PropValueEdited(propbag["Band1"]);
                    UpdatePropertyVisibility();
                }
                mapControl.SetChecked(this, found);
            }
        }
    }

    /// <inheritdoc/>
    public override void ResetTimeLineStatus(IMapControl mapControl) {
        if (UseForTimeLine && timelineStatusIsSet) {
            // Clearing the flag lets the next timeline run record the check state again.
            mapControl.SetChecked(this, wasCheckedBeforeTimetime);
            timelineStatusIsSet = false;
        }
    }

    /// <inheritdoc/>
    public override void CollectTimeLineTimes(UniqueList<DateTime> timeStamps) {
        if (UseForTimeLine) {
            // Band-timed layers report every band time; all others report their single layer
            // stamp.
            if (timeStampType == RasterTimeStampType.Band || timeStampType == RasterTimeStampType.Source && bandTimes.Count > 0) {
                foreach (DateTime dt in bandTimes.Keys) {
                    timeStamps.Add(dt);
                }
            } else timeStamps.Add(TimeStamp);
        }
    }

    /// <inheritdoc/>
    public override void CollectTimeLineValues(DateTime timeStamp, DVector2 mapPos, List<(BaseLayer layer, double value)> values) {
        if (UseForTimeLine && ProjectedLevels.FullRasterInfo.Extent.isPointInside(ref mapPos)) {
            // Adding 0.5 before truncating rounds the fractional pixel position to the nearest
            // pixel for non-negative coordinates, e.g. 4.6 becomes 5.
            DVector2 pixelPos = ProjectedLevels.FullRasterInfo.MapToDPixel(mapPos);
            if (TimeStampType == RasterTimeStampType.Band || timeStampType == RasterTimeStampType.Source && bandTimes.Count > 0) {
                // Band mode reads the band mapped to timeStamp; layer mode reads band 0 only on an
                // exact stamp match; only valid pixel values are added.
                if (bandTimes.TryGetValue(timeStamp, out int bandIdx)) {
                    using IBandPixels pixels = ProjectedLevels.GetFullRaster()[bandIdx].GetPixels();
                    if (pixels.TryGetValidDouble((int)(pixelPos.X + 0.5), (int)(pixelPos.Y + 0.5), out double val)) {
                        values.Add((this, val));
                    }
                }
            } else if (TimeStamp.Equals(timeStamp)) {
                using IBandPixels pixels = ProjectedLevels.GetFullRaster()[0].GetPixels();
                if (pixels.TryGetValidDouble((int)(pixelPos.X + 0.5), (int)(pixelPos.Y + 0.5), out double val)) {
                    values.Add((this, val));
                }
            }
        }
    }

    public double[] GetQuantiles(ProcessInfo processInfo, int classCount) {
        BandStats stats = tfAttr.Stats.GetBandStatsProvider(BandMapping[0]).GetStats(processInfo, true);
        Histogram histogram = stats.hist;
        // Breaks are taken while walking the histogram of the first mapped band: a bin adds at
        // most one candidate when the running count passes idx * step.
        double step = histogram.GetTotalCount() / (double)classCount;
        List<double> breaks = new List<double>(classCount);
        int idx = 0;
        double sum = 0;
        for (int i = 0; i < histogram.BinCount; i++) {
            sum += histogram.GetCount(i);
            // Example: 10 bins of 10 pixels and 4 classes give a step of 25; breaks fall at the
            // middles of bins 0, 2, 5 and 7 (counts passing 0, 25, 50, 75), and max is appended.
            if (sum > idx * step) {
                double borderCandidate;
                if (RasterInformation.IsIntegerPixelType(RasterLevels.FullRasterInfo.PixelType)) {
                    borderCandidate = histogram.GetBinIntegerMiddle(i);
                } else {
                    borderCandidate = histogram.GetBinMiddle(i);
                }
                // Candidates at or above max are dropped, so the appended max stays the only last
                // break.
                if (borderCandidate < stats.max) breaks.Add(borderCandidate);
                idx++;
            }
        }
        breaks.Add(stats.max);
        return breaks.ToArray();
    }

    public string GetSnapLabelText(Snapped snapped) {
        return SimpleSnapInfo.GetSimpleSnapLabelText(Name, snapped);
    }

    public string GetNewUndoRedoFilePath(bool chip) {
        // The extension differs by the chip flag, and the path is a free random file in the raster
        // temporary folder.
        return FileHelpers.getFreeRandomFilePath(RasterHelpers.GetTmpFolderPath(true), chip ? chipUndoExtension : listUndoExtension, false);
    }
}
