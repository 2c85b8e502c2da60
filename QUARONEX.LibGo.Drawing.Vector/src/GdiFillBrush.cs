using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A class that is used to control how polygons are filled. Because of how GDI+ works,
/// it is kind of like an XML structure where multiple fills can be built from one or more
/// FillBrushes.
/// </summary>
public abstract class GdiFillBrush
{
    /// <summary>
    /// Called before filling so that pattern brushes line up with the given device position;
    /// brushes without a pattern can ignore it.
    /// </summary>
    public abstract void SetRenderingOrigin(Graphics g, int x, int y);
    public abstract void FillRectangle(Graphics g, in RectangleF rect);

    /// <summary>
    /// Convenience method.
    /// </summary>
    public void FillRectangle(Graphics g, float x, float y, float width, float height)
    {
        // Wraps the coordinates in a rectangle and forwards to the abstract overload.
        this.FillRectangle(g, new RectangleF(x, y, width, height));
    }

    public abstract void FillEllipse(Graphics g, float x, float y, float width, float height);
    /// <summary>
    /// Each brush fills the region itself; there is no outline.
    /// </summary>
    public abstract void FillRegion(Graphics g, Region region);

    public abstract void FillPolygon(Graphics g, PointF[] points);
}
