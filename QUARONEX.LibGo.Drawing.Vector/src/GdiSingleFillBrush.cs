/*
 * Holds one GDI+ Brush and fills each shape with a single Graphics call. Subclasses only decide
 * how the rendering origin is applied, because SetRenderingOrigin stays abstract here.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public abstract class GdiSingleFillBrush : GdiFillBrush
{
    public readonly Brush Brush;

    protected GdiSingleFillBrush(Brush brush)
    {
        Brush = brush;
    }

    public override void FillRectangle(Graphics g, in RectangleF rect)
    {
        g.FillRectangle(Brush, rect);
    }

    public override void FillEllipse(Graphics g, float x, float y, float width, float height)
    {
        g.FillEllipse(Brush, x, y, width, height);
    }

    public override void FillRegion(Graphics g, Region region)
    {
        g.FillRegion(Brush, region);
    }

    public override void FillPolygon(Graphics g, PointF[] points)
    {
        g.FillPolygon(Brush, points);
    }
}
