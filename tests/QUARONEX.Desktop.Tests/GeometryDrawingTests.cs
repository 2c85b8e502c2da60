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

    /// <summary>
    /// GdiStringMeasurer: the box of text turned by -90 degrees is as wide as the text is high and as high as it is
    /// wide; turned by 180 degrees it is as big as the text.
    /// </summary>
    [Fact]
    public void RotatedTextBoxHasTheSizeOfTheTurnedText()
    {
        using var font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10);
        var text = GdiStringMeasurer.MeasureString("Label", font);
        var minus90 = GdiStringMeasurer.MeasureString("Label", font, -90);
        var turned180 = GdiStringMeasurer.MeasureString("Label", font, 180);
        Assert.Equal(text.Height, minus90.Width, 2);
        Assert.Equal(text.Width, minus90.Height, 2);
        Assert.Equal(text.Width, turned180.Width, 2);
        Assert.Equal(text.Height, turned180.Height, 2);
    }
}
