/*
 * Builds the straight skeleton of a 100 × 10 rectangle with default parameters. It then checks the
 * skeleton's five lines and its single ridge along the middle.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Data.Numerics.SkeletonTool;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.Tests;

public class SkeletonTests
{
    [Fact]
    public void LongRectangleRidgeRunsAlongItsMiddle()
    {
        // The ring is closed by repeating the first point at the end.
        var ring = DRing.Create([new DVector2(0, 0), new DVector2(100, 0), new DVector2(100, 10), new DVector2(0, 10), new DVector2(0, 0)], null);

        var skeleton = SkeletonGenerator.GenerateSkeleton(ProcessInfo.NoDialog, new DSinglePolygon(ring), SkeletonParameter.Create());

        // four lines from the corners meet in pairs 5 from the short sides, joined by the ridge at y 5
        Assert.Equal(5, skeleton.GenerateResultSkeleton().Lines.Length);
        var ridge = Assert.Single(skeleton.GenerateResultRidgeline(ProcessInfo.NoDialog).Lines);
        var ends = ridge.Points.OrderBy(p => p.X).ToArray();
        // Bisectors from the corners at 45° reach the midline y 5 at 5 units in from each short
        // side, so the ridge runs from x 5 to x 95. The 6 is the number of decimal places
        // compared.
        Assert.Equal(5, ends[0].X, 6);
        Assert.Equal(95, ends[1].X, 6);
        Assert.All(ends, p => Assert.Equal(5, p.Y, 6));
    }
}
