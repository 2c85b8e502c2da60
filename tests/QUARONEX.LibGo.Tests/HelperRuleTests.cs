using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

// Rules that raster writing and output naming rest on.
public class HelperRuleTests
{
    // Pixel values written to integer bands: midpoints away from zero, out-of-range values
    // saturate at the band type's limits.
    [Fact]
    public void Round_MidpointsAwayFromZeroAndSaturates()
    {
        Assert.Equal(3, Round.Int(2.5));
        Assert.Equal(-3, Round.Int(-2.5));
        Assert.Equal((byte)255, Round.Byte(300.2));
        Assert.Equal((byte)0, Round.Byte(-3.0));
        Assert.Equal(0, Round.BiggerInt(-0.5));
    }

    // Output files named after layers (export, pack and go): invalid characters become '_',
    // and a taken name is numbered on.
    [Fact]
    public void FileNames_CleanedFromLayerNameAndNumberedWhenTaken()
    {
        Assert.Equal("Roads_North_ A", "Roads/North: A".CleanFileName());
        Assert.Equal("Roads_North__A", FileHelpers.CleanFileName("Roads/North: A", true));

        string name = "report";
        MiscHelpers.nextName(ref name, 2);
        Assert.Equal("report_2", name);
        MiscHelpers.nextName(ref name, 2);
        Assert.Equal("report_3", name);
    }

    // 1D inverse-distance lines weigh cell d by 1/|d|, 1/d² and 1/d⁴ (after the centre's 4), as their 2D kernels do.
    [Fact]
    public void FilterLines_InverseDistanceWeightsFollowTheirPower()
    {
        foreach (var (type, power) in new[] { (DataFilter.FilterType.InverseDist, 1), (DataFilter.FilterType.InvDistSquared, 2), (DataFilter.FilterType.InvDistQuad, 4) })
        {
            float[] line = DataFilter.createFilterLine(type, 5);
            double[] lineDouble = DataFilter.createFilterLineDouble(type, 5);
            Assert.Equal(Math.Pow(2, power), line[3] / line[4], 4);
            Assert.Equal(Math.Pow(2, power), lineDouble[3] / lineDouble[4], 9);
        }
    }
}
