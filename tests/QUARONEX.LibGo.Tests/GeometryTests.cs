using System.Collections.Immutable;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Tests;

// Vector data is stored and exchanged as WKB (files, GeoPackage, PostGIS EWKB); every geometry kind must come back
// from the project's converters as it went in. Selection and editing rest on the point-in-polygon rule.
public class GeometryTests
{
    private static DRing Ring(params double[] xy)
    {
        var points = new DVector2[xy.Length / 2];
        for (int i = 0; i < points.Length; i++)
            points[i] = new DVector2(xy[2 * i], xy[2 * i + 1]);
        return new DRing(ImmutableArray.Create(points), null);
    }

    private static readonly DSinglePolygon Square = new(Ring(0, 0, 0, 10, 10, 10, 10, 0, 0, 0), ImmutableArray.Create(Ring(4, 4, 6, 4, 6, 6, 4, 6, 4, 4)));

    public static TheoryData<DGeometry> AllKinds()
    {
        var line = new DLine(ImmutableArray.Create(new DVector2(0, 0), new DVector2(5, 1), new DVector2(9, 7)), null);
        var line3D = new DLine(ImmutableArray.Create(new DVector2(1, 1), new DVector2(2, 3)), ImmutableArray.Create(10.0, 12.5), null);
        return new TheoryData<DGeometry>
        {
            new DPoint(3.5, -2.25, null),
            new DMultiPoint(ImmutableArray.Create(new DVector2(1, 2), new DVector2(3, 4)), null),
            new DPolyline(line),
            new DPolyline(ImmutableArray.Create(line, line3D.CreateAdjustedLine(null, false))),
            new DPolyline(line3D),
            new DMultiPolygon(Square),
            new DMultiPolygon(ImmutableArray.Create(Square, new DSinglePolygon(Ring(20, 0, 20, 5, 25, 5, 20, 0)))),
            new DGeometryCollection(ImmutableArray.Create<DGeometry>(new DPoint(1, 1, null), new DPolyline(line)), null, false),
        };
    }

    [Theory]
    [MemberData(nameof(AllKinds))]
    public void Wkb_And_HexEWkb_RoundTrip(DGeometry geometry)
    {
        byte[] wkb = GeometryConverter.WkbConverter.ToSource(geometry, null);
        DGeometry back = GeometryConverter.WkbConverter.FromSource(wkb, null);
        Assert.Equal(geometry.GetType(), back.GetType());
        Assert.True(geometry.IsSame(back));

        string hex = GeometryConverter.HexEWkbConverter.ToSource(geometry, null);
        Assert.True(geometry.IsSame(GeometryConverter.HexEWkbConverter.FromSource(hex, null)));
    }

    [Fact]
    public void PointInPolygon_HonoursHolesAndBorder()
    {
        var polygon = new DMultiPolygon(Square);
        Assert.True(polygon.IsInside(new DVector2(2, 2), false));
        Assert.False(polygon.IsInside(new DVector2(5, 5), false));   // in the hole
        Assert.False(polygon.IsInside(new DVector2(11, 5), false));  // outside
        Assert.True(polygon.IsInside(new DVector2(0, 5), true));     // on the border, counted when asked
        Assert.False(polygon.IsInside(new DVector2(0, 5), false));
        Assert.False(polygon.HitTest(new Extent(4.5, 4.5, 5.5, 5.5)));  // extent wholly inside the hole
        Assert.True(polygon.HitTest(new Extent(9, 9, 12, 12)));
    }

    // A builder made from a geometry builds it as often as asked (the polygon builder builds its exterior ring twice);
    // a vertex moved after a build leaves the geometry built before unchanged.
    [Fact]
    public void Builder_BuildsAgainWithoutChangingEarlierBuilds()
    {
        var builder = new DSinglePolygonBuilder(Square);
        var first = builder.BuildSinglePolygon();
        Assert.True(first.IsSame(Square));
        builder.ExRing.SetPosition(0, new DVector2(-1, -1));
        Assert.Equal(new DVector2(-1, -1), builder.BuildSinglePolygon().ExRing.Points[0]);
        Assert.Equal(new DVector2(0, 0), first.ExRing.Points[0]);
    }

