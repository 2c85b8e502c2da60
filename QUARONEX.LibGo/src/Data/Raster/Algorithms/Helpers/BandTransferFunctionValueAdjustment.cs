/*
 * Rescales a band's values by running them through a BandTransferFunction and stretching its
 * output from Min to Max. It also derives matching statistics for the adjusted band. When a
 * histogram is present, AdjustStats rebuilds the mean, the standard deviation and a new histogram
 * from the source bins. Otherwise it maps the mean through the function and keeps the standard
 * deviation.
 */
using System;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public readonly struct BandTransferFunctionValueAdjustment : IValueAdjustment, IXmlExportable
{
    public readonly double Max;
    public readonly double Min;
    public readonly BandTransferFunction BandTransferFunction;

    public BandTransferFunctionValueAdjustment(BandTransferFunction bandTransferFunction, double max, double min = 0)
    {
        this.Max = max;
        this.Min = min;
        this.BandTransferFunction = bandTransferFunction;
    }

    /// <summary>
    /// For a curve output of 0.5 with Min 0 and Max 255, returns 0.5 * 255 + 0 = 127.5.
    /// </summary>
    public double AdjustValue(double v)
    {
        return (this.BandTransferFunction.Transfer(v) * (Max - Min)) + Min;
    }

    public BandStats AdjustStats(BandStats bandStats)
    {
        return AdjustStats(bandStats, null);
    }

    /// <summary>
    /// excludeBins lists source bin indices to ignore; a binCount of -1 gives the new histogram as
    /// many bins as the source one.
    /// </summary>
    public BandStats AdjustStats(BandStats bandStats, UniqueList<int> excludeBins, int binCount = -1)
    {
        double minVal = this.AdjustValue(bandStats.min);
        double maxVal = this.AdjustValue(bandStats.max);
        double mean = this.AdjustValue(bandStats.mean);
        double stdDev = bandStats.stdDev;
        Histogram resHist = null;

        Histogram hist = bandStats.hist;
        if (hist != null)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;
            mean = 0;
            double meanSum = 0;
            double stdDevSum = 0;
            ulong count = 0;

            if (binCount == -1)
            {
                binCount = hist.BinCount;
            }

            // The new histogram covers Min to Max in equal-width bins; 0 to 255 with 256 bins
            // gives a width of about 0.996.
            resHist = new FixedBinWidthHistogram(this.Min, (Max - Min) / binCount, BinArray.Create(binCount, BinArrayType.ULong));

            for (int i = 0; i < hist.BinCount; i++)
            {
                if (excludeBins != null && excludeBins.Contains(i))
                {
                    continue;
                }

                var cnt = hist.GetCount(i);

                if (cnt > 0)
                {
                    hist.GetBinBorder(i, out double min, out double max);

                    // Each bin is represented by its center, so the results are approximate to
                    // within a bin width.
                    double val = (min + max) / 2;

                    val = this.AdjustValue(val);

                    if (maxVal < val)
                    {
                        maxVal = val;
                    }

                    if (minVal > val)
                    {
                        minVal = val;
                    }

                    meanSum += val * cnt;
                    // Weighted sums of values and of squared values give the variance below as the
                    // mean of squares minus the squared mean.
                    stdDevSum += val * val * cnt;
                    count += cnt;

                    resHist.AddToIdx(resHist.GetBinIdx(val), cnt);
                }
            }

            // If every bin is empty or excluded, count stays 0 and the mean becomes NaN.
            mean = meanSum / count;
            stdDev = MiscHelpers.SqrtSafe((stdDevSum / count) - (mean * mean));
        }

        // The returned min and max are the source min and max passed through AdjustValue; the
        // no-data count and the approximation flag carry over unchanged.
        return new BandStats(
                    bandStats.noDataValCntIsAccurate, bandStats.noDataValCnt,
                    this.AdjustValue(bandStats.min), this.AdjustValue(bandStats.max),
                    mean, stdDev, bandStats.isApprox)
        {
            hist = resHist,
        };
    }

    /// <summary>
    /// Signals that AdjustStats gives its fuller result when the stats carry a histogram.
    /// </summary>
    public bool AdjustStatsNeedsHistogram => true;

    public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        // This adjustment cannot be written to XML; exporting it throws.
        throw new NotSupportedException();
    }
}
