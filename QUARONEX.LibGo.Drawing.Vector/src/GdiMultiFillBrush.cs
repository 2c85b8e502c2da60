/*
 * Combines several single brushes into one fill by passing every call to each brush in array
 * order, so later brushes paint over earlier ones on the same shape.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public sealed class GdiMultiFillBrush : GdiFillBrush
{
    /// <summary>
    /// The array order is the drawing order, and an empty array makes every call draw nothing.
    /// </summary>
    public readonly GdiSingleFillBrush[] Brushes;

    public GdiMultiFillBrush(GdiSingleFillBrush[] brushes)
    {
        Brushes = brushes;
    }

    /// <summary>
    /// The origin is forwarded to each brush so that all patterned layers line up before any fill
    /// call is made.
    /// </summary>
    public override void SetRenderingOrigin(Graphics g, int x, int y)
    {
        foreach (var fillBrush in Brushes)
            fillBrush.SetRenderingOrigin(g, x, y);
    }

    public override void FillRectangle(Graphics g, in RectangleF rect)
    {
        foreach (var fillBrush in Brushes)
            fillBrush.FillRectangle(g, rect);
    }

    public override void FillEllipse(Graphics g, float x, float y, float width, float height)
    {
        foreach (var fillBrush in Brushes)
            fillBrush.FillEllipse(g, x, y, width, height);
    }

    public override void FillRegion(Graphics g, Region region)
    {
        foreach (var fillBrush in Brushes)
            fillBrush.FillRegion(g, region);
    }

    public override void FillPolygon(Graphics g, PointF[] points)
    {
        foreach (var fillBrush in Brushes)
        {
            fillBrush.FillPolygon(g, points);
        }
    }
}
