using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;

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
}
