/*
 * Replaces the pixels in each queued polygon with a chosen percentile of the DEM values inside it.
 * Each entry pairs a polygon with its own percentile, and Process handles the entries in insertion
 * order. It first runs a ComputeStatsPixelProcessor with a histogram over the polygon. If any
 * pixel was seen, a SetToConstPixelProcessor then writes GetPercentile of the result back, also
 * taking the source mask, the stored mask values and the error updater. Only counts from the write
 * pass are summed into the result.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToPercentileStep : ProcessRasterStep
{
    private readonly List<SetToPercentileEntry> entries;
    private readonly int?[] maskValue;

    public SetToPercentileStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.Medium)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToPercentileStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    /// <summary>
    /// The percentile is stored as given and is only read by GetPercentile during Process; no range
    /// check happens here.
    /// </summary>
    public void AddEntry(DMultiPolygon poly, double percentile)
    {
        entries.Add(new SetToPercentileEntry(poly, percentile));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to the Percentile", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToPercentileEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                // Unlike the min and max steps, this passes hasHistogram as true, because the
                // percentile below is taken from this collector.
                ComputeStatsPixelProcessor computeHistogram = new(processedRaster.DemRaster, hasHistogram: true);
                ProcessRasterHelpers.ProcessWithPolygon(processInfo, computeHistogram, poly, true, 1);
                if (computeHistogram.Count > 0)
                {
                    IPixelProcessor setToConstPp = SetToConstPixelProcessor.Create(processedRaster.DemRaster, computeHistogram.GetPercentile(entry.Percentile), processedRaster.SourceMask, maskValue, processedRaster.GetErrorUpdater());
                    noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToConstPp, poly, true, 1);
                }
                // If canceled, the entries after this one are not processed.
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToPercentileEntry
    {
        public readonly DMultiPolygon Polygon;
        public readonly double Percentile;

        public SetToPercentileEntry(DMultiPolygon poly, double percentile)
        {
            this.Polygon = poly;
            this.Percentile = percentile;
        }
    }
}
