using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed partial class AnaglyphMapRender
    {
        /// <summary>
        /// Fills the span with the red-cyan colour of each pixel of indexExtent; the output is
        /// always opaque.
        /// </summary>
        protected override void renderToBitMap(PinnedSpan2D<ARGB> span, IndexExtent indexExtent, out bool hasTransparentPixels)
        {
            hasTransparentPixels = false;
            for (var y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
            {
                for (var x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
                {
                    span.SetValueUnsafe(x - indexExtent.Start.X, y - indexExtent.Start.Y, GetColor(x, y));
                }
            }
        }
    }
}
