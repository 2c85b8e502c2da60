/*
 * Gathers the polygon, line or point parts of a collection into one multi-geometry, recursing into
 * children that are not themselves single parts. A one-child collection hands the request straight
 * to that child, so its own result type and null handling apply unchanged.
 */
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override DMultiPolygon? GetPolygonComponents()
    {
        if (Geometries.Length == 1)
            return Geometries[0].GetPolygonComponents();
        // Single polygons are added directly; any other child contributes whatever polygons its
        // own GetPolygonComponents returns, which flattens nested collections.
        var polygons = new IntelligentArrayList<DSinglePolygon>(1);
        foreach (var geometry in Geometries)
        {
            if (geometry is DSinglePolygon singlePolygon)
                polygons.Add(singlePolygon);
            else
            {
                var multiPolygon = geometry.GetPolygonComponents();
                if (multiPolygon != null)
                    polygons.AddRange(multiPolygon.Polygons);
            }
        }
        // May receive an empty array when no child has polygon parts; the outcome then depends on
        // DMultiPolygon.Create.
        return DMultiPolygon.Create(polygons.MoveOrCopyToImmutable());
    }

    public override DPolyline? GetLineComponents()
    {
        if (Geometries.Length == 1)
            return Geometries[0].GetLineComponents();
        var lines = new IntelligentArrayList<DLine>(1);
        foreach (var geometry in Geometries)
        {
            if (geometry is DLine line)
                lines.Add(line);
            else
            {
                var polyline = geometry.GetLineComponents();
                if (polyline != null)
                    lines.AddRange(polyline.Lines);
            }
        }
        return DPolyline.Create(lines.MoveOrCopyToImmutable());
    }

    public override DMultiPoint? GetPointComponents()
    {
        if (Geometries.Length == 1)
            return Geometries[0].GetPointComponents();
        // Builder uses the collection's spatial reference and Z-awareness, not those of each
        // child.
        var result = new DMultiPointBuilder(this.SpatRef, this.IsZAware, 1);
        foreach (var geometry in Geometries)
        {
            if (geometry is DPoint point)
            {
                // The collection's own Z-awareness decides whether a height is passed, so points
                // are added with or without Z consistently across children.
                if (this.IsZAware) result.Add(point.Vec2, point.Z);
                else result.Add(point.Vec2);
            }

            else
            {
                var multiPoint = geometry.GetPointComponents();
                if (multiPoint != null)
                    result.AddRange(multiPoint.Points, multiPoint.PointHeights);
            }
        }
        return result.BuildMultiPoint();
    }
}
