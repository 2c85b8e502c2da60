using System.Collections.Immutable;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector.Helpers;

// Point, segment and transform helpers the geometry classes call.
public static partial class GeometryHelpers
{
    /// <summary>Planar length of the path through the points.</summary>
    public static double ComputeLength(ImmutableArray<DVector2> points)
    {
        double length = 0;
        for (int i = 1; i < points.Length; i++)
            length += (points[i] - points[i - 1]).Length();
        return length;
    }

    /// <summary>Length of the path through the points, each axis scaled by <paramref name="scale"/>.</summary>
    public static double ComputeLength(DVector3[] points, DVector3 scale)
    {
        double length = 0;
        for (int i = 1; i < points.Length; i++)
            length += ((points[i] - points[i - 1]) * scale).Length();
        return length;
    }

    /// <summary>
    /// Distance of <paramref name="p"/> to the segment a-b; <paramref name="nearest"/> is the closest point on it
    /// and <paramref name="factor"/> its position (0 at a, 1 at b).
    /// </summary>
    public static double GetDistPointSegment(DVector2 a, DVector2 b, DVector2 p, out DVector2 nearest, out double factor)
    {
        DVector2 ab = b - a;
        double lenSq = ab.LengthSq();
        factor = lenSq == 0 ? 0 : Math.Clamp(DVector2.Dot(p - a, ab) / lenSq, 0, 1);
        nearest = a + ab * factor;
        return (p - nearest).Length();
    }

    public static double GetDistPointSegment(DVector3 a, DVector3 b, DVector3 p, out DVector3 nearest, out double factor)
    {
        DVector3 ab = b - a;
        DVector3 ap = p - a;
        double lenSq = ab.X * ab.X + ab.Y * ab.Y + ab.Z * ab.Z;
        factor = lenSq == 0 ? 0 : Math.Clamp((ap.X * ab.X + ap.Y * ab.Y + ap.Z * ab.Z) / lenSq, 0, 1);
        nearest = new DVector3(a.X + ab.X * factor, a.Y + ab.Y * factor, a.Z + ab.Z * factor);
        return (p - nearest).Length();
    }

    /// <summary>
    /// Like <see cref="GetDistPointSegment(DVector2, DVector2, DVector2, out DVector2, out double)"/>, but a nearest
    /// point within the precision's identical tolerance of an end point becomes that end point (factor 0 or 1).
    /// </summary>
    public static double GetDistPointSegmentWithTolerance(CoordinatePrecision precision, DVector2 a, DVector2 b, DVector2 p,
        out DVector2 nearest, out double factor)
    {
        GetDistPointSegment(a, b, p, out nearest, out factor);
        if ((nearest - a).LengthSq() <= precision.SquaredPointsIdenticalTol)
        {
            nearest = a;
            factor = 0;
        }
        else if ((nearest - b).LengthSq() <= precision.SquaredPointsIdenticalTol)
        {
            nearest = b;
            factor = 1;
        }
        return (p - nearest).Length();
    }

    /// <summary>
    /// Whether the segments a-c and b-d meet (end points within the precision count); <paramref name="isec"/> is
    /// the meeting point.
    /// </summary>
    public static bool LineSegmentIntersect(DVector2 a, DVector2 c, DVector2 b, DVector2 d, CoordinatePrecision precision,
        out DVector2 isec)
    {
        DVector2 r = c - a, s = d - b;
        double denom = DVector2.Cross(r, s);
        double tol = precision.PointsIdenticalTol;
        if (denom != 0)
        {
            DVector2 ab = b - a;
            double t = DVector2.Cross(ab, s) / denom;
            double u = DVector2.Cross(ab, r) / denom;
            isec = a + r * t;
            double tolT = r.Length() > 0 ? tol / r.Length() : 0, tolU = s.Length() > 0 ? tol / s.Length() : 0;
            if (t >= -tolT && t <= 1 + tolT && u >= -tolU && u <= 1 + tolU)
                return true;
        }
        // Parallel or nearly missing: an end point lying on the other segment counts.
        foreach ((DVector2 q, DVector2 from, DVector2 to) in new[] { (b, a, c), (d, a, c), (a, b, d), (c, b, d) })
        {
            if (GetDistPointSegment(from, to, q, out _, out _) <= tol)
            {
                isec = q;
                return true;
            }
        }
        isec = default;
        return false;
    }

