/*
 * Runs a filter kernel over the DEM pixels inside each queued polygon. For each one, it builds a
 * FilterPixelProcessor with the DEM and the pixels of a second raster. That second raster is the
 * one given to SetOrigRaster, or, if none was given, a copy of the DEM made at the start of
 * Process. Entries run in insertion order over one shared pixel accessor of that raster, and the
 * counts returned by ProcessWithPolygon are summed. A copy made by this step is disposed at the
 * end.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public class FilterRasterStep : ProcessRasterStep
    {
        /// <summary>
        /// Pairs a whole multipolygon with its kernel; unlike the fill step, polygons are not split
        /// into components.
        /// </summary>
        private class FilterRasterEntry
        {
            public readonly FilterKernel FilterKernel;

            public readonly DMultiPolygon Polygon;

            public FilterRasterEntry(DMultiPolygon poly, FilterKernel filterKernel)
            {
                this.Polygon = poly;
                this.FilterKernel = filterKernel;
            }
        }

        private readonly List<FilterRasterEntry> entries;
        private readonly int?[] maskValue;
        /// <summary>
        /// When set, this raster is used instead of a DEM copy, and this step never disposes it.
        /// </summary>
        private DataRaster origRaster;

        public FilterRasterStep(string name, params int?[] maskValue)
            : base(name, 70)
        {
            entries = new List<FilterRasterEntry>();
            this.maskValue = maskValue;
        }

        public FilterRasterStep(params int?[] maskValue)
            : this(string.Empty, maskValue)
        {
        }

        public int EntryCount => entries.Count;
        /// <summary>
        /// Must be called before Process to have an effect; the same raster is then reused on every
        /// later Process call.
        /// </summary>
        public void SetOrigRaster(DataRaster origRaster)
        {
            this.origRaster = origRaster;
        }

        /// <summary>
        /// Builds the kernel from the type and size, with the remaining FilterKernel.Create
        /// arguments fixed.
        /// </summary>
        public void AddEntry(DMultiPolygon poly, DataFilter.FilterType filterType, int filterSize)
        {
            AddEntry(poly, FilterKernel.Create(filterType, filterSize, 4, 0, -1));
        }
        public void AddEntry(DMultiPolygon poly, FilterKernel filterKernel)
        {
            entries.Add(new FilterRasterEntry(poly, filterKernel));
        }

        public override long Process(ProcessInfo processInfo, Helpers.ProcessedPixels processedRaster)
        {
            long cc = 0;
            int entryCount = EntryCount;
            if (entryCount > 0)
            {
                DataRaster adjacentRaster;
                bool selfCreated = false;
                // Without a raster from SetOrigRaster, a fresh copy is made on every Process call
                // that has entries.
                if(origRaster != null)
                {
                    adjacentRaster = origRaster;
                }
                else
                {
                    // Flushing first lets the copy include DEM writes that are still buffered.
                    processedRaster.DemRaster.Flush();
                    adjacentRaster = RasterCreator.CreateCopy(ProcessInfo.NoDialog, processedRaster.DemRaster.Band.Raster, null, RasterCreationOptions.Optimal);
                    selfCreated = true;
                }

                IProgressBar pBar = null;
                if (entryCount > 1)
                    pBar = processInfo.Pbc?.Create("Filtering pixels inside Polygons", QUARONEX.LibGo.Helpers.ProgressStyle.Continuous);
                try
                {
                    double ind = 0;
                    // One accessor is opened for all entries and closed when the loop ends or
                    // breaks.
                    using (var arPixels = adjacentRaster[0].GetPixels())
                        foreach (var entry in entries)
                        {
                            var poly = entry.Polygon;
                            var filterKernel = entry.FilterKernel;
                            QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor processor = new QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.FilterPixelProcessor(processedRaster.DemRaster, arPixels, filterKernel, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
                            cc += QUARONEX.LibGo.Data.Raster.Algorithms.Helpers.ProcessRasterHelpers.ProcessWithPolygon(processInfo, processor, poly, true);
                            // A cancel stops before the next entry, and the copy is still disposed
                            // in the finally block.
                            if (processInfo.Canceled)
                                break;
                            if (pBar != null)
                            {
                                ind++;
                                pBar.SetProgress(ind / entryCount);
                            }
                        }
                }
                finally
                {
                    pBar?.Dispose();
                    // Only the copy made by this step is disposed; a raster from SetOrigRaster
                    // stays owned by the caller.
                    if (selfCreated)
                        adjacentRaster.Dispose();
                }
            }
            return cc;
        }
    }
}
