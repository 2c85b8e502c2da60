/*
 * Checks the numeric estimators. It covers an affine fit from tie points mapped by a known affine
 * transform, and rejection of too few points by both the estimator and ThinPlateSpline. It also
 * checks that a thin plate spline built from samples of a plane returns that plane.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class EstimationTests
{
    /// <summary>
    /// Four corners of a 100 square plus one inner point is more than the three points an affine
    /// fit needs, so the least-squares fit is exact.
    /// </summary>
    private static readonly DVector2[] From = [new(0, 0), new(100, 0), new(0, 100), new(100, 100), new(50, 30)];

    // x' = 10 + 2x - 0.5y, y' = -5 + 0.3x + 1.5y
    private static DVector2 Affine(DVector2 p) => new(10 + 2 * p.X - 0.5 * p.Y, -5 + 0.3 * p.X + 1.5 * p.Y);

    [Fact]
    public void EstimatesAffineFromTiePoints()
    {
        // Registers the Numerics implementation behind the static Calculate.
        EstimateTransformationParameters.Initialize(new NumericsEstimateTransformationParameters());
        EstimateTransformationParameters.Calculate(From, From.Select(Affine).ToArray(), PointCoordTansformType.Affine, out var xp, out var yp);

        // Parameters come in the order constant, x factor, y factor. Rounding to 9 decimals
        // absorbs floating-point error.
        Assert.Equal([10, 2, -0.5], xp.Select(v => Math.Round(v, 9)));
        Assert.Equal([-5, 0.3, 1.5], yp.Select(v => Math.Round(v, 9)));
    }

    [Fact]
    public void TooFewPointsAreRejected()
    {
        var two = From.Take(2).ToArray();
        // Two points cannot fix three parameters per axis, so both the affine estimator and the
        // spline must refuse them.
        Assert.ThrowsAny<Exception>(() => new NumericsEstimateTransformationParameters().Calculate(two, two.Select(Affine).ToArray(), PointCoordTansformType.Affine, out _, out _));
        Assert.Throws<ArgumentException>(() => new ThinPlateSpline(two.Select(p => new DVector3(p, 1)).ToArray()));
    }

    [Fact]
    public void ThinPlateSplineHitsSamplesAndReproducesAPlane()
    {
        // Values of the plane z = 3 + 0.1x - 0.2y, which a thin plate spline reproduces everywhere.
        var spline = new ThinPlateSplineInterpolationFactory().CreateThinPlateSplineInterpolation(
            From.Select(p => new DVector3(p, 3 + 0.1 * p.X - 0.2 * p.Y)).ToArray());

        Assert.True(spline.TryGetInterpolated(50, 30, out double atSample));
        // At (50, 30): 3 + 0.1·50 − 0.2·30 = 2, the sample's own value.
        Assert.Equal(3 + 5 - 6, atSample, 1e-9);
        spline.TryGetInterpolated(20, 70, out double between);
        // (20, 70) is not a sample; the plane gives 3 + 2 − 14 = −9 there. The bool result is not
        // checked here.
        Assert.Equal(3 + 2 - 14, between, 1e-9);
    }
}
