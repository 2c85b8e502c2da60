/*
 * Extracts polygons from a raster by region growing from a map position. It returns either the
 * single connected region around that position or every region found across an extent. Per-band
 * seed, global and local tolerances and the polygon post-processing factors are exposed through a
 * property bag, whose visibility rules hide settings the current mode ignores. ExtractPolygons can
 * smooth the raster with a filter kernel and caches that filtered copy until the input raster or a
 * filter setting changes. It then reorders the tolerances to the chosen bands, picks a segmentizer
 * by tolerance mode and hands it to the segmentation routines. SimpleSeedAndGrowSettings is a
 * separate options holder that shares the same localization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.Helpers.DataFilter;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;



namespace QUARONEX.LibGo.Data.Raster.Algorithms.PolygonExtraction
{
    public sealed class SimpleRegionGrowingPolygonExtractor : IPolygonExtractor, IProperties, IDisposable
    {
        /// <summary>
        /// Shared by all instances and by SimpleSeedAndGrowSettings. It is built from the resource
        /// manager on first read and then kept, unless a caller assigns a replacement.
        /// </summary>
        private static ILocalizedProperties localization = null;
        public static ILocalizedProperties Localization
        {
            get
            {
                ILocalizedProperties tmplocalization = localization;
                if (tmplocalization == null)
                {
                    var tmpLocPropBag = new CachedLocalizedProperties(LocalizedEnums.Default, "LocalizedPolygonExtraction", true);
                    tmpLocPropBag.LoadFromResManager(ResLocalizedPolygonExtraction.ResourceManager);
                    tmplocalization = tmpLocPropBag;
                    localization = tmpLocPropBag;
                }
                return tmplocalization;
            }
            set
            {
                localization = value;
            }
        }

        /// <summary>
        /// This is the length of every tolerance array; tolerances are indexed by source band
        /// number, not by position in usedBands.
        /// </summary>
        private readonly int bandCount;

        private readonly double[] seedTolerance;
        private readonly double[] globalGrowTolerance;
        private readonly double[] localGrowTolerance;

        /// <summary>
        /// Holds the names forced hidden by the last GetPropBag call; they are applied after the
        /// mode-based rules, so they always stay hidden.
        /// </summary>
        private List<string> hiddenProps;
        private PropBag propBag;

        /// <summary>
        /// When true, ExtractPolygons grows one region from pos with no seed values. When false,
        /// seed values are read at pos and all regions over the grow extent are returned.
        /// </summary>
        [PropGrid]
        [System.ComponentModel.Category("Seeding")]
        public bool OnlyConnected { get; set; } = true;

        [PropGrid]
        [System.ComponentModel.Category("Seeding")]
        public bool RestrictSeedingToViewExtent { get; set; } = true;

        [PropGrid]
        [System.ComponentModel.Category("Growing")]
        public bool RestrictGrowingToViewExtent { get; set; } = true;

        public int BandCount
        {
            get { return bandCount; }
        }


        /// <summary>
        /// Returns the live array, so writes by the caller change this extractor's settings.
        /// </summary>
        public double[] GetSeedTolerance()
        {
            return seedTolerance;
        }

        public void SetSeedToleranceForAllBands(double tol)
        {
            for (int i = 0; i < seedTolerance.Length; i++)
            {
                seedTolerance[i] = tol;
            }
        }

        public double[] GetGlobalGrowTolerance()
        {
            return globalGrowTolerance;
        }

        public void SetGlobalGrowToleranceForAllBands(double tol)
        {
            for (int i = 0; i < globalGrowTolerance.Length; i++)
            {
                globalGrowTolerance[i] = tol;
            }
        }

        public double[] GetLocalGrowTolerance()
        {
            return localGrowTolerance;
        }

        public void SetLocalGrowToleranceForAllBands(double tol)
        {
            for (int i = 0; i < localGrowTolerance.Length; i++)
            {
                localGrowTolerance[i] = tol;
            }
        }

        /// <summary>
        /// Shown as the per-band values joined with "; ". See SetValues for how an edited string is
        /// applied.
        /// </summary>
        [PropGrid]
        [System.ComponentModel.Category("Seeding")]
        public string SeedTolerance
        {
            get
            {
                return GetString(seedTolerance);
            }
            set
            {
                SetValues(value, seedTolerance);
            }
        }

        [PropGrid]
        [System.ComponentModel.Category("Growing")]
        public double ToleranceUpDownStepFactor { get; set; } = 1.0;

        /// <summary>
        /// Selects which segmentizer ExtractPolygons builds and which of the two grow-tolerance
        /// strings are shown.
        /// </summary>
        [PropGrid]
        [System.ComponentModel.Category("Growing")]
        public GrowToleranceMode GrowToleranceMode { get; set; }

        [PropGrid]
        [System.ComponentModel.Category("Growing")]
        public string GlobalGrowTolerance
        {
            get
            {
                return GetString(globalGrowTolerance);
            }
            set
            {
                SetValues(value, globalGrowTolerance);
            }
        }

        [PropGrid]
        [System.ComponentModel.Category("Growing")]
        public string LocalGrowTolerance
        {
            get
            {
                return GetString(localGrowTolerance);
            }
            set
            {
                SetValues(value, localGrowTolerance);
            }
        }


        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public double GeneralizeFactor { get; set; }


        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public double ShrinkFactor { get; set; }


        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public double BufferFactor { get; set; }

        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public bool WeedPolygons { get; set; } = true;

        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public double MinPolyFactor { get; set; }

        [PropGrid]
        [System.ComponentModel.Category("Polygons")]
        public double MinHoleFactor { get; set; }

        /// <summary>
        /// Uses the round-trip "R" format in the current UI culture, so SetValues can parse the
        /// text back to the same doubles.
        /// </summary>
        private static string GetString(double[] array)
        {
            if (array.Length == 1)
            {
                return array[0].ToString("R", Thread.CurrentThread.CurrentUICulture);
            }
            else
            {
                string ret = array[0].ToString("R", Thread.CurrentThread.CurrentUICulture);
                for (int i = 1; i < array.Length; i++)
                {
                    ret += "; " + array[i].ToString("R", Thread.CurrentThread.CurrentUICulture);
                }
                return ret;
            }
        }
        /// <summary>
        /// A string without ';' is one value applied to every band. Otherwise entries are assigned
        /// in band order up to the shorter length and the rest are left unchanged; for example, "2;
        /// 3" on three bands gives [2, 3, previous]. The space after each ';' is accepted because
        /// double.Parse allows leading white space. A malformed entry throws after the earlier
        /// entries are already written.
        /// </summary>
        private static void SetValues(string str, double[] array)
        {
            var elems = str.Split(';');
            if (elems.Length == 1)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = double.Parse(str, Thread.CurrentThread.CurrentUICulture);
                }
            }
            else
            {
                int max = Math.Min(array.Length, elems.Length);
                for (int i = 0; i < max; i++)
                {
                    array[i] = double.Parse(elems[i], Thread.CurrentThread.CurrentUICulture);
                }
            }
        }

        public PropBag GetPropBag()
        {
            return GetPropBag(null);
        }

        /// <summary>
        /// Stores hiddenProps on every call, so the parameterless overload clears any list passed
        /// earlier. The bag is built once from the PropGrid properties, with the FilterType choices
        /// restricted to four kernels, and then localized. Visibility is recomputed on every call.
        /// </summary>
        public PropBag GetPropBag(List<string> hiddenProps)
        {
            this.hiddenProps = hiddenProps;
            if (propBag == null)
            {
                propBag = new PropBag();
                propBag.addProperties(this, null, new Attribute[] { new PropGridAttribute() }, true, false);

                var filterTypes = LocalizedEnums.Default.GetEnumLocalization<FilterType>().GetRestrictedList(new FilterType[] { FilterType.Box, FilterType.Circle, FilterType.Gaussian, FilterType.InverseDist });
                propBag["FilterType"].setListConverter(filterTypes);

                propBag.Localize(Localization);
            }
            UpdatePropertyVisibility();
            return propBag;
        }

        public void UpdatePropertyVisibility()
        {
            if (propBag != null)
            {
                // Changes are batched between suspend and resume, and the finally block resumes
                // even if a property name is missing from the bag.
                propBag.SuspendPropBagChanges();
                try
                {
                    // The seeding restriction only matters in multi-region mode when growing is
                    // unrestricted, because otherwise the grow extent already equals the view
                    // window.
                    propBag["RestrictSeedingToViewExtent"].Browsable = !OnlyConnected && !RestrictGrowingToViewExtent;
                    propBag["SeedTolerance"].Browsable = !OnlyConnected;
                    propBag["GlobalGrowTolerance"].Browsable = GrowToleranceMode != GrowToleranceMode.LocalTolerance;
                    propBag["LocalGrowTolerance"].Browsable = GrowToleranceMode != GrowToleranceMode.GlobalTolerance;
                    // WeedPolygons only decides boundary-hole removal when GeneralizeFactor is
                    // zero; otherwise ExtractPolygons always removes those holes.
                    propBag["WeedPolygons"].Browsable = GeneralizeFactor == 0;
                    propBag["MinPolyFactor"].Browsable = !OnlyConnected;
                    propBag["FilterType"].Browsable = filterRaster;
                    propBag["FilterSize"].Browsable = filterRaster;
                    if (hiddenProps != null)
                    {
                        foreach (var name in hiddenProps)
                        {
                            propBag[name].Browsable = false;
                        }
                    }
                }
                finally
                {
                    propBag.ResumePropBagChanges();
                }
            }
        }

        /// <summary>
        /// Any edit can flip the conditions above, so visibility is recomputed after each one.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec propSpec)
        {
            UpdatePropertyVisibility();
        }

        public void PropValueEditing(PropBag.APropSpec propSpec)
        { }

        /// <summary>
        /// Changing this drops the cached filtered raster, as changing FilterType or FilterSize
        /// does.
        /// </summary>
        [PropGrid]
        [System.ComponentModel.Category("Raster Filtering")]
        public bool FilterRaster
        {
            get
            {
                return filterRaster;
            }
            set
            {
                if (value != filterRaster)
                {
                    filterRaster = value;
                    disposeFilteredRaster();
                }
            }
        }


        private FilterType filterType = FilterType.Gaussian;
        private int filterSize = 5;

        [PropGrid]
        [System.ComponentModel.Category("Raster Filtering")]
        public FilterType FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                if(value != filterType)
                {
                    filterType = value;
                    disposeFilteredRaster();
                }
            }
        }

        [PropGrid]
        [System.ComponentModel.Category("Raster Filtering")]
        public int FilterSize
        {
            get
            {
                return filterSize;
            }
            set
            {
                if(value != filterSize)
                {
                    filterSize = value;
                    disposeFilteredRaster();
                }
            }
        }


        /// <summary>
        /// Fills each of the three tolerance arrays with its default value for every band.
        /// </summary>
        public SimpleRegionGrowingPolygonExtractor(int bandCount, double defaultSeedTolerance, double defaultGlobalGrowTolerance, double defaultLocalGrowTolerance)
        {
            this.bandCount = bandCount;
            seedTolerance = new double[this.bandCount];
            globalGrowTolerance = new double[this.bandCount];
            localGrowTolerance = new double[this.bandCount];
            for (int i = 0; i < bandCount; i++)
            {
                seedTolerance[i] = defaultSeedTolerance;
                globalGrowTolerance[i] = defaultGlobalGrowTolerance;
                localGrowTolerance[i] = defaultLocalGrowTolerance;
            }
        }

        public void Dispose()
        {
            disposeFilteredRaster();
        }

        /// <summary>
        /// Clearing lastInputRaster as well makes the next ExtractPolygons call treat its input as
        /// new and rebuild the filtered raster, even for the same raster object.
        /// </summary>
        private void disposeFilteredRaster()
        {
            lastUsedFilteredRaster?.Dispose();
            lastUsedFilteredRaster = null;
            lastInputRaster = null;
        }

        /// <summary>
        /// These are the cache key and the cached result for the filtered raster; the key is
        /// compared by reference, not by content.
        /// </summary>
        private DataRaster lastInputRaster = null;
        private DataRaster lastUsedFilteredRaster = null;
        private bool filterRaster = false;

        public List<DMultiPolygon> ExtractPolygons(ProcessInfo processInfo, DataRaster inputRaster, Extent viewExtent, DVector2 pos, double smoothFactor, int[] usedBands = null, ThreadSafeCacheManager cacheManager = null, BandDataMode? mode = null)
        {
            // The filtered copy is rebuilt only when the input raster object differs from the last
            // one, and filtering runs with the process's worker thread count.
            if (!ReferenceEquals(inputRaster, lastInputRaster))
            {
                disposeFilteredRaster();
                lastInputRaster = inputRaster;
                if (filterRaster)
                {
                    using (var instance = DummyUsage.Create(lastInputRaster))
                    {
                        var frr = new FilteredRasterReader<float>(instance.OfferTransfer(), FilterKernel.Create(filterType, filterSize), processInfo.WorkerThreadCount);
                        lastUsedFilteredRaster = frr.GetRaster(true, cacheManager, mode);
                    }
                }
            }

            // A null or empty band list falls back to RasterHelpers.GetDefaultMapping for
            // bandCount.
            if (usedBands == null || usedBands.Length == 0)
            {
                usedBands = RasterHelpers.GetDefaultMapping(bandCount);
            }
            // Pixels are read from the filtered copy when filtering is on. bands[i] is source band
            // usedBands[i], and the pixel access is disposed when the method returns.
            using var usedRasterPixelsAllBands = (filterRaster ? lastUsedFilteredRaster : lastInputRaster).GetPixels();
            var bands = usedBands.Select(b => usedRasterPixelsAllBands[b]).ToArray();
            var info = usedRasterPixelsAllBands.Info;

            double azim2meterScale = 1;
            // For geographic or unreferenced rasters, the polygon factors are rescaled by two over
            // the sum of the two scale components at the extent's center latitude. Linear factors
            // are scaled once and area factors twice: a component sum of 200000 gives 1e-5, so a
            // MinPolyFactor of 100 becomes 1e-8. Other rasters keep a scale of 1.
            if (info.SpatRef == null || info.SpatRef.IsGeographic())
            {
                var scale = SpatRefHelpers.GetMeterDegreeScale(info.Extent.Center.Y);
                azim2meterScale = 2.0 / (scale.X + scale.Y);
            }

            double minPolygonSize = MinPolyFactor * azim2meterScale * azim2meterScale;
            double minHoleSize = MinHoleFactor * azim2meterScale * azim2meterScale;
            double generalizeFactor = GeneralizeFactor * azim2meterScale;
            double shrinkFactor = ShrinkFactor * azim2meterScale;
            double bufferFactor = BufferFactor * azim2meterScale;

            var removeBoundaryHoles = true;
            // Without generalization no smoothing is applied and WeedPolygons decides
            // boundary-hole removal; with generalization those holes are always removed.
            if (generalizeFactor == 0)
            {
                smoothFactor = 0;
                removeBoundaryHoles = WeedPolygons;
            }


            double[] seedValues;
            if (OnlyConnected)
            {
                seedValues = null;
            }
            else
            {
                // Seed values are read in the full raster's grid, even when growing is restricted
                // to a window.
                var seedPixel = info.MapToPixel(pos);
                // Indexed by position in usedBands, matching the order of the bands array and the
                // reordered tolerances.
                seedValues = new double[bands.Length];
                for (int i = 0; i < bands.Length; i++)
                {
                    seedValues[i] = bands[i].GetDouble(seedPixel.X, seedPixel.Y);
                }
            }

            IndexExtent relevantPixels;
            RasterInformation relevantPixelsInfo;
            IndexExtent growExtent;
            // Growing is limited to the view window by treating that window as its own raster. Its
            // info starts at the window's corner, so the grow extent runs from 0 to width and
            // height minus one in window coordinates.
            if (RestrictGrowingToViewExtent)
            {
                relevantPixels = info.getRelevantPixelRange(viewExtent);
                var relevantPixelsExtent = info.getExtent(relevantPixels);
                relevantPixelsInfo = new RasterInformation(relevantPixels.Width, relevantPixels.Height, info.PixelType, info.NullableNoDataValue, info.BandCount, relevantPixelsExtent.Min, info.CellSize, info.SpatRef);
                growExtent = new IndexExtent(0, 0, relevantPixelsInfo.Width - 1, relevantPixelsInfo.Height - 1);
            }
            else
            {
                relevantPixels = new IndexExtent(0, 0, info.Width - 1, info.Height - 1);
                relevantPixelsInfo = usedRasterPixelsAllBands.Info;
                // When the whole raster is in play, seeding can still be limited to the view's
                // pixel range, which only GrowRegions uses.
                if (RestrictSeedingToViewExtent)
                {
                    growExtent = info.getRelevantPixelRange(viewExtent);
                }
                else
                {
                    growExtent = relevantPixels;
                }
            }

            IRasterSegmentizer growAlgo;
            switch (GrowToleranceMode)
            {
                case GrowToleranceMode.GlobalTolerance:
                    // Tolerances are reordered to match bands; for example, usedBands [2, 0] gives
                    // [tol[2], tol[0]].
                    growAlgo = new GlobalToleranceRasterSegmentizer(bands, relevantPixels, usedBands.Select(i => seedTolerance[i]).ToArray(), usedBands.Select(i => globalGrowTolerance[i]).ToArray(), seedValues);
                    break;
                case GrowToleranceMode.LocalTolerance:
                    growAlgo = new LocalToleranceRasterSegmentizer(bands, relevantPixels, usedBands.Select(i => seedTolerance[i]).ToArray(), usedBands.Select(i => localGrowTolerance[i]).ToArray(), seedValues);
                    break;

                case GrowToleranceMode.GlobalAndLocalTolerance:
                // Any mode other than the two above, including an undefined enum value, uses both
                // tolerances.
                default:
                    growAlgo = new GlobalAndLocalToleranceRasterSegmentizer(bands, relevantPixels, usedBands.Select(i => seedTolerance[i]).ToArray(), usedBands.Select(i => globalGrowTolerance[i]).ToArray(), usedBands.Select(i => localGrowTolerance[i]).ToArray(), seedValues);
                    break;
            }

            List<DMultiPolygon> polygons;
            if (OnlyConnected)
            {
                // The seed pixel is taken in relevantPixelsInfo's grid, so it is in window
                // coordinates when growing is restricted. GrowRegion gets 0.0 in the slot where
                // GrowRegions gets minPolygonSize, which matches MinPolyFactor being hidden in
                // this mode.
                var seedPixel = relevantPixelsInfo.MapToPixel(pos);
                var polygon = QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms.GrowRegion(processInfo, relevantPixelsInfo, growAlgo, seedPixel.X, seedPixel.Y, 0.0, minHoleSize, removeBoundaryHoles, shrinkFactor, bufferFactor, generalizeFactor, smoothFactor);
                if (polygon != null)
                {
                    polygons = new List<DMultiPolygon>(1);
                    polygons.Add(polygon);
                }
                else
                {
                    polygons = null;
                }
            }
            else
            {
                polygons = QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms.GrowRegions(processInfo, relevantPixelsInfo, growExtent, growAlgo, minPolygonSize, minHoleSize, removeBoundaryHoles, shrinkFactor, bufferFactor, generalizeFactor, smoothFactor);
            }

            // When no region is found the caller gets null rather than an empty list.
            if (polygons == null)
            {
                return null;
            }

            var ret = new System.Collections.Generic.List<DMultiPolygon>();
            foreach (var polygon in polygons)
            {
                ret.Add(polygon.GetValidMultiPolygon(null));
            }
            return ret;
        }


        public override string ToString()
        {
            return ResLibGoDataStrings.Simple_Region_Growing;
        }

        /// <summary>
        /// Collects the value of each writable property by name. It reads through GetPropBag(),
        /// which also clears the hidden-property list.
        /// </summary>
        public object SaveSettings()
        {
            var bag = GetPropBag();
            if (bag != null)
            {
                var settings = new Dictionary<string, object>();
                foreach (PropBag.APropSpec spec in bag.PropSpecs)
                {
                    if (!spec.IsReadOnly)
                    {
                        settings.Add(spec.Name, spec.Value);
                    }
                }
                return settings;
            }
            return null;
        }

        /// <summary>
        /// Unknown names and read-only properties are ignored, and a value that fails to assign is
        /// skipped without stopping the rest. Visibility is refreshed afterwards because the loaded
        /// values can change it.
        /// </summary>
        public void LoadSettings(object settingsObj)
        {
            var bag = GetPropBag();
            if (bag != null)
            {
                var settings = settingsObj as Dictionary<string, object>;
                if (settings != null)
                {
                    foreach (var entry in settings)
                    {
                        PropBag.APropSpec spec;
                        if (bag.PropSpecs.TryGetValue(entry.Key, out spec) && !spec.IsReadOnly)
                        {
                            try
                            {
                                spec.Value = entry.Value;
                            }
                            catch
                            {
                            }
                        }
                    }
                    UpdatePropertyVisibility();
                }
            }
        }
    }

    /// <summary>
    /// Plain set of seed-and-grow options with defaults; it only holds values and runs no
    /// extraction itself.
    /// </summary>
    public class SimpleSeedAndGrowSettings : IProperties
    {
        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public bool Seed { get; set; } = false;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double SeedTolerance { get; set; } = 5;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public bool GrowGlobal { get; set; } = true;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public bool GrowLocal { get; set; } = false;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double GlobalGrowTolerance { get; set; } = 5;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double LocalGrowTolerance { get; set; } = 5;


        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double ShrinkFactor { get; set; } = 0;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double BufferFactor { get; set; } = 0;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public bool WeedPolygons { get; set; } = true;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double GeneralizeFactor { get; set; } = 5;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double MinPolyFactor { get; set; } = 0;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double MinHoleFactor { get; set; } = 0;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public double Cellsize { get; set; } = 5;

        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public string Bands { get; set; } = null;


        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public bool Filter { get; set; } = false;
        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public FilterType FilterType { get; set; }
        [PropGrid]
        [System.ComponentModel.Category("[Seed&&Grow]")]
        public int FilterSize { get; set; } = 3;

        [PropGrid]
        [System.ComponentModel.Category("GUI")]
        public double ToleranceUpDownStep { get; set; } = 5;
        [PropGrid]
        [System.ComponentModel.Category("GUI")]
        public double LocalToleranceUpDownStep { get; set; } = 2;


        protected PropBag propBag;
        public PropBag GetPropBag()
        {
            // The bag is built on first request and localized with the extractor's shared
            // localization. Edits here trigger no visibility changes.
            if (null == propBag)
            {
                propBag = new PropBag();
                propBag.addProperties(this, null, new Attribute[] { new PropGridAttribute() }, false, false);

                propBag.Localize(SimpleRegionGrowingPolygonExtractor.Localization);
            }
            return propBag;
        }

        public void PropValueEdited(PropBag.APropSpec propSpec)
        { }

        public virtual void PropValueEditing(PropBag.APropSpec propSpec)
        { }
    }
}
