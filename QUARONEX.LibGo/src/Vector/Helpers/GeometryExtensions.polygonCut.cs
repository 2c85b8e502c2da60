using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers;

public static partial class GeometryExtensions
{
    // Cut a polygon with a polyline, i.e. the polyline will become the border of the left or right part of the polygon
    public static List<DSinglePolygon>? SplitPolygon(this DMultiPolygon polygon, DLine splitPath)
    {
        return polygon.SplitPolygon(DPolyline.Create(splitPath), false, true);
    }

    /// <summary>
    /// Splits each polygon along the parts of the split lines that run through its exterior ring from border to border
    /// (each such part divides a ring in two; later lines also cut the parts of earlier ones). Old holes go to the parts
    /// they touch. With cutInnerClosedLines, a closed split line lying wholly inside a polygon cuts its area out as a
    /// part of its own. Polygons the lines do not split are returned as they are with keepUnsplitPolygons, else left out.
    /// </summary>
    public static List<DSinglePolygon>? SplitPolygon(this DMultiPolygon polygon, DPolyline splitLine, bool cutInnerClosedLines, bool keepUnsplitPolygons)
    {
        var result = new List<DSinglePolygon>();
        var relevantInRings = new List<DRing>();
        foreach (DSinglePolygon sp in polygon.Polygons)
        {
            double tol = sp.Precision.PointsIdenticalTol;
            var exRings = new List<List<DVector2>> { sp.ExRing.Points.Take(sp.ExRing.Points.Length - 1).ToList() };
            var cutAdditionalHoles = new List<DSinglePolygon>();
            foreach (DLine line in splitLine.Lines)
            {
                // A ring split in two is split again, and the new part is visited when the loop reaches it.
                for (int i = 0; i < exRings.Count; i++)
                    while (trySplitRing(exRings[i], line.Points, tol, out List<DVector2> other))
                        exRings.Add(other);

                if (cutInnerClosedLines && line.StartPoint == line.EndPoint && line.Points.Length > 3
                    && getRingCrossings(exRings[0], line.Points, tol).Count == 0 && isInside(exRings[0], line.StartPoint))
                    cutAdditionalHoles.Add(new DSinglePolygon(new DRing(line.Points, sp.SpatRef)));
            }

            if (exRings.Count == 1 && cutAdditionalHoles.Count == 0)
            {
                if (keepUnsplitPolygons)
                    result.Add(sp);
                continue;
            }

            foreach (List<DVector2> ring in exRings)
            {
                ring.Add(ring[0]);
                DMultiPolygon part = computeResultingPolygon(sp.InRings, new DRing(ring.ToImmutableArray(), sp.SpatRef), relevantInRings, cutAdditionalHoles);
                if (part != null)
                    result.AddRange(part.Polygons);
            }
            foreach (DSinglePolygon hole in cutAdditionalHoles)
            {
                DMultiPolygon part = computeResultingPolygon(sp.InRings, hole.ExRing, relevantInRings, []);
                if (part != null)
                    result.AddRange(part.Polygons);
            }
        }

        return result;
    }

    /// <summary>
    /// Crossings of the line with the ring's edges, ordered along the line: (position along the line as segment index
    /// plus fraction, the same along the ring, point). A crossing met twice (at a shared vertex) is kept once.
    /// </summary>
    private static List<(double lineParam, double ringParam, DVector2 pos)> getRingCrossings(List<DVector2> ring, ImmutableArray<DVector2> line, double tol)
    {
        var crossings = new List<(double lineParam, double ringParam, DVector2 pos)>();
        for (int j = 0; j < line.Length - 1; j++)
        {
            DVector2 c = line[j], d = line[j + 1];
            for (int i = 0; i < ring.Count; i++)
            {
                DVector2 a = ring[i], b = ring[(i + 1) % ring.Count];
                DVector2 r = b - a, q = d - c;
                double denom = r.X * q.Y - r.Y * q.X;
                if (denom == 0)
                    continue;
                double u = ((c.X - a.X) * q.Y - (c.Y - a.Y) * q.X) / denom;
                double t = ((c.X - a.X) * r.Y - (c.Y - a.Y) * r.X) / denom;
                if (u >= 0 && u <= 1 && t >= 0 && t <= 1)
                    crossings.Add((j + t, i + u, a + r * u));
            }
        }
        crossings.Sort((x, y) => x.lineParam.CompareTo(y.lineParam));
        for (int k = crossings.Count - 1; k > 0; k--)
            if ((crossings[k].pos - crossings[k - 1].pos).Length() <= tol)
                crossings.RemoveAt(k);
        return crossings;
    }

