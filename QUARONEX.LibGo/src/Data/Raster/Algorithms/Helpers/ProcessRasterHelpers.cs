/*
 * Runs an IPixelProcessor over a raster in one of several ways: every pixel, a clamped index
 * rectangle, pixels where a mask has a given value, or pixels inside or outside polygons found by
 * scanline crossings. Each walks rows from the top, updates an optional progress bar per row and
 * checks for cancellation after each row. On cancellation the whole-raster, extent, mask and
 * multi-polygon paths return 0, while ProcessWithPolygon returns the count reached so far.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public static class ProcessRasterHelpers
{
    /// <summary>
    /// The product is taken in long because Width·Height can exceed int. Example: 50000 × 50000 =
    /// 2.5·10⁹.
    /// </summary>
    public static long ProcessFullRaster(ProcessInfo processInfo, IPixelProcessor pixelProcessor)
    {
        var rasterInfo = pixelProcessor.RasterInfo;
        using IProgressBar pb = processInfo.Pbc?.Create("Processing", ProgressStyle.Continuous);

        for (int y = 0; y < rasterInfo.Height; y++)
        {
            for (int x = 0; x < rasterInfo.Width; x++)
            {
                pixelProcessor.ProcessPixel(x, y);
            }

            pb?.SetProgress((double)y / rasterInfo.Height);
            if (processInfo.Canceled)
            {
                return 0;
            }
        }

        return (long)rasterInfo.Height * rasterInfo.Width;
    }
    /// <summary>
    /// The extent is clamped to the raster first, and its Start and End are both inclusive.
    /// </summary>
    public static long ProcessIndexExtent(ProcessInfo processInfo, IPixelProcessor pixelProcessor, Indices.IndexExtent indexExtent)
    {
        var rasterInfo = pixelProcessor.RasterInfo;
        using IProgressBar pb = processInfo.Pbc?.Create("Processing", ProgressStyle.Continuous);

        rasterInfo.ClampIndexExtent(ref indexExtent);

        for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
        {
            for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
            {
                pixelProcessor.ProcessPixel(x, y);
            }

            pb?.SetProgress((y - indexExtent.Start.Y) / (double)indexExtent.Height);
            if (processInfo.Canceled)
            {
                return 0;
            }
        }

        return (long)indexExtent.Height * indexExtent.Width;
    }
    /// <summary>
    /// Each raster pixel is mapped to map coordinates and then to the mask's fractional pixel
    /// position. This lets the mask differ in resolution and extent. The nearest mask value must
    /// equal maskValue exactly, and only processed pixels are counted.
    /// </summary>
    public static long ProcessWithMask(ProcessInfo processInfo, IPixelProcessor pixelProcessor, IBand mask, double maskValue)
    {
        var rasterInfo = pixelProcessor.RasterInfo;
        using IProgressBar pb = processInfo.Pbc?.Create("Processing", ProgressStyle.Continuous);
        long counter = 0;

        using IBandPixels maskPixels = mask.GetPixels();
        var maskRasterInfo = mask.Info;
        for (int y = 0; y < rasterInfo.Height; y++)
        {
            for (int x = 0; x < rasterInfo.Width; x++)
            {
                if (maskPixels.GetNearestNeighbor(
                    maskRasterInfo.MapToDPixelX(rasterInfo.PixelToMapX(x)),
                    maskRasterInfo.MapToDPixelY(rasterInfo.PixelToMapY(y))) == maskValue)
                {
                    pixelProcessor.ProcessPixel(x, y);
                    counter++;
                }
            }

            pb?.SetProgress((double)y / rasterInfo.Height);
            if (processInfo.Canceled)
            {
                return 0;
            }
        }

        return counter;
    }
    /// <summary>
    /// With no polygon, inside mode processes nothing and outside mode processes the whole raster.
    /// stepSize skips rows and columns alike.
    /// </summary>
    public static long ProcessWithPolygon(ProcessInfo processInfo, IPixelProcessor pixelProcessor, DMultiPolygon poly, bool processInside, int stepSize = 1)
    {
        var rasterInfo = pixelProcessor.RasterInfo;
        if (poly is null)
        {
            return processInside ? 0 : ProcessFullRaster(processInfo, pixelProcessor);
        }

        using IProgressBar pb = processInfo.Pbc?.Create("Processing Polygon", ProgressStyle.Continuous);

        Extent ext = poly.Extent;
        int startX = 0;
        int startY = 0;
        int endX = rasterInfo.Width - 1;
        int endY = rasterInfo.Height - 1;
        // Inside mode scans only the pixel range of the polygon's extent, while outside mode scans
        // the whole raster.
        if (processInside)
        {
            rasterInfo.getRelevantPixelRange(ext, out startX, out startY, out endX, out endY);
        }
        if (endX - startX < 0 || endY - startY < 0)
        {
            return 0;
        }

        long counter = 0;
        var VList = new List<double>(2);
        int ptsCount;
        int i;
        bool rasterInside;
        double mapX, mapY;
        for (int Y = startY; Y <= endY; Y += stepSize)
        {
            VList.Clear();
            mapY = rasterInfo.PixelToMapY(Y);
            // Collects the map X positions where this row crosses polygon edges. Sorting them lets
            // the loop below toggle between inside and outside.
            ptsCount = poly.getCutsAtY(ref VList, mapY);
            // In outside mode a row with no crossings is still scanned, because all of it lies
            // outside.
            if (processInside == false || ptsCount > 0)
            {
                VList.Sort();

                if (processInside)
                {
                    // Inside mode narrows the columns to the span between the first and last
                    // crossing, clamped to the raster.
                    startX = rasterInfo.MapToPixelX(VList[0]);
                    endX = rasterInfo.MapToPixelX(VList[ptsCount - 1]);
                    if (startX < 0)
                    {
                        startX = 0;
                    }

                    if (endX >= rasterInfo.Width)
                    {
                        endX = rasterInfo.Width - 1;
                    }
                }

                i = 0;
                rasterInside = false;
                for (int X = startX; X <= endX; X += stepSize)
                {
                    mapX = rasterInfo.PixelToMapX(X);
                    // Even-odd rule: each crossing left of the pixel flips the state. Example:
                    // with crossings [10, 20, 30, 40], x = 15 is inside, 25 outside and 35 inside.
                    // Passing the last crossing forces outside.
                    while (i < ptsCount && VList[i] < mapX)
                    {
                        i++;
                        rasterInside = !rasterInside;
                        if (i == ptsCount)
                        {
                            rasterInside = false;
                        }
                    }

                    if (rasterInside == processInside)
                    {
                        pixelProcessor.ProcessPixel(X, Y);
                        counter++;
                    }
                }
            }

            // Divides by the number of rows in the range, so the first row reports 0.
            pb?.SetProgress((Y - startY) / (double)(endY - startY + 1));
            if (processInfo.Canceled)
            {
                // Cancellation returns the partial count here, unlike the other traversals.
                return counter;
            }
        }

        return counter;
    }

    /// <summary>
    /// Inside mode runs every polygon, and every part of a multi-part polygon, separately with its
    /// own extent. A pixel covered by two parts is therefore processed and counted twice. Outside
    /// mode merges all polygons into one so each pixel is visited once. An empty list processes
    /// nothing inside and the whole raster outside.
    /// </summary>
    public static long ProcessWithPolygons(ProcessInfo processInfo, IPixelProcessor pixelProcessor, IList<DMultiPolygon> polys, bool inside)
    {
        long counter = 0;

        if (inside)
        {
            int sum = polys.Count;
            IProgressBar pb = null;
            if (sum > 0)
            {
                // A combined bar is created only when there is more than one polygon or part.
                if (sum > 1 || polys[0].Polygons.Length > 1)
                {
                    pb = processInfo.Pbc?.Create("Processing Polygons", ProgressStyle.Continuous);
                }
                try
                {
                    double progress = 0;
                    foreach (DMultiPolygon p in polys)
                    {
                        // Polygons with no parts are skipped but still advance the progress.
                        if (p.Polygons.Length == 1)
                        {
                            counter += ProcessWithPolygon(processInfo, pixelProcessor, p, true);
                        }
                        else if (p.Polygons.Length > 1)
                        {
                            foreach (DSinglePolygon sp in p.Polygons)
                            {
                                DMultiPolygon mp = new DMultiPolygon(sp);
                                counter += ProcessWithPolygon(processInfo, pixelProcessor, mp, true);
                                if (processInfo.Canceled)
                                {
                                    return 0;
                                }
                            }
                        }

                        if (processInfo.Canceled)
                        {
                            return 0;
                        }

                        if (pb is not null)
                        {
                            progress++;
                            pb.SetProgress(progress / sum);
                        }
                    }
                }
                finally
                {
                    pb?.Dispose();
                }
            }
        }
        else if (polys.Count == 1)
        {
            foreach (DMultiPolygon p in polys)
            {
                counter += ProcessWithPolygon(processInfo, pixelProcessor, p, false);
            }
        }
        else if (polys.Count > 1)
        {
            DMultiPolygon p = new DMultiPolygon(polys);
            counter += ProcessWithPolygon(processInfo, pixelProcessor, p, false);
        }
        else
        {
            counter += ProcessWithPolygon(processInfo, pixelProcessor, null, false);
        }

        return counter;
    }
}
