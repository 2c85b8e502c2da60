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
