/*
 * Gathers paired pixel samples from a raster item and a reference item over one extent and passes
 * them to a calibration object, which then processes them. When the extent holds more than
 * sampleCount pixels, it picks a coarser pyramid level and a grid step to thin the sampling. It
 * then reads a matching level of the reference. Each sampled pixel is mapped through map
 * coordinates, reprojected when needed, into the reference raster. A sample is added only when
 * every calibrated band in both rasters holds data. Cancellation returns early and skips
 * ProcessSamples.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public static class VirtualRasterItemRadiometricCalibrationHelper
    {
        public static void RadiometricCalibration(ProcessInfo processInfo, VirtualRasterItem rasterItem, VirtualRasterItem referenceItem,
                                                  IRadiometricCalibrations calibrations, Extent extent, int sampleCount = 500000)
        {
            using (var pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous))
            {
                using (var usage1 = rasterItem.GetRasterUsage())
                {
                    using (var usage2 = referenceItem.GetRasterUsage())
                    {
                        // When no transform is needed or possible this is used as null, and map
                        // coordinates then pass to the reference unchanged.
                        ICoordTransform t = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(rasterItem.RasterInfo.SpatRef, referenceItem.RasterInfo.SpatRef);

                        int level = 0;
                        int griding = 1;

                        // Pixel count of the extent at full resolution, which drives the choice of
                        // level and grid step.
                        long count = rasterItem.RasterInfo.getIndexExtent(extent).TotalNumber;
                        if (count > sampleCount)
                        {
                            // This is the fraction of the full raster that the extent covers, so
                            // overallSamples is the whole-raster pixel count at which the extent
                            // would hold sampleCount pixels. Example: a 10000×10000 raster and a
                            // 4,000,000-pixel extent give 0.04 and 12,500,000.
                            double invCountPerPattern = count / ((double)rasterItem.RasterInfo.Width * rasterItem.RasterInfo.Height);
                            double overallSamples = sampleCount / invCountPerPattern;

                            level = usage1.Resource.GetSuggestedLevelForPixelCount((long)overallSamples);
                            if (!usage1.Resource.HasPyramids)
                                level = 0;

                            // Shifting by 2·level divides the extent's pixel count by 4 per level,
                            // and the step is the square root of how many times that still exceeds
                            // sampleCount, with a minimum of 1. Example: 4,000,000 pixels at level
                            // 1 gives 1,000,000 / 500,000 = 2, sqrt ≈ 1.41, so the step is 1.
                            griding = (int)Math.Max(Math.Floor(Math.Sqrt(((double)(count >> (2 * level)) / sampleCount))), 1d);
                            // now add some extra factor:
                            if (level > 1)
                            {
                                // Dropping 2 levels multiplies the pixel count by 16, and a step 4
                                // times larger divides the visited pixels by 16, so the sample
                                // count stays about the same on a finer level. Dropping 1 level
                                // pairs with doubling the step in the same way.
                                level -= 2;
                                griding *= 4;
                            }
                            else if (level > 0)
                            {
                                level -= 1;
                                griding *= 2;
                            }
                            // end of adding extra factor
                        }
                        DataRaster levelRaster = usage1.Resource.GetLevelRaster(level);
                        // The reference level is chosen to match the extent and size of the chosen
                        // source level, through the transform, and is capped at its deepest level.
                        DataRaster level2Raster = usage2.Resource.GetLevelRaster(Math.Min(usage2.Resource.MaxLevel, usage2.Resource.GetSuggestedLevel(levelRaster.Extent, levelRaster.Size, t)));

                        // Without a declared no-data value, 0 is treated as no-data, so genuine
                        // zero pixels are skipped as well.
                        double noDataVal = levelRaster.HasNoDataVal ? levelRaster.DoubleNoDataValue : 0d;
                        double noDataVal2 = level2Raster.HasNoDataVal ? level2Raster.DoubleNoDataValue : 0d;

                        using (var noDataPixels = levelRaster.GetPixels())
                        {
                            using (var noDataPixels2 = level2Raster.GetPixels())
                            {
                                IndexExtent rect = levelRaster.getRelevantPixelRange(extent);
                                if (!rect.isEmpty)
                                {
                                    double[] vals = new double[calibrations.BandCount];
                                    double[] vals2 = new double[calibrations.BandCount];
                                    // Rect bounds are inclusive. Stepping by griding in both axes
                                    // visits about one pixel in griding².
                                    for (int y = rect.Start.Y; y <= rect.End.Y; y += griding)
                                    {
                                        for (int x = rect.Start.X; x <= rect.End.X; x += griding)
                                        {
                                            bool valid = true;
                                            for (int i = 0; i < calibrations.BandCount; i++)
                                            {
                                                double val = noDataPixels[i].GetDouble(x, y);
                                                // One no-data band invalidates the whole pixel, so
                                                // the value arrays are only ever passed complete.
                                                if (val == noDataVal)
                                                {
                                                    valid = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    vals[i] = val;
                                                }
                                            }
                                            if (valid)
                                            {
                                                DVector2 dest2 = levelRaster.PixelToMap(x, y);
                                                if (t != null)
                                                    dest2 = t.Transform(dest2);
                                                Indices.Index2 ind = level2Raster.MapToPixel(dest2);
                                                if (level2Raster.IsInside(ind.X, ind.Y))
                                                {
                                                    for (int i = 0; i < calibrations.BandCount; i++)
                                                    {
                                                        double val = noDataPixels2[i].GetDouble(ind.X, ind.Y);
                                                        if (val == noDataVal2)
                                                        {
                                                            valid = false;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            // Only the reference values are adjusted, so the
                                                            // source and the adjusted reference are what get
                                                            // paired.
                                                            if (referenceItem.ValueAdjustments != null)
                                                                val = referenceItem.ValueAdjustments.AdjustValue(i, val);
                                                            vals2[i] = val;
                                                        }
                                                    }
                                                    if (valid)
                                                    {
                                                        calibrations.AddSample(vals, vals2);
                                                    }
                                                }
                                            }
                                        }

                                        // Checked once per row. Returning here leaves the samples
                                        // unprocessed. Progress is the fraction of rows done.
                                        if (processInfo.Canceled)
                                            return;
                                        if (pb != null)
                                            pb.SetProgress((y - rect.Start.Y) / (double)rect.Height);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Marquee))
            {
                // This runs only after sampling has completed without cancellation.
                calibrations.ProcessSamples(processInfo, 0.5);
            }
        }
    }
}
