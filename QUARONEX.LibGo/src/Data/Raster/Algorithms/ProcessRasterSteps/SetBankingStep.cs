/*
 * Applies SetBankingPixelProcessor to the DEM pixels inside each queued polygon, using that
 * entry's constant and banking width. The water mask values and the mask band index come from the
 * constructor and are shared by all entries. Entries run in insertion order, the counts from
 * ProcessWithPolygon are summed, and a cancel stops processing after the current entry. The fixed
 * priority of 222 sorts this step after steps using 50 or 70 and just before SetBankingToStep at
 * 223.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public class SetBankingStep : ProcessRasterStep
    {
        /// <summary>
        /// One polygon with the constant value and banking width passed to its pixel processor.
        /// </summary>
        private class SetBankingEntry
        {
            public readonly double ConstValue;

            public readonly DMultiPolygon Polygon;

            public readonly int BankingWidth;

            public SetBankingEntry(DMultiPolygon poly, double val, int bankingWidth)
            {
                this.Polygon = poly;
                this.ConstValue = val;
                this.BankingWidth = bankingWidth;
            }
        }

        private readonly List<SetBankingEntry> entries;
        private readonly int?[] maskValue;
        /// <summary>
        /// Stored by reference; changes the caller makes to this list after construction reach
        /// later processors.
        /// </summary>
        private List<int> waterMaskValues;
        private int maskBand;

        /// <summary>
        /// Priority 222 is fixed here, regardless of which constructor is used.
        /// </summary>
        public SetBankingStep(string name, List<int> waterMaskValues, int maskBand, params int?[] maskValue)
            : base(name, 222)
        {
            entries = new List<SetBankingEntry>();
            this.maskValue = maskValue;
            this.waterMaskValues = waterMaskValues;
            this.maskBand = maskBand;
        }

        public SetBankingStep(List<int> waterMaskValues, int maskBand, params int?[] maskValue)
            : this(string.Empty, waterMaskValues, maskBand, maskValue)
        {
        }

        public int EntryCount => entries.Count;

        /// <summary>
        /// The multipolygon is stored whole, without splitting into components.
        /// </summary>
        public void AddEntry(DMultiPolygon poly, double constVal, int bankingWidth)
        {
            entries.Add(new SetBankingEntry(poly, constVal, bankingWidth));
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
                    int bankingWidth = entry.BankingWidth;
                    // A new processor is created per entry, so state kept inside one processor
                    // does not carry over to the next polygon.
                    QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.IPixelProcessor processor = new QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors.SetBankingPixelProcessor(processedRaster.DemRaster, constVal, bankingWidth, waterMaskValues, maskBand, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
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
                // Disposed even if a processor throws.
                pBar?.Dispose();
            }
            return cc;
        }
    }
}
