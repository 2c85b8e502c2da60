using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// Histograms of 64-bit integer rasters whose values pass the 32-bit range.
public class HistogramTests
{
    // 0 to ten billion gives bins 2^25 wide; five billion belongs in bin 149, not the last one.
    [Fact]
    public void LongAndULongHistograms_BinValuesAboveInt32Range()
    {
        var minMax = new MinMax(0, 10_000_000_000);

        var longHist = new LongHistogram(minMax, BinArrayType.UInt);
        longHist.AddValueSafe(5_000_000_000L);
        Assert.Equal(1UL, longHist.GetCount(149));

        var ulongHist = new ULongHistogram(minMax, BinArrayType.UInt);
        ulongHist.AddValueSafe(5_000_000_000UL);
        Assert.Equal(1UL, ulongHist.GetCount(149));
    }
}
