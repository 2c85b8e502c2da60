using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

public class GeometryDrawingTests
{
    /// <summary>
    /// EnumerateClippedGeometry (labels along a polygon's outline): a polygon lying wholly inside the clip extent
    /// is kept when a pattern length is given.
    /// </summary>
    [Fact]
    public void PolygonInsideTheExtentIsKept()
    {
        var square = new DSinglePolygon(new Extent(0, 0, 10, 10), null);
        var clipped = GeometryDrawing.EnumerateClippedGeometry(square, new Extent(-100, -100, 100, 100), 5).ToList();
        Assert.Same(square, Assert.Single(clipped));
    }
}