    // Line-to-polygon (fill) builds each face enclosed by the lines once, as a clockwise exterior ring.
    [Fact]
    public void LinesToPolygons_OneFacePerEnclosedArea()
    {
        DPolyline line(params double[] c) => new(new DLine(ImmutableArray.Create(new DVector2(c[0], c[1]), new DVector2(c[2], c[3])), null));
        var lines = new List<DPolyline> { line(0, 0, 10, 0), line(10, 0, 10, 10), line(10, 10, 0, 10), line(0, 10, 0, 0), line(5, 0, 5, 10) };
        var faces = LinesToPolygonsHelpers.GetConnectedPolygons(ProcessInfo.NoDialog, lines, true);
        Assert.Equal(2, faces.Count);
        Assert.All(faces, f => Assert.Equal(50, f.Area, 9));
    }
    // A run of close inner vertices becomes their mean (or the run's vertex nearest to it); the end points stay.
    [Fact]
    public void AverageSimplifiers_MergeRunsOfCloseVertices()
    {
        var line = new DLine(ImmutableArray.Create(new DVector2(0, 0), new DVector2(1, 0), new DVector2(1.2, 0.3), new DVector2(1.4, 0), new DVector2(5, 0)), null);

        var averaged = line.CreateGeneralizedLine(0.5, new AverageLineSimplifier());
        var nearest = line.CreateGeneralizedLine(0.5, new AverageNearestLineSimplifier());

        static IEnumerable<DVector2> rounded(DLine l) => l.Points.Select(p => new DVector2(Math.Round(p.X, 9), Math.Round(p.Y, 9)));
        Assert.Equal([new(0, 0), new(1.2, 0.1), new(5, 0)], rounded(averaged));
        Assert.Equal([new(0, 0), new(1.2, 0.3), new(5, 0)], rounded(nearest));
    }
    // Cutting a polygon with a line (cut tool, split layer): the part of the line inside splits it, a polygon the line
    // misses stays whole.
    [Fact]
    public void SplitPolygon_AlongTheLineInside()
    {
        var square = new DSinglePolygon(Ring(0, 0, 0, 10, 10, 10, 10, 0, 0, 0));
        var far = new DSinglePolygon(Ring(20, 0, 20, 5, 25, 5, 20, 0));
        var uLine = new DLine(ImmutableArray.Create(new DVector2(3, -1), new DVector2(3, 6), new DVector2(7, 6), new DVector2(7, -1)), null);

        var parts = new DMultiPolygon(ImmutableArray.Create(square, far)).SplitPolygon(DPolyline.Create(uLine), false, true);

        Assert.Equal([12.5, 24, 76], parts.Select(p => Math.Round(p.Area, 9)).Order());
        Assert.Same(far, parts.Single(p => Math.Round(p.Area, 9) == 12.5));
        Assert.Equal(2, new DMultiPolygon(square).SplitPolygon(uLine).Count);
    }

    // A patch without indices merges equal vertices into its triangles: moving a vertex onto another changes which
    // triangles each vertex is in, so the built patch keeps no triangle membership of the vertices before the move.
    [Fact]
    public void MultiPatchBuilder_VertexMovedOntoAnother_DropsTriangleMembership()
    {
        var verts = ImmutableArray.Create(new DVector3(0, 0, 0), new DVector3(1, 0, 0), new DVector3(0, 1, 0), new DVector3(5, 0, 0), new DVector3(6, 0, 0), new DVector3(5, 1, 0));
        var merged = verts;
        var indices = default(ImmutableArray<int>);
        DMultiPatchBuilder.computeIndices(ref merged, ref indices, out int[][] inTriangles);
        var builder = new DMultiPatchBuilder(new DMultiPatch(verts, default, default, true, null, null, null, inTriangles));

        builder.SetVertex(3, verts[0]);

        Assert.Null(builder.BuildMultiPatch().CachedInTriangles);
    }

    [Fact]
    public void MultiPatchBuilder_IndicesDropped_DropsTriangleCache()
    {
        var verts = ImmutableArray.Create(new DVector3(0, 0, 0), new DVector3(1, 0, 0), new DVector3(0, 1, 0));
        var builder = new DMultiPatchBuilder(new DMultiPatch(verts, ImmutableArray.Create(0, 1, 2, 2, 1, 0), default, true, null, null, null,
            new Cached<int[][]>([[0, 1], [0, 1], [0, 1]])));

        builder.UseIndices = false;

        Assert.Null(builder.BuildMultiPatch().CachedInTriangles);
    }
}
