/*
 * Wraps a solid brush; a uniform colour has no pattern, so the rendering origin is ignored.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector;

public sealed class GdiSolidFillBrush : GdiSingleFillBrush
{
    public GdiSolidFillBrush(SolidBrush brush) : base(brush)
    {
    }

    public override void SetRenderingOrigin(Graphics g, int x, int y)
    {
    }
}
