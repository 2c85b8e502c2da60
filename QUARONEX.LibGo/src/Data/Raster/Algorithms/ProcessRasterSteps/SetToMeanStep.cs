/*
 * Replaces the pixels in each queued polygon with the mean of the DEM values inside it. For each
 * entry, in insertion order, a ComputeMeanPixelProcessor first walks the polygon to collect the
 * values. A SetToConstPixelProcessor then writes GetMean() back through the same polygon, with the
 * source mask, the stored mask values and the error updater. Counts from the write passes are
 * summed and returned.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToMeanStep : ProcessRasterStep
{
    private readonly List<SetToMeanEntry> entries;
    private readonly int?[] maskValue;

    public SetToMeanStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.Medium)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToMeanStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    public void AddEntry(DMultiPolygon poly)
    {
        entries.Add(new SetToMeanEntry(poly));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to Mean", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToMeanEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                ComputeMeanPixelProcessor computeMean = new(processedRaster.DemRaster);
                ProcessRasterHelpers.ProcessWithPolygon(processInfo, computeMean, poly, true, 1);
                // GetMean is only called when at least one value was collected, so an empty
                // polygon leaves the raster untouched instead of taking a mean of nothing.
                if (computeMean.Count > 0)
                {
                    IPixelProcessor setToConstPp = SetToConstPixelProcessor.Create(processedRaster.DemRaster, computeMean.GetMean(), processedRaster.SourceMask, maskValue, processedRaster.GetErrorUpdater());
                    noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToConstPp, poly, true, 1);
                }
                if (processInfo.Canceled)
                    return noChangePixels;

                // Progress advances once per entry: with 2 entries the bar reads 0.5, then 1.0.
                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToMeanEntry
    {
        public readonly DMultiPolygon Polygon;

        public SetToMeanEntry(DMultiPolygon poly)
        {
            this.Polygon = poly;
        }
    }
}
