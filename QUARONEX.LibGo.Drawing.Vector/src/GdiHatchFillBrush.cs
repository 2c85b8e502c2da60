/*
 * Wraps a hatch brush and sets the Graphics rendering origin, which aligns the hatch pattern with
 * the given point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public sealed class GdiHatchFillBrush : GdiSingleFillBrush
{
    public GdiHatchFillBrush(HatchBrush brush) : base(brush)
    {
    }

    public override void SetRenderingOrigin(Graphics g, int x, int y)
    {
        g.RenderingOrigin = new Point(x, y);
    }
}
