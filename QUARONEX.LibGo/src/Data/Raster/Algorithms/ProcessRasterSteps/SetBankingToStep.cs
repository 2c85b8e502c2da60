/*
 * Applies SetBankingToPixelProcessor to the DEM pixels inside each queued polygon, using that
 * entry's constant value. The water mask values and the mask band index come from the constructor
 * and are shared by all entries. Entries run in insertion order, the counts from
 * ProcessWithPolygon are summed, and a cancel stops processing after the current entry. The fixed
 * priority of 223 sorts this step directly after SetBankingStep at 222 and after steps using 50 or
 * 70.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public class SetBankingToStep : ProcessRasterStep
    {
        /// <summary>
        /// One polygon and the constant passed to its pixel processor; unlike SetBankingStep, there
        /// is no banking width.
        /// </summary>
        private class SetBankingToEntry
        {
            public readonly double ConstValue;

            public readonly DMultiPolygon Polygon;

            public SetBankingToEntry(DMultiPolygon poly, double val)
            {
                this.Polygon = poly;
                this.ConstValue = val;
            }
        }

        private readonly List<SetBankingToEntry> entries;
        private readonly int?[] maskValue;
        /// <summary>
        /// Stored by reference; later changes by the caller reach processors created afterwards.
        /// </summary>
        private List<int> waterMaskValues;
        private int maskBand;

        /// <summary>
        /// Priority 223 is fixed here, regardless of which constructor is used.
        /// </summary>
        public SetBankingToStep(string name, List<int> waterMaskValues, int maskBand, params int?[] maskValue)
            : base(name, 223)
        {
            entries = new List<SetBankingToEntry>();
            this.maskValue = maskValue;
            this.waterMaskValues = waterMaskValues;
            this.maskBand = maskBand;
        }

        public SetBankingToStep(List<int> waterMaskValues, int maskBand, params int?[] maskValue)
            : this(string.Empty, waterMaskValues, maskBand, maskValue)
        {
        }

        public int EntryCount => entries.Count;

        /// <summary>
        /// The multipolygon is stored whole, without splitting into components.
        /// </summary>
        public void AddEntry(DMultiPolygon poly, double constVal)
        {
            entries.Add(new SetBankingToEntry(poly, constVal));
        }

        public override long Process(ProcessInfo processInfo, Helpers.ProcessedPixels processedRaster)
        {
            long cc = 0;
            int entryCount = entries.Count;
            IProgressBar pBar = null;
            // A progress bar is only created for two or more entries.
            if (entryCount > 1)
                pBar = processInfo.Pbc?.Create("Setting pixels inside Polygons", QUARONEX.LibGo.Helpers.ProgressStyle.Continuous);
            double ind = 0;
            try
            {
                foreach (var entry in entries)
                {
                    var poly = entry.Polygon;
                    double constVal = entry.ConstValue;
                    // A new processor is created per entry, using the DEM, source mask and error
                    // updater from this call.
                    QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor processor = new QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.SetBankingToPixelProcessor(processedRaster.DemRaster, constVal, waterMaskValues, maskBand, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
                    cc += QUARONEX.LibGo.Data.Raster.Algorithms.Helpers.ProcessRasterHelpers.ProcessWithPolygon(processInfo, processor, poly, true);
                    // Cancellation is checked only between entries.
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
            }
            return cc;
        }
    }
}
