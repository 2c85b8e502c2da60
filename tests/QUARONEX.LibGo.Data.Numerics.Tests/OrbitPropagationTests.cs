using QUARONEX.LibGo.Data.Numerics.SatOrbProp;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class OrbitPropagationTests
{
    // Near-earth test case of Spacetrack Report No. 3 (SGP4).
    private static readonly TleEntry Tle = new("88888",
        "1 88888U          80275.98708465  .00073094  13844-3  66816-4 0    8",
        "2 88888  72.8435 115.9689 0086731  52.6988 110.5714 16.05824518  105");

    [Fact]
    public void PropagatesTleToReportValues()
    {
        var epoch = Tle.CreateOrbit().EpochTimeJulian;
        var state = Tle.GetPropagator().ComputeOrbitalState(new TimeJulian(epoch.JulianDays + 360.0 / 1440.0));

        // Report values at 360 minutes after epoch, in km and km/s.
        Assert.Equal(2456.107, state.Position.X / 1000, 0.01);
        Assert.Equal(-6071.939, state.Position.Y / 1000, 0.01);
        Assert.Equal(1222.897, state.Position.Z / 1000, 0.01);
        Assert.Equal(2.67939, state.Velocity.X / 1000, 0.0001);
        Assert.Equal(-0.44829, state.Velocity.Y / 1000, 0.0001);
        Assert.Equal(-7.22879, state.Velocity.Z / 1000, 0.0001);
    }

    [Fact]
    public void PropagatesDeepSpaceTleToReportValues()
    {
        // Deep-space test case of Spacetrack Report No. 3 (period about 10.5 hours), taken by SDP4.
        var deep = new TleEntry("11801",
            "1 11801U          80230.29629788  .01431103  00000-0  14311-1       8",
            "2 11801  46.7916 230.4354 7318036  47.4722  10.4117  2.28537848     6");
        Assert.True(deep.CreateOrbit().ElementSet.isDeep());
        Assert.False(Tle.CreateOrbit().ElementSet.isDeep());

        var epoch = deep.CreateOrbit().EpochTimeJulian;
        var state = deep.GetPropagator().ComputeOrbitalState(new TimeJulian(epoch.JulianDays + 360.0 / 1440.0));

        // Report values at 360 minutes after epoch, in km and km/s.
        Assert.Equal(-3305.22537, state.Position.X / 1000, 0.01);
        Assert.Equal(32410.86328, state.Position.Y / 1000, 0.01);
        Assert.Equal(-24697.17696, state.Position.Z / 1000, 0.01);
        Assert.Equal(-1.30113538, state.Velocity.X / 1000, 0.0001);
        Assert.Equal(-1.15131518, state.Velocity.Y / 1000, 0.0001);
        Assert.Equal(-0.28333528, state.Velocity.Z / 1000, 0.0001);
    }

    [Fact]
    public void GeostationarySatelliteStaysOverItsStation()
    {
        // Period of one sidereal day: SDP4 with the synchronous resonance terms.
        var geo = new TleEntry("GEO",
            "1 28626U 05008A   08210.50000000 -.00000100  00000-0  10000-3 0  9995",
            "2 28626   0.0500 100.0000 0002000  50.0000 210.0000  1.00272000 12340");
        var propagator = geo.GetPropagator();
        var satellite = new SatelliteInformation { Name = "GEO", MaxOffNadirAngle = 45 };
        var day = new SimulationParameters(geo.CreateOrbit().EpochTimeJulian, 25, 3600);

        var first = SatelliteOrbitPropagation.GenerateSopPoints(ProcessInfo.NoDialog, propagator, satellite,
            day with { stepCount = 1 }, new ObserverPosition(new DVector3(0, 0, 0)), null, null).Single();
        var below = new ObserverPosition(new DVector3(first.Position.X, first.Position.Y, 0));
        var opposite = new ObserverPosition(new DVector3(first.Position.X + 180, 0, 0));

        // Seen from the ground below, the satellite stays near the zenith all day; from the far
        // side of the earth it never rises.
        Assert.All(SatelliteOrbitPropagation.GenerateSopPoints(ProcessInfo.NoDialog, propagator, satellite, day, below, null, null),
            p => Assert.InRange(p.TargetElevation, 85, 90));
        Assert.All(SatelliteOrbitPropagation.GenerateSopPoints(ProcessInfo.NoDialog, propagator, satellite, day, opposite, null, null),
            p => Assert.True(p.TargetElevation < 0));
    }
}
