/*
 * Computes, for one row Y of the search grid and every column in xRange, the absolute normalized
 * cross-correlation between a fixed master template and the slave window at that offset. The
 * result goes into an output grid that is a.searchsizex wide. A first pass over the window counts
 * slave NoData pixels and sums the valid ones to get the slave mean. If the NoData share exceeds
 * a.maxNoData, the score stays 0. A second pass accumulates covariance and both variances, using
 * only pixel pairs where neither side is NoData.
 */
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Indices;


namespace QUARONEX.LibGo.Processing.Correlator
{
    public static class CorrelateKernel
    {
        public static unsafe void correlate(IndexStartEnd xRange, int Y, float* masterpixelarray, float* slavepixelarray, float* output, in CorrelateKernelArgs a)
        {
            // process each pixel
            int filterSize = a.filterSize; // should be odd
            // Pixels in the square window, e.g. filterSize 5 gives 25; this is the denominator of
            // the NoData share.
            int realFilterSize = filterSize * filterSize;
            for (int X = xRange.Start; X <= xRange.End; X++)
            {
                float stemp;
                float AC = 0f;
                float pm = 0f;
                float slavesquare = 0f;
                float slavemean = 0f;
                int filterPixCount = 0;
                for (int i = 0; i < filterSize; i++)
                {
                    for (int j = 0; j < filterSize; j++) { // go over each Pixel in the slave filter

                        // Get Value at that Position
                        stemp = slavepixelarray[X + j + a.slaveoffsetx + (Y + i + a.slaveoffsety) * a.slavewidth];

                        // count to pixels that are with NoData

                        if (stemp == a.slaveNoDataValue)
                            filterPixCount++;
                        else
                            slavemean += stemp;
                    }
                }
                float output_v = 0f;
                // Example: 25 pixels with 5 NoData gives 0.2, which is compared against
                // a.maxNoData; positions above the limit keep output 0.
                if (((float)filterPixCount / realFilterSize) <= a.maxNoData)
                {
                    // Divides by the valid slave count only, so NoData pixels do not pull the mean
                    // down.
                    slavemean /= (realFilterSize - filterPixCount); // mean of the filterpartition

                    float pmtemp;
                    for (int i = 0; i < filterSize; i++)
                    {
                        for (int j = 0; j < filterSize; j++)
                        { // go over each Pixel in the slave filter

                            // Get Value at that Position
                            stemp = slavepixelarray[X + j + a.slaveoffsetx + (Y + i + a.slaveoffsety) * a.slavewidth];
                            // The master index has no X or Y term, so the same template region is
                            // compared against every search position.
                            pmtemp = masterpixelarray[j + a.masteroffsetx + (i + a.masteroffsety) * a.masterwidth];

                            if (stemp != a.slaveNoDataValue && pmtemp != a.masterNoDataValue)
                            {
                                // Master deviations use the mean supplied in a.filterMean rather
                                // than one recomputed here.
                                AC += (pmtemp - a.filterMean) * (stemp - slavemean);
                                pm += (pmtemp - a.filterMean) * (pmtemp - a.filterMean);
                                slavesquare += (stemp - slavemean) * (stemp - slavemean);
                            }
                        }
                    }


                    float resulttemp = pm * slavesquare;

                    // The product is 0 when either window is constant over the valid pairs;
                    // skipping the division then leaves the score at 0.
                    if (resulttemp != 0)
                    {
                        // The absolute value makes inverse correlation score as high as direct
                        // correlation.
                        output_v = KernelHelpers.fabs(AC / KernelHelpers.sqrt(resulttemp));
                    }
                }


                // Each call writes only row Y of the grid, one cell per X in xRange.
                output[X + Y * a.searchsizex] = output_v;
            }
        }

    }
}
