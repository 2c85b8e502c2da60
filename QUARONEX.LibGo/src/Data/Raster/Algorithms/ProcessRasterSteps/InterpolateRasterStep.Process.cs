/*
 * Fills the pixels inside each entry's polygon by inverse-distance interpolation. For every entry
 * it gathers support points in pixel coordinates, thins them to a maximum, builds an interpolator
 * and runs a pixel processor over the polygon, summing the counts the processor returns. A
 * progress bar is shown only when there is more than one entry, and a cancellation stops the work
 * after the current polygon.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators;
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

public partial class InterpolateRasterStep
{
    /// <summary>
    /// Interpolates each entry's polygon by inverse distance from the DEM values along its densified boundary
    /// (unless only the additional support points are used) and the additional support points. The
    /// interpolator works in pixel coordinates; more than the maximum support points are thinned evenly.
    /// </summary>
    public override long Process(ProcessInfo processInfo, ProcessedPixels processedRaster)
    {
        long cc = 0;
        int entryCount = this.entries.Count;
        IProgressBar? pb = (entryCount > 1)
            ? processInfo.Pbc?.Create("Interpolating pixels inside Polygons", ProgressStyle.Continuous)
            : null;
        double progressCount = 0;
        using (pb)
        {
            IBandPixels dem = processedRaster.DemRaster;
            RasterInformation info = dem.Info;
            foreach (InterpolateRasterEntry entry in this.entries)
            {
                List<DVector3> sps = [];
                if (!entry.UseOnlyAdditionalSPs)
                {
                    // The boundary is densified at half the length of the cell size vector, so
                    // cells of 1 x 1 give a step of about 0.71.
                    foreach (DVector2 c in entry.Polygon.CreateDensifiedMultiPolygon(info.CellSize.Length() / 2).AllPoints)
                    {
                        double val = dem.GetBilinear(info.MapToDPixelX(c.X), info.MapToDPixelY(c.Y), 0.1);
                        // Boundary samples without data are dropped, so they never act as support
                        // points.
                        if (val != info.DoubleNoDataValue)
                            sps.Add(new DVector3(info.MapToDPixelX(c.X), info.MapToDPixelY(c.Y), val));
                    }
                }
                if (entry.AdditionalSPs != null)
                {
                    foreach (DVector3 p in entry.AdditionalSPs)
                        sps.Add(new DVector3(info.MapToDPixelX(p.X), info.MapToDPixelY(p.Y), p.Z));
                }
                // A MaxUsedSPCount of zero or less falls back to MAX_SP_COUNT.
                int maxCount = entry.MaxUsedSPCount > 0 ? entry.MaxUsedSPCount : MAX_SP_COUNT;
                DVector3[] used = new DVector3[System.Math.Min(sps.Count, maxCount)];
                for (int i = 0; i < used.Length; i++)
                    used[i] = sps[(int)((long)i * sps.Count / used.Length)];

                using IInterpolator ip = InvDistInterpolator.Create(used, entry.InvDistExp);
                IPixelProcessor processor = new InterpolatePixelProcessor(dem, ip, processedRaster.SourceMask, this.maskValue, processedRaster.GetErrorUpdater());
                cc += ProcessRasterHelpers.ProcessWithPolygon(processInfo, processor, entry.Polygon, true);
                // On cancellation the count so far is returned without advancing the progress bar.
                if (processInfo.Canceled)
                    return cc;

                if (pb != null)
                    pb.SetProgress(++progressCount / entryCount);
            }
        }

        return cc;
    }
}
