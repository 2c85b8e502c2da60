/*
 * Wraps a path gradient brush and ignores rendering origin requests, so the gradient keeps its own
 * coordinates.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public sealed class GdiPathGradientFillBrush : GdiSingleFillBrush
{
    public GdiPathGradientFillBrush(PathGradientBrush brush) : base(brush)
    {
    }

    public override void SetRenderingOrigin(Graphics g, int x, int y)
    {
    }
}
