/*
 * Flattens each queued polygon to the highest DEM value found inside it. Process handles the
 * entries in insertion order with two passes per polygon. First a ComputeStatsPixelProcessor
 * without a histogram gathers the minimum and maximum. Then a SetToConstPixelProcessor writes that
 * maximum back, using the source mask, the stored mask values and the error updater. Only the
 * write pass adds to the returned count.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToMaxStep : ProcessRasterStep
{
    private readonly List<SetToMaxEntry> entries;
    private readonly int?[] maskValue;

    public SetToMaxStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.Medium)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToMaxStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    public void AddEntry(DMultiPolygon poly)
    {
        entries.Add(new SetToMaxEntry(poly));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to Max", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToMaxEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                // A fresh collector is made for each entry so that one polygon's statistics never
                // mix with another's; it reads the DEM as earlier entries left it, so order
                // matters where polygons overlap.
                ComputeStatsPixelProcessor computeMinMax = new(processedRaster.DemRaster, hasHistogram: false);
                ProcessRasterHelpers.ProcessWithPolygon(processInfo, computeMinMax, poly, true, 1);
                // A polygon that yielded no pixels has no maximum, so it is skipped and adds
                // nothing to the total.
                if (computeMinMax.Count > 0)
                {
                    IPixelProcessor setToConstPp = SetToConstPixelProcessor.Create(processedRaster.DemRaster, computeMinMax.Max, processedRaster.SourceMask, maskValue, processedRaster.GetErrorUpdater());
                    noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToConstPp, poly, true, 1);
                }
                // Checked after both passes; on cancel, the partial sum is returned and the bar is
                // not advanced for this entry.
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToMaxEntry
    {
        public readonly DMultiPolygon Polygon;

        public SetToMaxEntry(DMultiPolygon poly)
        {
            this.Polygon = poly;
        }
    }
}
