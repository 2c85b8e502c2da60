/*
 * Reads one raster made of many source rasters (virtual raster items). The constructor works out
 * where each item falls in this raster's pixel grid, reprojecting the item's extent when the
 * spatial references differ, and keeps a reader only for items that overlap. When the catalog's
 * overview settings apply to this level, it also adds one reader that covers the whole grid.
 * Reading a block starts from an initial value and overlays the kept items in list order, blending
 * clipped items at their borders. Band statistics are combined from the items and kept in a
 * ".stats" sidecar file. Two shared caches are taken on construction, shared with level readers
 * and released on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using PinnedSpan = QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Class for reading mosaic rasters.
    /// </summary>
    /// <typeparam name="TPixelType">Value type of pixel.</typeparam>
    public sealed class MosaicRasterReader<TPixelType> : RasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        /// <summary>
        /// Shared catalog state that is held for this reader's lifetime. It supplies the on-the-fly
        /// resample type, the dynamic level offset flag and the overview settings, and it is
        /// released in Dispose or when the constructor fails.
        /// </summary>
        private readonly SharedUsage<RasterCatalogCache> rasterCatalogCache;
        /// <summary>
        /// The full, unfiltered item list. It is handed unchanged to level readers so that each
        /// level computes its own intersections.
        /// </summary>
        private readonly List<VirtualRasterItem> rasterItems;
        private readonly SharedUsage<OtherReaderCache<TPixelType>> readersCacheManager;
        /// <summary>
        /// Only the items whose pixel range in this raster is non-empty, in input order. That order
        /// decides which item's pixels end up on top in fillBand.
        /// </summary>
        private readonly List<MosaicReaderItem<TPixelType>> rasterReaders;
        /// <summary>
        /// Stays null unless overview settings exist and this reader's level is at least their
        /// threshold. When set, it replaces every item as the pixel source.
        /// </summary>
        private MosaicReaderItem<TPixelType> overviewReader;
        private readonly PinnedSpan.PinnedAllocatorMode allocatorMode;
        public readonly ProjectionQuality? ProjectionQuality;
        /// <summary>
        /// The feathering width scaled to this reader's level by a right shift. For example, 8
        /// pixels given at level 2 become 8 &gt;&gt; 2 = 2.
        /// </summary>
        public readonly int FeatheringPixels;
        public readonly bool AllowPersistedStats;
        /// <summary>
        /// Set once any kept item needed reprojection to find its pixel range.
        /// </summary>
        private bool isDynamicLevelOffsetRelevant;
        /// <summary>
        /// Stays null until OnlyLocalData is first read, then holds the cached answer.
        /// </summary>
        private bool? cachedOnlyLocalData;

        public override bool UsesResampleType
        {
            get { return true; }
        }

        public override ResamplingTypes ResampleType
        {
            get { return this.rasterCatalogCache.Resource.OnTheFlyResampleType; }
        }

        public override bool IsDynamicLevelOffsetRelevant
        {
            get { return this.isDynamicLevelOffsetRelevant; }
        }

        public override bool UseDynamicLevelOffset
        {
            get { return this.rasterCatalogCache.Resource.UseDynamicLevelOffset; }
            set { this.rasterCatalogCache.Resource.UseDynamicLevelOffset = value; }
        }

        /// <summary>
        /// Returns true only when the value actually changes. The setting is stored in the shared
        /// catalog cache, so level readers created from this one see the same value.
        /// </summary>
        public override bool SetResampleType(ResamplingTypes resampleType)
        {
            if (this.rasterCatalogCache.Resource.OnTheFlyResampleType != resampleType)
            {
                this.rasterCatalogCache.Resource.OnTheFlyResampleType = resampleType;
                return true;
            }
            return false;
        }

        #region public methods

        public override RasterReaderType ReaderType
        {
            get { return RasterReaderType.DataRasterReader; }
        }

        /// <summary>
        /// The result is computed once and cached. It is true only if every kept item reports local
        /// data, and an empty item list gives true. Any exception is logged, and false is then
        /// cached for good. The overview reader is not consulted.
        /// </summary>
        public override bool OnlyLocalData
        {
            get
            {
                if (!cachedOnlyLocalData.HasValue)
                {
                    bool res = true;
                    try
                    {
                        foreach (MosaicReaderItem<TPixelType> item in this.rasterReaders)
                        {
                            using (SharedUsage<ManagedRasterLevels> usage = item.RasterItem.GetRasterUsage())
                                res &= usage.Resource.OnlyLocalData;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex, "Could not determine OnlyLocalData.");
                        res = false;
                    }
                    this.cachedOnlyLocalData = res;
                }
                return this.cachedOnlyLocalData.Value;
            }
        }

        public override void GetNativeBlockSize(out int w, out int h)
        {
            // A width and height of -1 report that the mosaic has no native block size of its own.
            w = h = -1;
        }

        public override void AdviseReadInternal(ProcessInfo processInfo, ReadOnlySpan<int> bands, IEnumerable<IndexExtent> missingExtents)
        {
            // With an overview, only the overview reader is advised, and it gets all missing
            // extents, because it covers the whole grid.
            if (this.overviewReader != null)
            {
                // Mapping can only drop or merge bands, so a buffer as long as the requested band
                // list is always big enough.
                Span<int> buffer = stackalloc int[bands.Length];
                Span<int> bands2 = GetMappedSourceBands(this.overviewReader, bands, buffer);
                if (bands2.Length > 0)
                    this.overviewReader.AdviseRead(processInfo, bands2, missingExtents);                
            }
            else
            {
                // The span is copied into an array because a span cannot be captured by the
                // parallel lambda.
                int[] bandsArray = bands.ToArray();
                Parallel.ForEach(this.rasterReaders, processInfo.CreateParallelOptions(), itemReader =>
                {
                    Span<int> buffer = stackalloc int[bandsArray.Length];
                    Span<int> bands2 = GetMappedSourceBands(itemReader, bandsArray, buffer);
                    if (bands2.Length > 0)
                    {
                        // Each item is told only about the missing extents that overlap its own
                        // pixel range. Items with no overlap, or with no mapped bands, are not
                        // advised at all.
                        IndexExtent itemIE = itemReader.IndexExtent;
                        List<IndexExtent> intersectingExtents = new List<IndexExtent>();
                        foreach (IndexExtent ie in missingExtents)
                        {
                            if (IndexExtent.Intersects(in itemIE, in ie))
                                intersectingExtents.Add(ie);
                        }
                        if (intersectingExtents.Count > 0)
                            itemReader.AdviseRead(processInfo, bands2, intersectingExtents);
                    }
                });
            }            
        }

        public MosaicRasterReader(string filePath, RasterInformation info, SharedUsageOffer<RasterCatalogCache> rasterCatalogCache, SharedUsageOffer<OtherReaderCache<TPixelType>> readersCache, List<VirtualRasterItem> items, ProjectionQuality? projectionQuality, string name = null, int level = 0, int featheringPixels = 0, bool allowPersistedStats = true)
        {

            // The information is copied, so later changes to the caller's object do not affect
            // this reader.
            this.info = new RasterInformation(info);
            this.rasterCatalogCache = rasterCatalogCache.Take();
            this.readersCacheManager = readersCache.Take();
            // Each shared usage taken above must be released if the rest of the set-up throws; the
            // catch below does this and rethrows.
            try
            {
                this.rasterItems = items;
                this.ProjectionQuality = projectionQuality;
                this.origInfo = null;
                this.editMode = false;
                this.isTempRaster = false;
                this.filePath = filePath;
                this.isRealRawFile = false;
                this.isSecretFilePath = RasterHelpers.IsSecretFilePath(filePath);
                this.FeatheringPixels = featheringPixels >> level;
                this.AllowPersistedStats = allowPersistedStats;
                // A blank name falls back to the file name. For a path that counts as secret, it
                // falls back to "Mosaic" so the path is not exposed.
                if (!String.IsNullOrWhiteSpace(name))
                    this.name = name;
                else
                    this.name = this.isSecretFilePath ? "Mosaic" : Path.GetFileName(filePath);
            
                //compute intersections of items with this info and create Readers
                this.rasterReaders = new List<MosaicReaderItem<TPixelType>>();
                foreach (VirtualRasterItem itm in rasterItems)
                {
                    RasterInformation itemInfo = itm.RasterInfo;
                    IndexExtent IE;
                    bool needsTransformation = false;
                    // With the same reference system, or one that cannot be transformed, the
                    // item's extent is used directly as coordinates of this grid.
                    if (SpatRefHelpers.IsEqualOrCannotTransform(itemInfo.SpatRef, this.info.SpatRef))
                        IE = this.info.getRelevantPixelRange(itemInfo.Extent);
                    else
                    {
                        try
                        {
                            ICoordTransform toMeshTransform, fromMeshTransform;
                            ProjectionQuality projPrecision;
                            // Only the projected extent is needed here, so both transforms are
                            // disposed right away. The item's own reader handles the reprojection
                            // later.
                            RasterInformation projectedItemInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(itemInfo, itemInfo.NullableNoDataValue, this.info.SpatRef, out toMeshTransform, out fromMeshTransform, out projPrecision);
                            IE = this.info.getRelevantPixelRange(projectedItemInfo.Extent);
                            needsTransformation = true;
                            toMeshTransform.Dispose();
                            fromMeshTransform.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // An item that cannot be reprojected gets an empty range and is left
                            // out of the mosaic, rather than failing the whole reader.
                            GlobalLog.LogWarning(ex, "RasterItem cannot be reprojected.");  
                            IE = IndexExtent.Empty;
                        }
                    }
                    // Items outside this raster's extent are dropped, so rasterReaders can be
                    // shorter than rasterItems.
                    if (!IE.isEmpty)
                    {
                        if (needsTransformation)
                            this.isDynamicLevelOffsetRelevant = true;
                        rasterReaders.Add(new MosaicReaderItem<TPixelType>(this.readersCacheManager.Resource, itm, this, IE, FeatheringPixels));
                    }
                }

                if ((this.rasterCatalogCache.Resource.OverviewRasterSettings != null) &&
                    level >= this.rasterCatalogCache.Resource.OverviewRasterSettings.UseOverviewForLevelsFrom)
                {
                    // The overview covers the whole grid, from 0,0 to Width-1,Height-1, with no
                    // feathering.
                    this.overviewReader = new MosaicReaderItem<TPixelType>(this.readersCacheManager.Resource, 
                        this.rasterCatalogCache.Resource.OverviewRasterSettings.RasterItem, this, 
                        new IndexExtent(0, 0, info.Width - 1, info.Height - 1), 0);
                }

            }
            catch
            {
                // The usages taken before the failure are released before the exception is
                // rethrown.
                this.rasterCatalogCache.Dispose();
                this.readersCacheManager.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Pyramid levels are not stored; each one is built on demand by GetRasterReaderForLvl from
        /// the same items.
        /// </summary>
        public override bool HasPyramids
        {
            get { return true; }
        }

        /// <summary>
        /// Creates a new mosaic <see cref="IRasterReaderWriter{TPixelType}"/> for the given pyramid level.
        /// </summary>
        /// <param name="newLevelIdx">Index of new level.</param>
        /// <param name="resampleType">Resampling type.</param>
        public override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
        {
            // The level's grid comes from this reader's information. The new reader shares both
            // caches through offers and gets a name with a level suffix, such as "Mosaic_lvl2".
            RasterInformation levInfo = RasterInformation.GetLevelRasterInfo(this.info, newLevelIdx);
            return new MosaicRasterReader<TPixelType>(this.filePath, levInfo, this.rasterCatalogCache.OfferShare(), this.readersCacheManager.OfferShare(), this.rasterItems, this.ProjectionQuality, name + "_lvl" + newLevelIdx.ToString(), newLevelIdx, this.FeatheringPixels, AllowPersistedStats);
        }

        public override RasterBlockSetup NativeBlockSetup
        {
            // A null setup makes callers fall back to sector-based access.
            get { return null; } //to trigger sector access with lvl -1
        }

        #endregion

        #region private methods

        /// <summary>
        /// copy snippets for flat cells, and smooth feathering in feather extent
        /// rule: highest item wins in non feathered spots, and this extent can be bigger because this is also wanted in feathered samples
        /// all not manually clipped items need to have similar priorities.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="unFeatheredPoly"> in pixel space</param>
        /// <param name="featheredPoly"> in pixel space</param>
        /// <param name="featherLine"> in pixel space</param>
        private static void CopyClipped(BlockPixels<TPixelType> source, BlockPixels<TPixelType> target, DMultiPolygon unFeatheredPoly, DMultiPolygon featheredPoly, DPolyline featherLine, int featheringPixels)
        {
            //copy unfeathered results from mesh to output array, only read/written pixels
            if (unFeatheredPoly != null)
            {
                // The box is widened outward by taking the ceiling of the maximum. It is then cut
                // to the source block so that the scan never leaves the block.
                var assumedExtent = new IndexExtent((int)unFeatheredPoly.Extent.Min.X, (int)unFeatheredPoly.Extent.Min.Y,
                                                    (int)Math.Ceiling(unFeatheredPoly.Extent.Max.X), (int)Math.Ceiling(unFeatheredPoly.Extent.Max.Y));
                var block = source.GetIndexExtent();
                var validExtent = IndexExtent.Intersect(in assumedExtent, in block);

                if (!validExtent.isEmpty)
                {
                    int startX; int endX;
                    int vals = 0;
                    var cuts = new List<double>(2); // 0 or 2 cuts normally, but to be sure ...
                    // A scanline fill: each row's crossings with the polygon are sorted, and
                    // pixels are painted between alternate pairs of crossings.
                    for (int y = validExtent.Start.Y; y <= validExtent.End.Y; y++)
                    {
                        cuts.Clear();
                        //cuts are computed on a mesh basis, meaning edge plus y-1 edge, that's why edge areas are fine
                        int cutsnumber = unFeatheredPoly.getCutsAtY(ref cuts, y);
                        if (cutsnumber > 0)
                        {
                            cuts.Sort();
                            // Example: crossings 2.3 and 7.6 give startX 2 and endX 8. At x=3 the
                            // first crossing is passed and painting starts. At x=8 the second
                            // crossing is passed and painting stops, so pixels 3 to 7 are copied.
                            startX = (int)(cuts[0] + 0.5); //watch out for cracks -> round up
                            endX = (int)(cuts[cutsnumber - 1] + 0.5);

                            if (startX < validExtent.Start.X) startX = validExtent.Start.X;
                            if (endX > validExtent.End.X) endX = validExtent.End.X;
                            int cutidx = 0;
                            bool paint = false;

                            for (int x = startX; x <= endX; x++)
                            {

                                while (cutidx < cutsnumber && cuts[cutidx] < x)
                                {
                                    cutidx++;
                                    paint = !paint;
                                    // Once the last crossing is passed, painting is forced off, so
                                    // an odd number of crossings does not paint to the end of the
                                    // row.
                                    if (cutidx == cutsnumber)
                                        paint = false;
                                }
                                if (paint)
                                {
                                    TPixelType val;
                                    // Only valid source pixels overwrite the target. Invalid ones
                                    // leave the pixel that is already there.
                                    if (source.TryGetValidValueUnsafe(x, y, out val))
                                        target.SetValueUnsafe(x, y, val);
                                    vals++;
                                }
                            }

                        }
                    }
                }
            }
            // The second pass blends inside the feather band. Both the band polygon and the clip
            // outline are needed, so with either one missing the item is copied only inside the
            // unfeathered area.
            if (featheredPoly != null && featherLine != null)
            {
                var assumedExtent = new IndexExtent((int)featheredPoly.Extent.Min.X, (int)featheredPoly.Extent.Min.Y,
                                                    (int)Math.Ceiling(featheredPoly.Extent.Max.X), (int)Math.Ceiling(featheredPoly.Extent.Max.Y));
                var block = source.GetIndexExtent();
                var validExtent = IndexExtent.Intersect(in assumedExtent, in block);

                if (!validExtent.isEmpty)
                {
                    int startX; int endX;
                    int vals = 0;
                    var cuts = new List<double>(2); // 0 or 2 cuts normally, but to be sure ...
                    for (int y = validExtent.Start.Y; y <= validExtent.End.Y; y++)
                    {
                        cuts.Clear();
                        int cutsnumber = featheredPoly.getCutsAtY(ref cuts, y);
                        if (cutsnumber > 0)
                        {
                            cuts.Sort();
                            startX = (int)(cuts[0] + 0.5); //watch out for cracks -> round up
                            endX = (int)(cuts[cutsnumber - 1] + 0.5);
                            if (startX < validExtent.Start.X) startX = validExtent.Start.X;
                            if (endX > validExtent.End.X) endX = validExtent.End.X;

                            int cutidx = 0;
                            bool paint = false;

                            for (int x = startX; x <= endX; x++)
                            {
                                while (cutidx < cutsnumber && cuts[cutidx] < x)
                                {
                                    cutidx++;
                                    paint = !paint;
                                    if (cutidx == cutsnumber)
                                        paint = false;
                                }
                                if (paint)
                                {
                                    TPixelType val;
                                    if (source.TryGetValidValueUnsafe(x, y, out val))
                                    {
                                        TPixelType current;
                                        // Blending needs a valid pixel already in the target.
                                        // Without one, the source pixel is copied as it is.
                                        if (target.TryGetValidValueUnsafe(x, y, out current))
                                        {
                                            //compute where the point lies in the transition zone
                                            double dist; DVector2 v; double vt;
                                            featherLine.getNearestSegment(new DVector2(x, y), out v, out dist, out vt);
                                            // The distance to the clip outline, measured in
                                            // feathering widths, is the weight of the source
                                            // pixel. Example: with 4 feathering pixels and a
                                            // distance of 1, the result is 0.25 × source + 0.75 ×
                                            // current.
                                            dist /= featheringPixels;
                                            double val2 = Generic.ToDouble(val) * dist + Generic.ToDouble(current) * (1 - dist);
                                            target.SetDoubleUnsafe(x, y, val2);
                                        }
                                        else
                                            target.SetValueUnsafe(x, y, val);
                                    }
                                    vals++;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Translates mosaic bands to the item's source bands, dropping unmapped bands (-1) and
        /// duplicates. Example: bands 0, 1 and 2 mapped to 3, -1 and 3 give just [3]. The buffer
        /// must hold at least as many entries as there are bands.
        /// </summary>
        internal static Span<int> GetMappedSourceBands(MosaicReaderItem<TPixelType> itemReader, ReadOnlySpan<int> bands, Span<int> buffer)
        {
            int count = 0;
            foreach (int band in bands)
            {
                int sourceBand = itemReader.GetMappedSourceBandIndex(band);
                if (sourceBand != -1 && !buffer.Slice(0, count).Contains(sourceBand))
                    buffer[count++] = sourceBand;
            }
            return buffer.Slice(0, count);
        }

        /// <summary>
        /// The block starts with initValue; each item whose pixel range meets the block then writes
        /// its valid pixels over it in item order (the overview, where used, supplies the pixels of
        /// every item's area). A clipped item is read into a scratch block and copied inside its
        /// clip polygon, feathered at the polygon's border; a failing item is reported and skipped.
        /// </summary>
        public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
        {
            // The whole block is set to initValue first, so pixels that no item covers keep that
            // value.
            InitBlock(blockSetup, block, false, initValue, allocatorMode);
            // The pixel origin of the block is its index times the block size. For example, block
            // (2,1) with 256×256 blocks starts at pixel (512,256).
            var start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
            if (blockSetup.CombinedChannelIndices.IsNotDefault())
            {
                // With interleaved channels, each channel is filled into its own data slot from
                // its own band.
                foreach (var chancom in blockSetup.CombinedChannelIndices)
                    fillBand(chancom.BandIndex, new BlockPixels<TPixelType>(block, chancom.DataIndex, start, Info, noDataInfo), initValue);
            }
            else
                fillBand(bandIndex, new BlockPixels<TPixelType>(block, 0, start, Info, noDataInfo), initValue);
        }

        private void fillBand(int band, BlockPixels<TPixelType> target, TPixelType initValue)
        {
            var targetExtent = target.GetIndexExtent();
            foreach (MosaicReaderItem<TPixelType> item in this.rasterReaders)
            {
                try
                {
                    // Items that do not supply this band are skipped, so they can neither
                    // overwrite nor blend.
                    if (item.GetMappedSourceBandIndex(band) == -1)
                        continue;
                    var cutExtent = IndexExtent.Intersect(in item.IndexExtent, in targetExtent);
                    if (cutExtent.isEmpty)
                        continue;

                    bool clipped = false;
                    DMultiPolygon clipPoly = null, featherPoly = null;
                    DPolyline featherLines = null;
                    if (item.ClipPolygonInPixelSpace != null)
                    {
                        // pixel centres lie on whole numbers, so the cells of the cut reach half a pixel beyond it
                        var clipCutOut = new Extent(cutExtent.Start.X - 0.5, cutExtent.Start.Y - 0.5, cutExtent.End.X + 0.5, cutExtent.End.Y + 0.5);
                        var clipBoundCutOut = new DSinglePolygon(clipCutOut, null);
                        // The full clip polygon within the cut's pixel cells. If nothing is left,
                        // the item has no area in this block.
                        var curClipPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(clipBoundCutOut, item.ClipPolygonInPixelSpace, true));
                        if (curClipPoly == null)
                            continue;
                        clipPoly = curClipPoly;
                        // With feathering, clipPoly shrinks to the unfeathered core, while
                        // curClipPoly keeps the full clip area for working out the feather band.
                        if (item.FeatheringPixels > 0)
                            clipPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(clipBoundCutOut, item.UnFeatheredPolygonInPixelSpace, true));
                        // a single hole-free rectangle of the cut-out's area: the item covers the cut fully
                        if (clipPoly == null || clipPoly.Polygons.Length != 1 || clipPoly.Polygons[0].InRings.Length != 0 || clipPoly.Polygons[0].ExRing.PointCount != 5
                            || Math.Abs(clipPoly.Area - clipCutOut.Height * clipCutOut.Width) > 1)
                        {
                            // Example: a cut of pixels 0 to 255 has a 256×256 cut-out with area
                            // 65536, and a rectangle of about that area counts as full coverage. A
                            // null core also lands here, and then only the feather band is copied.
                            clipped = true;
                            if (item.FeatheringPixels > 0)
                            {
                                var globalClipCutOut = clipCutOut;
                                // The box is widened by the feathering width so that outline parts
                                // just outside the cut still count in the distance measure.
                                globalClipCutOut.Expand(item.FeatheringPixels);
                                // The feather band is the full clip area minus the unfeathered
                                // core. The feather line is the clip polygon's outline near this
                                // block.
                                featherPoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(curClipPoly, clipPoly, true));
                                featherLines = DGeometry.GetLineComponents(GeometryOperator.ComputeIntersection(new DSinglePolygon(globalClipCutOut, null),
                                    item.ClipPolygonInPixelSpace.ToPolyline(false, false), true));
                            }
                        }
                    }

                    // With an overview, its pixels are used in place of the item's, while the band
                    // check and the clipping still come from the item.
                    var source = this.overviewReader ?? item;
                    int sourceBand = source.GetMappedSourceBandIndex(band);
                    if (sourceBand == -1)
                        continue;
                    if (!clipped)
                    {
                        // An item that fully covers the cut writes straight into the target,
                        // without a scratch copy.
                        source.FillBlock(sourceBand, false, target);
                        continue;
                    }

                    var size = target.GetSize();
                    // The scratch block matches the target's size, is pinned and row-major with a
                    // row stride of size.X, and uses the target's start. This means pixel
                    // coordinates agree when CopyClipped moves pixels from one to the other.
                    var scratch = new SingleRasterBlock<TPixelType>(size.X * size.Y * System.Runtime.CompilerServices.Unsafe.SizeOf<TPixelType>(), Index2.Zero, size,
                        new LongIndex2(1, size.X), (long)size.X * size.Y, null, RasterBlockFlags.IsPinned, 0);
                    InitBlock(new RasterBlockSetup(size, true, false, 1, default), scratch, false, initValue, allocatorMode);
                    // The pinned scratch memory is released as soon as its clipped part has been
                    // copied.
                    using (scratch.pinnedData)
                    {
                        var scratchPixels = new BlockPixels<TPixelType>(scratch, 0, target.Start, Info, noDataInfo);
                        source.FillBlock(sourceBand, false, scratchPixels);
                        CopyClipped(scratchPixels, target, clipPoly, featherPoly, featherLines, item.FeatheringPixels);
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception ex) // a failing item (e.g. a download not available) does not fail the block
                {
                    // Cancellation still propagates. Any other failure is reported with the
                    // block's origin, and the loop carries on with the next item.
                    RasterReadingWriting.ContinueOnReadWriteError(this, targetExtent.Start.X, targetExtent.Start.Y, false, ex);
                }
            }
        }

        public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
        {
            // Mosaics are read-only, so any write attempt throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Nothing is buffered for writing, so there is nothing to flush.
        /// </summary>
        public override void FlushCache()
        {}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only loaded items are unloaded. The list is then cleared and both shared caches
                // released. With disposing false, nothing is done.
                foreach (MosaicReaderItem<TPixelType> itm in rasterReaders)
                {
                    if (itm.IsLoaded)
                        itm.Unload();
                }
                if (this.overviewReader != null && this.overviewReader.IsLoaded)
                    this.overviewReader.Unload();
                this.overviewReader = null;
                this.rasterReaders.Clear();
                this.rasterCatalogCache.Dispose();
                this.readersCacheManager.Dispose();
            }
        }

        #endregion        

        #region GDAL Support


        public override string[] GetMetaDataDomainList()
        {
            string[] res = ["READERTYPES"];
            // Apart from the reader-type domain, the domains come from the first kept item alone.
            string[] others = this.rasterReaders[0].GetMetaDataDomainList();
            if (others != null && others.Length > 0)
                res = res.Concat(others).ToArray();
            return res;
        }

        public override string[] GetMetaData(string domain)
        {
            if (domain == "READERTYPES")
            {
                // Counts the kept items by the kind of inner reader. The result looks like
                // "Items=5", "Resampled=2", "Reprojected=1", and items of other kinds count only
                // toward Items.
                int resampled = 0; int reProjected = 0;
                foreach (MosaicReaderItem<TPixelType> reader in this.rasterReaders)
                {
                    using var usage = reader.CreateUsage();
                    if (usage.Resource.OtherRasterReaderType == OtherRasterReaderType.Projected)
                        reProjected++;
                    else if (usage.Resource.OtherRasterReaderType == OtherRasterReaderType.Resampled)
                        resampled++;
                }
                return [$"Items={this.rasterReaders.Count}", $"Resampled={resampled}", $"Reprojected={reProjected}"];
            }

            // Other domains are answered by the first kept item. With no items, the answer is
            // null.
            return this.rasterReaders != null && this.rasterReaders.Count > 0 ? this.rasterReaders[0].GetMetaData(domain) : null;
        }

        public override string GetMetaDataItem(string name, string domain)
        {
            // Like GetMetaData, this answers from the first kept item, or returns null when there
            // are none.
            return this.rasterReaders != null && this.rasterReaders.Count > 0 ? this.rasterReaders[0].GetMetaDataItem(name, domain) : null;
        }

        #endregion

        #region Statistics

        public override void ClearCachedStats()
        {
            try
            {
                //delete sidecar stats file if it exists
                if (!String.IsNullOrEmpty(this.filePath) && File.Exists(this.filePath))
                {
                    // The sidecar is deleted only when the mosaic file itself exists. Errors are
                    // logged, not thrown.
                    var statsFilePath = this.filePath + ".stats";
                    if (File.Exists(statsFilePath))
                        File.Delete(statsFilePath);
                }
            }
            catch (Exception ex) { GlobalLog.LogWarning(ex); }
        }

        public override BandStats TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
        {
            // from Sidefile always first
            BandStats res = this.importBandStats(band);
            // The share of the progress bar for each item. For example, with 4 items each one
            // advances it by 0.25.
            var part = 1.0 / this.rasterReaders.Count;

            bool approx = false; //if any is approx is basic stat (the mean for example), the final bStats are approx too
            bool hasAllHistograms = false;

            // A progress bar is created only when a progress creator exists and the raster is
            // wider or taller than 3602 pixels.
            using var progress = processInfo.Pbc == null || (this.info.Width <= 3602 && this.info.Height <= 3602) ? null : processInfo.Pbc.Create(ResLibGoStrings.Computing_Band_Statistics, ProgressStyle.Continuous);

            // Statistics are computed from the items when there is no sidecar entry, or when full
            // statistics are asked for and the stored ones are only approximate.
            if ((res == null) || ((statsMode == GetStatsMode.Full) && (res.isApprox)))
            {
                //compute min max
                double min = double.MaxValue, max = double.MinValue;
                //compute mean and stdDev, keeping the square sums to best include multiple items
                double mean = 0; double uvar = 0;
                long n = 0;

                hasAllHistograms = true;

                foreach (MosaicReaderItem<TPixelType> it in this.rasterReaders)
                {
                    // Only items that target this band, or all bands (-1), contribute. An item
                    // with a specific target is asked for its own source band.
                    if (it.RasterItem.TargetBand == band || it.RasterItem.TargetBand == -1)
                    {
                        int bandToRequest = band;
                        if (it.RasterItem.TargetBand == band)
                            bandToRequest = it.RasterItem.SourceBand;
                        // If any contributing item has no statistics, the whole method returns
                        // null and nothing is exported.
                        var bStat = it.RasterItem.TryGetBandStats(processInfo, bandToRequest, forceStatsComputation, forceHistComputation, statsMode, true);
                        if (bStat != null)
                        {
                            approx |= bStat.isApprox;
                            if (min > bStat.min) min = bStat.min;
                            if (max < bStat.max) max = bStat.max;

                            // Each item is weighted by its pixel count in this raster. With a
                            // histogram, the weight is scaled by the share of the item's pixels
                            // that the histogram counts. For example, 800000 counted of 1000×1000,
                            // over a 200000-pixel range, gives 160000.
                            var w = it.IndexExtent.TotalNumber;
                            if (bStat.hist != null)
                            {
                                w = (long)((double)bStat.hist.GetTotalCount() / it.RasterItem.RasterInfo.Width / it.RasterItem.RasterInfo.Height * w);
                            }
                            else
                                hasAllHistograms = false;

                            mean += bStat.mean * w;
                            // Accumulates the weighted E[x²] of each item as stdDev² + mean².
                            // Example: two equal items with means 10 and 20 and no spread give a
                            // mean of 15, an E[x²] of 250 and a stdDev of 5.
                            uvar += (bStat.stdDev * bStat.stdDev + bStat.mean * bStat.mean) * w;
                            n += w;
                        }
                        else
                            return null;
                    }                 

                    processInfo.ThrowIfCancellationRequested();
                    progress?.IncrementProgress(part);
                }

                // If no item contributed any weight, zeroed statistics with a zero-range histogram
                // are returned and not exported.
                if (n == 0)
                    return new BandStats(true, this.info.Width * (long)this.info.Height, 0, 0, 0, 0, false) { hist = CombinableHistogram.CreateHistogram(this.info.PixelType, new MinMax(0, 0), BinArrayType.ULong) };

                mean /= n;
                uvar = MiscHelpers.SqrtSafe(uvar / n - mean * mean);

                // If the combined range exceeds what the pixel type can hold, the full type range
                // is used instead, with its midpoint as the mean and a quarter of the range as the
                // stdDev. For example, a range of 0 to 100 gives a mean of 50 and a stdDev of 25.
                RasterHelpers.GetPossibleMinMax(this.info.PixelType, null, out double minVal, out double maxVal);
                if (min < minVal || max > maxVal)
                {
                    min = minVal;
                    max = maxVal;
                    mean = (max + min) / 2;
                    uvar = (max - min) / 4;
                }

                res = new BandStats(!this.info.HasNoDataVal, this.info.HasNoDataVal ? 1 : 0, min, max, mean, uvar, approx);
            }

            // A histogram is built when one is forced, or when every contributing item had one.
            // hasAllHistograms stays false when the statistics came from the sidecar.
            if (res.hist == null && (forceHistComputation || hasAllHistograms))
            {
                // For a constant band, a single bin holds every pixel, Width × Height.
                if (res.min == res.max)
                {
                    res.hist = CombinableHistogram.CreateHistogram(this.info.PixelType, new MinMax(res.min, res.max), BinArrayType.ULong);
                    res.hist.AddToIdx(res.hist.GetBinIdx(res.min), (ulong)this.info.Width * (ulong)this.info.Height);
                }
                else
                {
                    //create pseudo histograms on all resampled output values
                    Histogram newHist = new FixedBinWidthHistogram(res.min, (res.max - res.min) / 256, BinArray.Create(256, BinArrayType.ULong));
                    // Here meanV accumulates the weighted values and mean accumulates their
                    // squares. Both are turned into the mean and stdDev below.
                    double mean = 0; double meanV = 0; ulong n = 0;
                    foreach (MosaicReaderItem<TPixelType> it in this.rasterReaders)
                    {
                        if (it.RasterItem.TargetBand == band || it.RasterItem.TargetBand == -1)
                        {
                            // The item's share is the fraction of its pixels that falls in this
                            // raster. For example, a 500×400 range of a 1000×1000 item gives 0.2.
                            var w = 1.0 * it.IndexExtent.TotalNumber / it.RasterItem.RasterInfo.Width / it.RasterItem.RasterInfo.Height;
                            int bandToRequest = band;
                            if (it.RasterItem.TargetBand == band)
                                bandToRequest = it.RasterItem.SourceBand;

                            var stats = it.RasterItem.TryGetBandStats(processInfo, bandToRequest, true, true, statsMode, true);

                            if (stats?.hist != null)
                            {
                                for (int i = 0; i < stats.hist.BinCount; i++)
                                {
                                    // Each source bin is moved by its middle value, converted to
                                    // the pixel type, into one of 256 equal bins between the
                                    // combined min and max. Its count is scaled by the item's
                                    // share.
                                    double val = RasterHelpers.ConvertToPixelType(this.info.PixelType, stats.hist.GetBinMiddle(i));
                                    var count = (ulong)(stats.hist.GetCount(i) * w);
                                    newHist.AddToIdx(newHist.GetBinIdx(val), count);
                                    meanV += val * count;
                                    mean += val * val * count;
                                    n += count;
                                }
                            }
                        }
                        processInfo.ThrowIfCancellationRequested();
                    }
                    meanV /= n;
                    var uvar = MiscHelpers.SqrtSafe(mean / n - meanV * meanV);
                    // Min and max are kept from the earlier statistics, while the mean and stdDev
                    // now come from the re-binned histogram.
                    res = new BandStats(!this.info.HasNoDataVal, this.info.HasNoDataVal ? 1 : 0, res.min, res.max, meanV, uvar, approx); //take min/max values for histogram from pure data statistics, because of histo bin rounding issue
                    res.hist = newHist;
                }
            }
            // Every result is written back to the sidecar, including results that were read from
            // it.
            this.exportBandStats(res, band);
            return res;
        }

        private BandStats importBandStats(int band)
        {
            try
            {
                //try to read Sidefile first
                if (this.AllowPersistedStats && !String.IsNullOrEmpty(this.filePath) && System.IO.File.Exists(this.filePath))
                {
                    var statsFilePath = this.filePath + ".stats";
                    if (File.Exists(statsFilePath))
                    {
                        ExportImportSettings eis;
                        XmlNode root = XmlHelper.LoadFromFile(statsFilePath, out eis).SelectSingleNode("RasterStats"); 
                                                        
                        // Every band's entry is imported, and only the requested band's entry is
                        // returned.
                        return RasterInfoAndStats.ImportBandStats(eis, root, this.info.BandCount, new ImportErrorLogger())[band];
                    }
                }
            }
            catch (Exception ex) { GlobalLog.LogWarning(ex); }
            return null;
        }

        private void exportBandStats(BandStats bandStats, int band)
        {
            try
            {
                //export sidefile
                if (this.AllowPersistedStats && !String.IsNullOrEmpty(this.filePath) && System.IO.File.Exists(this.filePath))
                {
                    var statsFilePath = this.filePath + ".stats";
                    ExportImportSettings eis;
                    XmlDocument doc;
                    XmlNode root;

                    // In an existing sidecar, the entry whose Band attribute matches is removed
                    // first, so each band keeps one entry. Otherwise a new document is created,
                    // with settings based on the file's directory.
                    if (File.Exists(statsFilePath))
                    {
                        doc = XmlHelper.LoadFromFile(statsFilePath, out eis);
                        root = doc.SelectSingleNode("RasterStats");

                        XmlNode nodeToDelete = null;
                        foreach (XmlNode x in root.SelectNodes("BandStats"))
                        {
                            if (x.Attributes["Band"].InnerText == band.ToString())
                            {
                                nodeToDelete = x;
                                break;
                            }
                        }
                        if (nodeToDelete != null)
                            root.RemoveChild(nodeToDelete);
                    }
                    else
                    {
                        eis = new ExportImportSettings(Path.GetDirectoryName(this.filePath));
                        doc = XmlHelper.CreateEmptyDoc();
                        root = doc.CreateElement("RasterStats");
                        doc.AppendChild(root);
                    }

                    RasterInfoAndStats.ExportStats(eis, doc, root, band, bandStats, true);

                    // The whole document is rewritten to the sidecar path, next to the mosaic
                    // file.
                    doc.Save(statsFilePath);
                }
            }
            catch (Exception ex) { GlobalLog.LogWarning(ex); }
        }

        #endregion
    }
}