    /// <summary>
    /// The points transformed in 2D; with a geographic target, X is kept within 180° of <paramref name="refX"/>
    /// unless that is NaN.
    /// </summary>
    public static ImmutableArray<DVector2> TransformPoints(ImmutableArray<DVector2> points, ICoordTransform transform, double refX)
    {
        var result = new DVector2[points.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = transform.Transform(points[i]);
            if (!double.IsNaN(refX))
                result[i].X.CheckGeographicX(refX);
        }
        return ImmutableCollectionsMarshal.AsImmutableArray(result);
    }

    /// <summary>
    /// The points transformed in 2D into result (copied without a transform: no reprojection needed); X as in
    /// <see cref="TransformPoints"/>.
    /// </summary>
    public static void TransformPoints(ReadOnlySpan<DVector2> points, Span<DVector2> result, ICoordTransform transform, double refX)
    {
        for (int i = 0; i < points.Length; i++)
        {
            result[i] = transform == null ? points[i] : transform.Transform(points[i]);
            if (!double.IsNaN(refX))
                result[i].X.CheckGeographicX(refX);
        }
    }

    /// <summary>
    /// The points with their heights transformed in 3D (height 0 where there are none); X as in
    /// <see cref="TransformPoints"/>.
    /// </summary>
    public static void Transform3DPoints(ImmutableArray<DVector2> points, ImmutableArray<double> heights, ICoordTransform3D transform,
        double refX, out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        var xy = new DVector2[points.Length];
        var z = new double[points.Length];
        for (int i = 0; i < xy.Length; i++)
        {
            DVector3 t = transform.Transform3D(new DVector3(points[i], heights.IsDefault ? 0 : heights[i]));
            xy[i] = new DVector2(t.X, t.Y);
            if (!double.IsNaN(refX))
                xy[i].X.CheckGeographicX(refX);
            z[i] = t.Z;
        }
        newPoints = ImmutableCollectionsMarshal.AsImmutableArray(xy);
        newHeights = ImmutableCollectionsMarshal.AsImmutableArray(z);
    }

    /// <summary>
    /// Inserts points so that no segment is longer than <paramref name="maxDist"/>, heights interpolated linearly.
    /// When nothing is inserted the given arrays are returned as they are.
    /// </summary>
    public static void DensifyPathPoints(ImmutableArray<DVector2> points, ImmutableArray<double> heights, double maxDist,
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        newPoints = points;
        newHeights = heights;
        if (!(maxDist > 0) || points.Length < 2)
            return;
        var xy = new List<DVector2>(points.Length);
        var z = heights.IsDefault ? null : new List<double>(points.Length);
        bool added = false;
        for (int i = 0; i < points.Length - 1; i++)
        {
            xy.Add(points[i]);
            z?.Add(heights[i]);
            int parts = (int)Math.Ceiling((points[i + 1] - points[i]).Length() / maxDist);
            for (int k = 1; k < parts; k++)
            {
                double f = (double)k / parts;
                xy.Add(points[i] + (points[i + 1] - points[i]) * f);
                z?.Add(heights[i] + (heights[i + 1] - heights[i]) * f);
                added = true;
            }
        }
        if (!added)
            return;
        xy.Add(points[^1]);
        z?.Add(heights[^1]);
        newPoints = xy.ToImmutableArray();
        newHeights = z == null ? default : z.ToImmutableArray();
    }
}
