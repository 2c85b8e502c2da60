/*
 * Fills each queued polygon with heights taken from the nearest points of a set of lines. Each
 * entry carries a polygon, its own list of DLine objects and a flag that selects Hermite
 * interpolation. Process walks the entries in insertion order. For each one it builds a
 * SetToNearestLineHeightPixelProcessor from the DEM, the source mask, the stored mask values, the
 * error updater and that entry's lines, then applies it inside the polygon. The counts from each
 * entry are summed, and cancellation returns the partial total.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToNearestLineHeightStep : ProcessRasterStep
{
    private readonly List<SetToNearestLineHeightEntry> entries;
    private readonly int?[] maskValue;

    public SetToNearestLineHeightStep(string name, params int?[] maskValue) : base(name, ExecutePriorities.Special)
    {
        this.entries = [];
        this.maskValue = maskValue;
    }

    public SetToNearestLineHeightStep(params int?[] maskValue) : this(string.Empty, maskValue)
    {
    }

    public int EntryCount => this.entries.Count;

    /// <summary>
    /// The lines list is stored by reference, not copied, so changing it after this call and before
    /// Process changes what the processor receives.
    /// </summary>
    public void AddEntry(DMultiPolygon poly, List<DLine> lines, bool hermiteInterpolation)
    {
        entries.Add(new SetToNearestLineHeightEntry(poly, lines, hermiteInterpolation));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to Heights of nearest line points", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToNearestLineHeightEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                // A new processor is built for each entry because the lines and the interpolation
                // flag can differ from one entry to the next.
                SetToNearestLineHeightPixelProcessor setToNearestLineHeightPp =
                    new(processedRaster.DemRaster, processedRaster.SourceMask, maskValue, processedRaster.GetErrorUpdater(), entry.Lines, entry.HermiteInterpolation);
                noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToNearestLineHeightPp, poly, true, 1);
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToNearestLineHeightEntry
    {
        public readonly DMultiPolygon Polygon;

        public readonly List<DLine> Lines;
        public readonly bool HermiteInterpolation;

        public SetToNearestLineHeightEntry(DMultiPolygon poly, List<DLine> lines, bool hermiteInterpolation)
        {
            this.Polygon = poly;

            this.Lines = lines;
            this.HermiteInterpolation = hermiteInterpolation;
        }
    }
}