    /// <summary>
    /// Splits the ring along the first part of the line between two neighbouring crossings that runs inside it: the ring
    /// keeps the side from the first crossing (by ring order) to the second, other gets the rest; both keep the
    /// ring's direction.
    /// </summary>
    private static bool trySplitRing(List<DVector2> ring, ImmutableArray<DVector2> line, double tol, out List<DVector2> other)
    {
        other = null;
        var crossings = getRingCrossings(ring, line, tol);
        for (int k = 0; k < crossings.Count - 1; k++)
        {
            var (a, b) = (crossings[k], crossings[k + 1]);
            double mid = (a.lineParam + b.lineParam) / 2;
            int seg = Math.Min((int)mid, line.Length - 2);
            if (!isInside(ring, line[seg] + (line[seg + 1] - line[seg]) * (mid - seg)))
                continue;

            var chord = new List<DVector2> { a.pos };
            for (int m = (int)Math.Floor(a.lineParam) + 1; m < b.lineParam; m++)
                chord.Add(line[m]);
            chord.Add(b.pos);
            if (a.ringParam > b.ringParam)
            {
                (a, b) = (b, a);
                chord.Reverse();
            }

            // first: from a along the ring to b, back along the chord; second: from b along the ring to a, along the chord.
            var first = new List<DVector2> { a.pos };
            for (int i = (int)Math.Floor(a.ringParam) + 1; i < b.ringParam; i++)
                addPoint(first, ring[i], tol);
            addPoint(first, b.pos, tol);
            for (int m = chord.Count - 2; m > 0; m--)
                addPoint(first, chord[m], tol);

            var second = new List<DVector2> { b.pos };
            for (int i = (int)Math.Floor(b.ringParam) + 1; i < ring.Count + a.ringParam; i++)
                addPoint(second, ring[i % ring.Count], tol);
            addPoint(second, a.pos, tol);
            for (int m = 1; m < chord.Count - 1; m++)
                addPoint(second, chord[m], tol);
            // A part without area means the chord already lies on the ring (a split made before).
            if (first.Count < 3 || second.Count < 3 || Math.Abs(area(first)) <= tol * tol || Math.Abs(area(second)) <= tol * tol)
                continue;

            ring.Clear();
            ring.AddRange(first);
            other = second;
            return true;
        }
        return false;
    }

    private static void addPoint(List<DVector2> points, DVector2 p, double tol)
    {
        if ((p - points[^1]).Length() > tol)
            points.Add(p);
    }

    private static double area(List<DVector2> ring)
    {
        double sum = 0;
        for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            sum += ring[j].X * ring[i].Y - ring[i].X * ring[j].Y;
        return sum / 2;
    }

    /// <summary>
    /// Even-odd crossing test of the point against the open ring.
    /// </summary>
    private static bool isInside(List<DVector2> ring, DVector2 p)
    {
        bool inside = false;
        for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
        {
            if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y)
                && p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                inside = !inside;
        }
        return inside;
    }

    /// <summary>
    /// Builds the multipolygon for one new exterior ring. It keeps only the old holes that touch
    /// the new exterior, then subtracts the extra cut-out polygons. relevantInRings is cleared
    /// first so the caller can reuse one list across calls.
    /// </summary>
    private static DMultiPolygon computeResultingPolygon(ImmutableArray<DRing> oldInRings, DRing newExRing,
        List<DRing> relevantInRings, List<DSinglePolygon> cutAdditionalHoles)
    {
        relevantInRings.Clear();
        DMultiPolygon? outResult;
        // We find all inner rings that are affected by the new exterior ring.
        if (oldInRings.Length > 0)
        {
            var tempPoly = new DSinglePolygon(newExRing);
            foreach (var oldInRing in oldInRings)
            {
                if (GeometryOperator.Intersects(tempPoly, oldInRing, GeoOpCheckMode.DefaultValidateOnly))
                    relevantInRings.Add(oldInRing);
            }
        }

        if (relevantInRings.Count > 0)
        {
            // Holes that cross the new exterior can make the polygon invalid, so it is passed
            // through GetValidMultiPolygon, which may return null.
            outResult = new DMultiPolygon(new DSinglePolygon(newExRing,
                relevantInRings.ToImmutableArray())).GetValidMultiPolygon(null, false);
        }
        else
        {
            outResult = new DMultiPolygon(new DSinglePolygon(newExRing));
        }

        foreach (var cut in cutAdditionalHoles)
        {
            // A null result stays null; no further differences are applied.
            if (outResult == null)
                break;

            outResult = GeometryOperator.ComputeDifference(outResult,
                cut, false).GetPolygonComponents();
        }

        return outResult;
    }
}
