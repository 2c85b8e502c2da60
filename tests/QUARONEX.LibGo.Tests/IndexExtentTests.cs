using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Tests;

// Pixel ranges of raster jobs: clipping a request to a raster, counting its pixels, taking it from an app
// argument, and the circle offsets the buffer and mask jobs search.
public class IndexExtentTests
{
    [Fact]
    public void AppIndexExtent_ReadsInclusiveRangeAndWritesItBack()
    {
        var app = new AppIndexExtent("0 0 99 49");
        Assert.Equal(new IndexExtent(0, 0, 99, 49), app.IndexExtent);
        Assert.Equal(5000, app.IndexExtent.TotalNumber);
        Assert.Equal("10 20 30 40", new AppIndexExtent(new IndexExtent(10, 20, 30, 40)).ToString());
        Assert.ThrowsAny<Exception>(() => new AppIndexExtent("0 0 99"));
    }

    [Fact]
    public void Intersect_ClipsToOverlapAndEndsAreInclusive()
    {
        var raster = new IndexExtent(0, 0, 99, 49);
        var request = new IndexExtent(50, 40, 149, 89);
        Assert.True(IndexExtent.Intersects(in raster, in request));
        var clipped = IndexExtent.Intersect(in raster, in request);
        Assert.Equal(new IndexExtent(50, 40, 99, 49), clipped);
        Assert.Equal(500, clipped.TotalNumber);

        // Sharing only the last column still overlaps; the next column does not.
        Assert.True(IndexExtent.Intersects(in raster, new IndexExtent(99, 0, 120, 10)));
        var outside = new IndexExtent(100, 0, 120, 10);
        Assert.False(IndexExtent.Intersects(in raster, in outside));
        var none = IndexExtent.Intersect(in raster, in outside);
        Assert.True(none.isEmpty);
        Assert.Equal(0, none.TotalNumber);
    }

    [Fact]
    public void Empty_HoldsNothingAndIncludeGrowsFromIt()
    {
        var found = IndexExtent.Empty;
        Assert.True(found.isEmpty);
        Assert.Equal(0, found.TotalNumber);
        Assert.False(IndexExtent.Intersects(in found, new IndexExtent(0, 0, 9, 9)));

        found.Include(new IndexExtent(5, 5, 6, 6));
        Assert.Equal(new IndexExtent(5, 5, 6, 6), found);
        found.Include(new IndexExtent(0, 8, 2, 9));
        found.Include(IndexExtent.Empty);
        Assert.Equal(new IndexExtent(0, 5, 6, 9), found);
    }

    [Fact]
    public void CircleIndices_PartialSetsHoldOnlyWhatTheKnownNeighbourMisses()
    {
        // Radius 2 takes offsets with dx*dx + dy*dy <= 6 (radius * (radius + 1)), row by row.
        Index2.createCircleIndicesXFast(2, out var all, out var notAbove, out var notLeft, out var notEither);
        Assert.Equal(21, all.Length);
        Assert.Contains(new Index2(0, 0), all);
        Assert.DoesNotContain(new Index2(2, 2), all);

        // One row down only the bottom edge is new, one column right only the right edge.
        Assert.Equal([new(-2, 1), new(2, 1), new(-1, 2), new(0, 2), new(1, 2)], notAbove);
        Assert.Equal([new(1, -2), new(2, -1), new(2, 0), new(2, 1), new(1, 2)], notLeft);
        Assert.Equal([new(2, 1), new(1, 2)], notEither);

        // A hit found earlier is reused while it lies within the same squared distance.
        Assert.True(new Index2(12, 11).isInRange(10, 10, 6));
        Assert.False(new Index2(12, 12).isInRange(10, 10, 6));
    }
}
