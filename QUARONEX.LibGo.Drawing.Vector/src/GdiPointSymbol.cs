/*
 * Base for point symbols that draw at a point and report their bounding rectangle.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public abstract class GdiPointSymbol
    {
        public abstract void DrawSymbol(Graphics graphics, float x, float y);
        public abstract RectangleF GetDrawRect(float x, float y);
    }
}
