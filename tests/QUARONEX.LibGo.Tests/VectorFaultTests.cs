/*
 * Tests WKB reading of a multipolygon whose first member has a two-point exterior, and GetArea
 * with and without holes. It also tests the line and ring envelope intersection checks for shapes
 * lying fully inside. Ring builds a DRing from flat x, y pairs, and WriteRing writes a WKB ring as
 * a point count followed by the coordinates.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Tests;

// WKB reading, polygon area and the envelope intersection test on plain input.
public class VectorFaultTests
{
    private static DRing Ring(params double[] xy)
    {
        var points = new DVector2[xy.Length / 2];
        for (int i = 0; i < points.Length; i++)
            points[i] = new DVector2(xy[2 * i], xy[2 * i + 1]);
        return new DRing(ImmutableArray.Create(points), null);
    }

    private static void WriteRing(BinaryWriter w, params double[] xy)
    {
        // BinaryWriter writes little-endian, matching the byte-order flag 1 written before each
        // geometry.
        w.Write(xy.Length / 2);
        foreach (var v in xy) w.Write(v);
    }

    [Fact]
    public void Wkb_MultiPolygonWithDegenerateMember_ReadsFollowingMember()
    {
        using var ms = new MemoryStream();
        using (var w = new BinaryWriter(ms))
        {
            // These are the byte order, WKB type 6 (multipolygon) and member count 2. Each member
            // repeats the byte order, type 3 (polygon) and its ring count.
            w.Write((byte)1); w.Write(6u); w.Write(2);
            // first member: an exterior of two points (no ring) and a hole
            w.Write((byte)1); w.Write(3u); w.Write(2);
            WriteRing(w, 0, 0, 1, 1);
            WriteRing(w, 0, 0, 0, 1, 1, 1, 0, 0);
            // second member: a 5 x 5 square
            w.Write((byte)1); w.Write(3u); w.Write(1);
            WriteRing(w, 20, 0, 20, 5, 25, 5, 25, 0, 20, 0);
        }

        DGeometry back = GeometryConverter.WkbConverter.FromSource(ms.ToArray(), null);

        var polygon = Assert.IsType<DMultiPolygon>(back);
        // The degenerate member is dropped and the square read after it is kept, giving one
        // polygon at x 20..25, y 0..5.
        Assert.Single(polygon.Polygons);
        Assert.Equal(new Extent(20, 0, 25, 5), polygon.Extent);
    }

    [Fact]
    public void MultiPolygon_GetAreaIgnoringHoles_IsExteriorArea()
    {
        var square = new DSinglePolygon(Ring(0, 0, 0, 10, 10, 10, 10, 0, 0, 0), ImmutableArray.Create(Ring(4, 4, 6, 4, 6, 6, 4, 6, 4, 4)));
        var polygon = new DMultiPolygon(square);

        // The exterior is 10 x 10 = 100, and the 2 x 2 hole takes off 4, giving 96; getArea(true)
        // ignores holes.
        Assert.Equal(100.0, polygon.getArea(true), 9);
        Assert.Equal(96.0, polygon.getArea(false), 9);
    }

    [Fact]
    public void LineOrRingInsideEnvelope_Intersects()
    {
        var envelope = new DEnvelope(new Extent(0, 0, 10, 10));
        var line = new DLine(ImmutableArray.Create(new DVector2(2, 2), new DVector2(8, 3)), null);

        // Both shapes lie wholly inside the envelope, touching no edge, and still count as
        // intersecting.
        Assert.True(GeometryIntersection.IsLineIntersectingEnvelope(line, envelope));
        Assert.True(GeometryIntersection.IsRingIntersectingEnvelope(Ring(2, 2, 2, 4, 4, 4, 2, 2), envelope));
    }
}
