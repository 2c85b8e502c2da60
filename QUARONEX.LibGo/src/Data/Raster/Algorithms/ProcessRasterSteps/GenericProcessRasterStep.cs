/*
 * Runs caller-supplied pixel processors over polygons. Each entry pairs a multipolygon with a
 * factory, and the factory is only invoked inside Process with that call's ProcessedPixels, so the
 * processor is built against the DEM and masks current at that time. Entries run in insertion
 * order, the counts from ProcessWithPolygon are summed, and a cancel stops processing after the
 * current entry.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public class GenericProcessRasterStep : ProcessRasterStep
    {
        /// <summary>
        /// Item1 is the polygon and Item2 the factory; the factory is stored, not called, when an
        /// entry is added.
        /// </summary>
        private readonly List<Tuple<DMultiPolygon, Func<Helpers.ProcessedPixels, QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor>>> entries =
            new List<Tuple<DMultiPolygon, Func<Helpers.ProcessedPixels, QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor>>>();

        /// <summary>
        /// Unlike the other steps, the priority is chosen by the caller.
        /// </summary>
        public GenericProcessRasterStep(string name, int priority)
            : base(name, priority)
        {
        }

        public void AddEntry(DMultiPolygon poly, Func<Helpers.ProcessedPixels, QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor> createPixelProcessorFunc)
        {
            entries.Add(new Tuple<DMultiPolygon, Func<Helpers.ProcessedPixels, QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor>>(poly, createPixelProcessorFunc));
        }

        public override long Process(ProcessInfo processInfo, Helpers.ProcessedPixels processedRaster)
        {
            long cc = 0;
            int entryCount = entries.Count;
            IProgressBar pBar = null;
            // Progress is only reported for two or more entries; with no entries the loop is
            // skipped and 0 is returned.
            if (entryCount > 1)
                pBar = processInfo.Pbc?.Create("Processing pixels inside Polygons", QUARONEX.LibGo.Helpers.ProgressStyle.Continuous);
            double ind = 0;
            try
            {
                foreach (var entry in entries)
                {
                    var poly = entry.Item1;
                    // The factory runs on every Process call, so each call gets a new processor
                    // per entry.
                    QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor processor = entry.Item2(processedRaster);
                    cc += QUARONEX.LibGo.Data.Raster.Algorithms.Helpers.ProcessRasterHelpers.ProcessWithPolygon(processInfo, processor, poly, true);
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
                // Disposed even if a factory or processor throws.
                pBar?.Dispose();
            }
            return cc;
        }
    }
}
