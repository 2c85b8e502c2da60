/*
 * Applies a morphological closing, in place, to the pixels equal to a border value. A first pass
 * marks, in a temporary byte raster, each pixel whose (2*size+1) square window holds the border
 * value. A second pass sets to the border value each other pixel whose whole window is marked. The
 * second pass reads neighbours only from the buffer, so pixels it changes cannot cause further
 * changes in the same call. The return value is the number of pixels changed.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Raster;
    using System;

    /// <summary>
    /// Erodes every region of borderValue outward by size pixels, a square morphological dilation
    /// of the border value done in two passes.
    /// </summary>
    public static class ValueBorderErosion
    {
        /// <summary>
        /// val overrides the band's no-data value as the border value. If the chosen value is NaN,
        /// no pixel matches it, since NaN == NaN is false.
        /// </summary>
        public static long Erode(IBandPixels raster, double? val, int size, IBandPixels mask = null, double maskValue = 0.0, IBandPixels error = null, double errorValue = 0.0)
        {
            double borderValue = raster.Info.DoubleNoDataValue;
            if (val.HasValue)
            {
                borderValue = val.Value;
            }
            // Temporary one-band byte raster marking pixels that have borderValue within the
            // (2*size+1) square window.
            using (DataRaster bufferRaster = RasterCreator.CreateRaster(null, new RasterInformation(raster.Info, RasterPixelType.PT_UCHAR, new double?(0.0), 1)))
            {
                using (IBandPixels bufferPixels = bufferRaster[0].GetPixels())
                {
                    for (int i = 0; i < bufferRaster.Height; i++)
                    {
                        for (int j = 0; j < bufferRaster.Width; j++)
                        {
                            bool hasBorderNeighbour = false;
                            // Windows are clipped at the raster edges, so a pixel near an edge is
                            // judged on fewer neighbours. The breaks stop the scan at the first
                            // border pixel found.
                            for (int k = Math.Max(0, i - size); k < Math.Min(bufferRaster.Height, (i + size) + 1); k++)
                            {
                                for (int m = Math.Max(0, j - size); m < Math.Min(bufferRaster.Width, (j + size) + 1); m++)
                                {
                                    if (raster.GetDouble(m, k) == borderValue)
                                    {
                                        hasBorderNeighbour = true;
                                        break;
                                    }
                                }
                                if (hasBorderNeighbour)
                                {
                                    break;
                                }
                            }
                            if (hasBorderNeighbour)
                            {
                                // Pixels that are never set here must read as 0 in the second
                                // pass, which treats 0 as unmarked.
                                bufferPixels.SetByte(j, i, 1);
                            }
                        }
                    }
                    long count = 0L;
                    for (int y = 0; y < bufferRaster.Height; y++)
                    {
                        for (int x = 0; x < bufferRaster.Width; x++)
                        {
                            // A non-border pixel is changed only when every marked neighbour in
                            // its window is 1; any unmarked neighbour keeps it. Returns the number
                            // of pixels changed.
                            if (raster.GetDouble(x, y) != borderValue)
                            {
                                bool hasUnmarkedNeighbour = false;
                                // With size 0 the window is the pixel itself, which is unmarked
                                // for any non-border pixel, so nothing changes and 0 is returned.
                                for (int ny = Math.Max(0, y - size); ny < Math.Min(bufferRaster.Height, (y + size) + 1); ny++)
                                {
                                    for (int nx = Math.Max(0, x - size); nx < Math.Min(bufferRaster.Width, (x + size) + 1); nx++)
                                    {
                                        // E.g. with size 1, a lone non-border pixel ringed by
                                        // border pixels has every 3x3 neighbour marked, so it is
                                        // changed. The centre of a 5x5 non-border block ringed by
                                        // border keeps its value, because its neighbours' windows
                                        // stay inside the block and are unmarked.
                                        if (bufferPixels.GetByte(nx, ny) == 0)
                                        {
                                            hasUnmarkedNeighbour = true;
                                            break;
                                        }
                                    }
                                    if (hasUnmarkedNeighbour)
                                    {
                                        break;
                                    }
                                }
                                if (!hasUnmarkedNeighbour)
                                {
                                    count++;
                                    raster.SetDouble(x, y, borderValue);
                                    // The optional mask and error rasters receive their values at
                                    // the same positions and must cover the same extent.
                                    if (mask != null)
                                    {
                                        mask.SetDouble(x, y, maskValue);
                                    }
                                    if (error != null)
                                    {
                                        error.SetDouble(x, y, errorValue);
                                    }
                                }
                            }
                        }
                    }
                    return count;
                }
            }
        }
    }
}
