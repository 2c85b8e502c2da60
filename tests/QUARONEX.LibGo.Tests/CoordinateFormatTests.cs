/*
 * Tests how DegreeMinute splits signed decimal degrees into a sign, whole absolute degrees and
 * minutes.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Tests;

// Coordinate display (degrees and minutes) in the viewer's coordinate readout.
public class CoordinateFormatTests
{
    [Fact]
    public void DegreeMinute_SplitsSignedDecimalDegrees()
    {
        // For -12.5 the sign is -1 and the whole degrees are 12, and the 0.5 left over times 60
        // gives 30 minutes. Degrees keeps the sign in its text.
        var dm = new DegreeMinute(-12.5);
        Assert.Equal(-1, dm.Sign);
        Assert.Equal(12, dm.AbsDegrees);
        Assert.Equal(30.0, dm.Minutes, 9);
        Assert.Equal("-12", dm.Degrees);
    }

    [Fact]
    public void DegreeMinute_RoundingCarriesIntoWholeDegree()
    {
        // Here 0.99999999 degrees is 59.9999994 minutes, which rounding brings to 60, so it
        // carries into 11 degrees and 0 minutes.
        var dm = new DegreeMinute(10.99999999, 3);
        Assert.Equal(11, dm.AbsDegrees);
        Assert.Equal(0.0, dm.Minutes, 9);
    }
}
