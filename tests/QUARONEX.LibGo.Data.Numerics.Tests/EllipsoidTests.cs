using MathNet.Numerics.LinearAlgebra;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class EllipsoidTests
{
    // An ellipsoid with semi-axes 5, 3 and 2, turned 30° about z and 40° about x, centred at (10, 20, 30).
    private static readonly Vector<double> Center = Vector<double>.Build.Dense([10, 20, 30]);
    private static readonly double[] Axes = [5, 3, 2];
    private static readonly Matrix<double> Rotation =
        Matrix<double>.Build.DenseOfArray(new[,] { { 1, 0, 0 }, { 0, Math.Cos(0.7), -Math.Sin(0.7) }, { 0, Math.Sin(0.7), Math.Cos(0.7) } })
        * Matrix<double>.Build.DenseOfArray(new[,] { { Math.Cos(0.5), -Math.Sin(0.5), 0 }, { Math.Sin(0.5), Math.Cos(0.5), 0 }, { 0, 0, 1 } });

    // 1 on the surface, in the ellipsoid's own frame.
    private static double Level(Vector<double> p)
    {
        var q = Rotation.Transpose() * (p - Center);
        return Enumerable.Range(0, 3).Sum(i => q[i] * q[i] / (Axes[i] * Axes[i]));
    }

    [Fact]
    public void FittedOffsetRotatedEllipsoidHasItsAxesAndRayHits()
    {
        var points = new List<Vector<double>>();
        for (int i = 0; i < 8; i++)
            for (int j = 1; j < 6; j++)
            {
                double theta = i * Math.PI / 4, phi = j * Math.PI / 6;
                var local = Vector<double>.Build.Dense([Axes[0] * Math.Cos(theta) * Math.Sin(phi), Axes[1] * Math.Sin(theta) * Math.Sin(phi), Axes[2] * Math.Cos(phi)]);
                points.Add(Center + Rotation * local);
            }

        var ellipsoid = EllipsoidHelpers.FitEllipsoid(points);

        Assert.Equal(0, (ellipsoid.Center - Center).L2Norm(), 6);
        // The largest eigenvalue first: the shortest axis.
        Assert.Equal([2.0, 3.0, 5.0], new[] { ellipsoid.SemiAxis1, ellipsoid.SemiAxis2, ellipsoid.SemiAxis3 }.Select(a => Math.Round(a.L2Norm(), 6)));

        // A ray from outside towards the centre hits the near side of the surface.
        var origin = Center + Vector<double>.Build.Dense([20, 1, 0.5]);
        var direction = Center - origin;
        var hit = EllipsoidHelpers.IntersectRayEllipsoidClosest(ellipsoid, origin, direction);
        Assert.Equal(1, Level(hit), 6);
        Assert.Equal(0, (hit - origin).Normalize(2).Subtract(direction.Normalize(2)).L2Norm(), 6);
        Assert.True((hit - origin).L2Norm() < direction.L2Norm());

        Assert.All(EllipsoidHelpers.IntersectRayEllipsoid(ellipsoid, origin, direction), t => Assert.Equal(1, Level(origin + t * direction), 6));
    }

    [Fact]
    public void HeightRangeReachesTheEllipsoidsTopAndBottom()
    {
        // Centred on the ground at 0°N 0°E; the first semi-axis points up, 50 m long.
        var ellipsoid = new EllipsoidParameters
        {
            Center = Vector<double>.Build.Dense([6378137, 0, 0]),
            SemiAxis1 = Vector<double>.Build.Dense([50, 0, 0]),
            SemiAxis2 = Vector<double>.Build.Dense([0, 100, 0]),
            SemiAxis3 = Vector<double>.Build.Dense([0, 0, 100]),
        };

        // Heights come through WGS 84, which RpcRefinementTests registers from GDAL.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(RpcRefinementTests).TypeHandle);
        var (minHeight, maxHeight) = EllipsoidHelpers.CalculateEllipsoidHeightRange(ellipsoid);

        Assert.Equal(-50, minHeight, 2);
        Assert.Equal(50, maxHeight, 2);
    }
}
