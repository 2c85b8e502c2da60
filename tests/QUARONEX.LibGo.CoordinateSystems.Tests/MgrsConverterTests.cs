using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems.Tests;

// MGRS readout and "go to MGRS" of the coordinate tools. Expected strings: UTM/UPS coordinates from
// PROJ (cs2cs, WGS84), lettered by hand after the MGRS definition; 18SUJ... is the documented
// MGRS/USNG square of the Washington Monument.
public class MgrsConverterTests
{
    [Theory]
    [InlineData(-77.0352, 38.8895, "18SUJ2348606483")]  // UTM north, even zone
    [InlineData(-43.1729, -22.9068, "23KPQ8739465634")] // UTM south, odd zone
    [InlineData(-60.0, 86.0, "YUE1525277865")]          // UPS north
    public void Mgrs_ForwardAndBack(double lon, double lat, string expected)
    {
        Assert.True(MgrsConverter.TryConvertToMgrs(new DVector2(lon, lat), 5, out string mgrs));
        Assert.Equal(expected, mgrs);

        Assert.True(MgrsConverter.TryConvertFromMgrs(mgrs, out DVector2 back));
        Assert.Equal(lon, back.X, 4);
        Assert.Equal(lat, back.Y, 4);
    }

    [Fact]
    public void Mgrs_BadInputFails()
    {
        // "I" is never a 100 km square letter.
        Assert.False(MgrsConverter.TryConvertFromMgrs("18SIJ2348606483", out DVector2 point));
        Assert.Equal(default, point);
    }
}
