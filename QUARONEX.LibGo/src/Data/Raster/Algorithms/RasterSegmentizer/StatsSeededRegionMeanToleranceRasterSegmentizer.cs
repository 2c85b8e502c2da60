/*
 * Grows regions from seeds picked with the help of a mask raster and per-mask statistics. A seed
 * must be unassigned and valid, and its map position must land on a positive mask value that has
 * an entry in polyStats. Its value must also be within seedtolerance of that entry's mean minus
 * stdDev. Growth accepts an unassigned valid neighbour whose value lies strictly between the
 * running region mean plus growmin and plus growmax, and which differs from the current pixel by
 * less than neighTol. For each region index, the count of added pixels, the count landing on
 * positive mask values and the final mean are kept in the public dictionaries.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using SimpleStats = QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms.SimpleStats;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    /// <summary>
    /// seed regions need to be separated by at least 1 cell.
    /// </summary>
    public class StatsSeededRegionMeanToleranceRasterSegmentizer : IRasterSegmentizer
    {
        private readonly IBandPixels band;
        private readonly IBandPixels mMask;

        private readonly RasterInformation bandInfo;
        private readonly RasterInformation mMaskInfo;

        /// <summary>
        /// Keyed by mask value; a mask value with no entry here never yields a seed.
        /// </summary>
        private readonly Dictionary<int, SimpleStats> polyStats;

        /// <summary>
        /// Uses Dictionary.Add when a seed is accepted, so each region index may be seeded only
        /// once per instance.
        /// </summary>
        public Dictionary<int, int> count = new Dictionary<int, int>();
        public Dictionary<int, int> inSeedMaskCount = new Dictionary<int, int>();
        public Dictionary<int, double> Means = new Dictionary<int, double>();

        /// <summary>
        /// Set to null at every seed attempt on a valid pixel, and left holding the matched stats
        /// when a seed is accepted.
        /// </summary>
        private SimpleStats stats;

        private readonly double seedtolerance;
        private readonly double growmin;
        private readonly double growmax;
        private readonly double neighTol;

        private readonly int maxRegionSize;

        /// <summary>
        /// A single running mean and region index, so only one region can be grown at a time.
        /// </summary>
        private double mean;
        private int regionIdx;

        public StatsSeededRegionMeanToleranceRasterSegmentizer(IBandPixels band, IBandPixels mMask, Dictionary<int, SimpleStats> polyStats, double seedtolerance, double growmin, double growmax, double neighTol, int maxRegionSize)
        {
            this.band = band;
            this.seedtolerance = seedtolerance;
            this.growmin = growmin;
            this.growmax = growmax;
            this.neighTol = neighTol;
            this.mMask = mMask;
            this.polyStats = polyStats;
            this.maxRegionSize = maxRegionSize;
            mean = 0d;

            bandInfo = band.Info;
            mMaskInfo = mMask.Info;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            if (oldRegion == 0 && band.IsValidValue(x, y))
            {
                this.regionIdx = regionIdx;
                // The band pixel is converted through map coordinates because the mask can have a
                // different grid from the band.
                var p = bandInfo.PixelToMap(x, y);
                var mMaskCoord = mMaskInfo.MapToPixel(p);
                stats = null;
                if (mMask.TryGetInt(mMaskCoord, out var maskVal) && maskVal > 0 && polyStats.TryGetValue(maskVal, out stats))
                {
                    double val = band.GetDouble(x, y);
                    // For example, mean 10 and stdDev 2 with seedtolerance 1 accept seed values
                    // strictly between 7 and 9.
                    if (Math.Abs((stats.mean - stats.stdDev) - val) < seedtolerance)
                    {
                        // The seed lies on the mask, so both counters start at 1 and the region
                        // mean starts at the seed value.
                        mean = val;
                        count.Add(regionIdx, 1);
                        inSeedMaskCount.Add(regionIdx, 1);
                        return true;
                    }
                }
            }
            return false;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion == 0 && band.IsValidValue(nX, nY))
            {
                // The check happens before adding, so a region can reach maxRegionSize plus one
                // pixels.
                if (count[regionIdx] <= maxRegionSize)
                {
                    double nVal = band.GetDouble(nX, nY);
                    double cVal = band.GetDouble(cX, cY);
                    // For example, mean 8 with growmin -1 and growmax 3 allows values strictly
                    // between 7 and 11. With neighTol 0.5 and a current value of 8.2, the
                    // neighbour must also lie strictly between 7.7 and 8.7.
                    bool tryAdd = nVal > (mean + growmin) && nVal < (mean + growmax) && Math.Abs(cVal - nVal) < neighTol;
                    if (tryAdd)
                    {
                        // Incremental mean. For example, mean 8 over 2 pixels plus a value of 11
                        // gives (16 + 11) / 3 = 9.
                        mean = (mean * count[regionIdx] + nVal) / (count[regionIdx] + 1);
                        count[regionIdx]++;
                        var p = bandInfo.PixelToMap(nX, nY);
                        var mMaskCoord = mMaskInfo.MapToPixel(p);
                        // Counts added pixels whose map position falls on a positive mask value,
                        // whether or not that value has statistics.
                        if (mMask.TryGetInt(mMaskCoord.X, mMaskCoord.Y, out int maskVal) && maskVal > 0)
                        {
                            inSeedMaskCount[regionIdx]++;
                        }
                    }
                    return tryAdd;
                }
            }
            return false;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            // Records the region's final running mean; a repeated region index would make
            // Dictionary.Add throw.
            Means.Add(regionIdx, mean);
            keepRegion = true;
        }
    }
}
