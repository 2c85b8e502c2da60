/*
 * Overwrites the pixels inside each queued polygon with that polygon's own fixed value. AddEntry
 * queues polygon/value pairs. Process walks them in insertion order and, for each pair, builds a
 * SetToConstPixelProcessor from the DEM, the source mask, the stored mask values and an error
 * updater, then applies it through ProcessRasterHelpers.ProcessWithPolygon. The counts returned
 * are summed, and the loop stops early once processInfo reports cancellation.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToConstStep : ProcessRasterStep
{
    private readonly List<SetToConstantEntry> entries;
    /// <summary>
    /// Passed unchanged to every pixel processor this step creates; when the params constructors
    /// get no values, it is an empty array.
    /// </summary>
    private readonly int?[] maskValue;

    public SetToConstStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.High)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToConstStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    public void AddEntry(DMultiPolygon poly, double constVal)
    {
        entries.Add(new SetToConstantEntry(poly, constVal));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        // A bar appears only for two or more entries, and only if processInfo supplies a factory;
        // the using block accepts a null bar, and the check below skips it.
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons", ProgressStyle.Continuous)
            : null;
        // Kept as a double so the division gives a fraction: with 4 entries, progress goes 0.25,
        // 0.5, 0.75 and 1.0 instead of integer zeros.
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToConstantEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;
                double constVal = entry.ConstValue;

                IPixelProcessor setToConstPp = SetToConstPixelProcessor.Create(processedRaster.DemRaster, constVal, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
                noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToConstPp, poly, true, 1);
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToConstantEntry
    {
        public readonly double ConstValue;
        public readonly DMultiPolygon Polygon;

        public SetToConstantEntry(DMultiPolygon poly, double val)
        {
            this.Polygon = poly;
            this.ConstValue = val;
        }
    }
}
