/*
 * Sets every pixel inside each queued polygon to the lowest DEM value found in that polygon. Each
 * entry is handled in insertion order. A ComputeStatsPixelProcessor without a histogram scans the
 * polygon, and if it saw any pixel, a SetToConstPixelProcessor writes its Min back using the
 * source mask, the stored mask values and the error updater. Only the write pass counts toward the
 * returned total, and cancellation ends the loop early.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToMinStep : ProcessRasterStep
{
    private readonly List<SetToMinEntry> entries;
    /// <summary>
    /// Forwarded to each SetToConstPixelProcessor; the statistics pass is not given it.
    /// </summary>
    private readonly int?[] maskValue;

    public SetToMinStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.Medium)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToMinStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    public void AddEntry(DMultiPolygon poly)
    {
        entries.Add(new SetToMinEntry(poly));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to Min", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToMinEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                // Built anew for each entry so the minimum belongs to this polygon only; the count
                // from this pass is not added to the total.
                ComputeStatsPixelProcessor computeMinMax = new(processedRaster.DemRaster, hasHistogram: false);
                ProcessRasterHelpers.ProcessWithPolygon(processInfo, computeMinMax, poly, true, 1);
                if (computeMinMax.Count > 0)
                {
                    IPixelProcessor setToConstPp = SetToConstPixelProcessor.Create(processedRaster.DemRaster, computeMinMax.Min, processedRaster.SourceMask, maskValue, processedRaster.GetErrorUpdater());
                    noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToConstPp, poly, true, 1);
                }
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToMinEntry
    {
        public readonly DMultiPolygon Polygon;

        public SetToMinEntry(DMultiPolygon poly)
        {
            this.Polygon = poly;
        }
    }
}
