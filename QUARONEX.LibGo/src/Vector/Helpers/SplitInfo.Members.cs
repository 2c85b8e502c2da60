using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers;

// Crossing search of SplitInfo: every pair of segments whose extents meet is intersected; each crossing is
// recorded on both paths (segment index, factor along the segment, position).
public partial class SplitInfo
{
    /// <summary>
    /// Records the crossings of the two paths on both; returns the number found (stops after the first when
    /// <paramref name="returnOnFirstIntersection"/>).
    /// </summary>
    private static int computeIntersections(SplitInfo splitInfo1, SplitInfo splitInfo2, bool returnOnFirstIntersection)
    {
        ImmutableArray<DVector2> p1 = splitInfo1.Path.Points, p2 = splitInfo2.Path.Points;
        if (!Extent.Intersects(splitInfo1.Path.Extent, splitInfo2.Path.Extent))
            return 0;
        CoordinatePrecision precision = splitInfo1.Path.Precision;
        int count = 0;
        for (int i = 0; i < p1.Length - 1; i++)
        {
            for (int j = 0; j < p2.Length - 1; j++)
            {
                if (addCrossing(splitInfo1, i, splitInfo2, j, precision))
                {
                    count++;
                    if (returnOnFirstIntersection)
                        return count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Records the crossings of the path with itself (segments that do not follow each other); each crossing
    /// adds two entries. A ring's closing point is found once as such a pair. Stops once
    /// <paramref name="maxCount"/> entries are recorded; returns the number of entries.
    /// </summary>
    private int computeSelfIntersections(int maxCount)
    {
        ImmutableArray<DVector2> p = Path.Points;
        CoordinatePrecision precision = Path.Precision;
        int segCount = p.Length - 1;
        for (int i = 0; i < segCount; i++)
        {
            for (int j = i + 2; j < segCount; j++)
            {
                addCrossing(this, i, this, j, precision);
                if (SplitCount >= maxCount)
                    return SplitCount;
            }
        }
        return SplitCount;
    }

    private static bool addCrossing(SplitInfo a, int i, SplitInfo b, int j, CoordinatePrecision precision)
    {
        DVector2 a0 = a.Path.Points[i], a1 = a.Path.Points[i + 1];
        DVector2 b0 = b.Path.Points[j], b1 = b.Path.Points[j + 1];
        double tol = precision.PointsIdenticalTol;
        if (Math.Max(a0.X, a1.X) + tol < Math.Min(b0.X, b1.X) || Math.Max(b0.X, b1.X) + tol < Math.Min(a0.X, a1.X)
            || Math.Max(a0.Y, a1.Y) + tol < Math.Min(b0.Y, b1.Y) || Math.Max(b0.Y, b1.Y) + tol < Math.Min(a0.Y, a1.Y))
            return false;
        if (!GeometryHelpers.LineSegmentIntersect(a0, a1, b0, b1, precision, out DVector2 isec))
            return false;
        double sa = getSFactor(a1 - a0, isec - a0, tol / Math.Max((a1 - a0).Length(), double.Epsilon));
        double sb = getSFactor(b1 - b0, isec - b0, tol / Math.Max((b1 - b0).Length(), double.Epsilon));
        a.Add(new SecInfo(i, sa, isec, 0));
        b.Add(new SecInfo(j, sb, isec, 0));
        return true;
    }

    /// <summary>
    /// The path's points with the recorded crossings inside segments inserted (heights interpolated when the
    /// path has them); one problem of <paramref name="type"/> per inserted vertex. With
    /// <paramref name="recomputeIntersection"/> the self-crossings are searched first. Returns the number of
    /// inserted vertices.
    /// </summary>
    public int AddIntersectionVertices(out ImmutableArray<DVector2> points, out ImmutableArray<double> heights,
        List<ProblemPosition> problems, GeometryProblem type, bool recomputeIntersection)
    {
        if (recomputeIntersection)
            computeSelfIntersections(int.MaxValue);

        ImmutableArray<DVector2> src = Path.Points;
        ImmutableArray<double> srcHeights = Path.PointHeights;
        bool hasHeights = !srcHeights.IsDefault;
        var newPoints = new List<DVector2>(src.Length + SplitCount);
        var newHeights = hasHeights ? new List<double>(src.Length + SplitCount) : null;
        CoordinatePrecision precision = Path.Precision;
        int inserted = 0;
        int k = 0;
        for (int i = 0; i < src.Length; i++)
        {
            newPoints.Add(src[i]);
            newHeights?.Add(srcHeights[i]);
            for (; k < SplitCount && getSecInfo(k).idx <= i; k++)
            {
                SecInfo info = getSecInfo(k);
                if (info.idx != i || info.s <= 0 || info.s >= 1 || i + 1 >= src.Length)
                    continue;
                if (precision.PointsDuplicate(info.pos, newPoints[^1]) || precision.PointsDuplicate(info.pos, src[i + 1]))
                    continue;
                newPoints.Add(info.pos);
                newHeights?.Add(srcHeights[i] + (srcHeights[i + 1] - srcHeights[i]) * info.s);
                problems?.Add(new ProblemPosition(type, info.pos));
                inserted++;
            }
        }
        points = inserted > 0 ? newPoints.ToImmutableArray() : src;
        heights = inserted > 0 && hasHeights ? newHeights.ToImmutableArray() : srcHeights;
        return inserted;
    }
}
