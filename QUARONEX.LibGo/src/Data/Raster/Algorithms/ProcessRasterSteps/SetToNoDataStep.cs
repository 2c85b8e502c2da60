/*
 * Clears every queued polygon to no-data across three rasters at once: the DEM, the source mask
 * and the error raster. Process gathers BandValSetter objects for those rasters into one list and
 * wraps them in a single simple SetToConstPixelProcessor. It applies that same processor to each
 * polygon in insertion order, summing the counts and stopping early on cancellation.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public class SetToNoDataStep : ProcessRasterStep
{
    /// <summary>
    /// No mask value is kept here, and the processor below is built without one.
    /// </summary>
    private readonly List<SetToNoDataEntry> entries;

    public SetToNoDataStep() : this(string.Empty)
    {
    }

    public SetToNoDataStep(string name) : base(name, ExecutePriorities.Zero)
    {
        this.entries = [];
    }

    public int EntryCount => this.entries.Count;

    public void AddEntry(DMultiPolygon poly)
    {
        entries.Add(new SetToNoDataEntry(poly));
    }

    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        List<BandValSetter> setToNoData = [];
        BandValSetter.CreateSetToNoData(setToNoData, processedRaster.DemRaster);
        BandValSetter.CreateSetToNoData(setToNoData, processedRaster.SourceMask);
        BandValSetter.CreateSetToNoData(setToNoData, processedRaster.ErrorRaster);
        // Built once before the loop and shared by all entries, since the setters depend only on
        // the rasters and not on the polygon.
        IPixelProcessor setToNoDataPp = SetToConstPixelProcessor.CreateSimple(setToNoData);

        long noChangePixels = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Setting pixels inside Polygons to NoData", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            foreach (SetToNoDataEntry entry in this.entries)
            {
                DMultiPolygon poly = entry.Polygon;

                // If canceled, this returns after the current polygon, so later polygons stay
                // unchanged.
                noChangePixels += ProcessRasterHelpers.ProcessWithPolygon(processInfo, setToNoDataPp, poly, true, 1);
                if (processInfo.Canceled)
                    return noChangePixels;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return noChangePixels;
    }

    private class SetToNoDataEntry
    {
        public readonly DMultiPolygon Polygon;

        public SetToNoDataEntry(DMultiPolygon poly)
        {
            this.Polygon = poly;
        }
    }
}
