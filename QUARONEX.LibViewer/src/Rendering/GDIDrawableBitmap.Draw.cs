using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed partial class GDIDrawableBitmap
    {
        /// <summary>
        /// Draws the sourceRect part of the image into targetRect. A raster image drawn at (about)
        /// its own size without alpha is copied unscaled; otherwise it is scaled with the given
        /// interpolation, through the alpha colour matrix when Alpha is below 1.
        /// </summary>
        public void DrawImage(Renderer renderer, RectangleF targetRect, RectangleF sourceRect, ImageInterpolationMode interpolationMode)
        {
            Graphics graphics = renderer.UseGDI();
            if (isRasterFormat && imageAttributes == null && sourceRect == srcBounds &&
                isSimilar(targetRect.Width, Width) && isSimilar(targetRect.Height, Height))
            {
                drawUnscaled(graphics, (int)System.Math.Round(targetRect.X), (int)System.Math.Round(targetRect.Y));
                return;
            }

            InterpolationMode oldInterpolation = graphics.InterpolationMode;
            CompositingMode oldCompositing = graphics.CompositingMode;
            try
            {
                graphics.InterpolationMode = Renderer.GetGDIInterpolationMode(interpolationMode);
                // An image without transparent pixels and without alpha can overwrite the target.
                graphics.CompositingMode = hasTransparentPixels || imageAttributes != null ? CompositingMode.SourceOver : CompositingMode.SourceCopy;
                graphics.DrawImage(Bitmap,
                    new[] { targetRect.Location, new PointF(targetRect.Right, targetRect.Top), new PointF(targetRect.Left, targetRect.Bottom) },
                    sourceRect, srcUnit, imageAttributes);
            }
            finally
            {
                graphics.InterpolationMode = oldInterpolation;
                graphics.CompositingMode = oldCompositing;
            }
        }

        /// <summary>
        /// Draws the whole image at its own size with its top left corner at (shiftX, shiftY).
        /// </summary>
        public void DrawImageUnscaled(Renderer renderer, int shiftX, int shiftY, ImageInterpolationMode interpolationMode)
        {
            Graphics graphics = renderer.UseGDI();
            if (imageAttributes == null && isRasterFormat)
                drawUnscaled(graphics, shiftX, shiftY);
            else
                DrawImage(renderer, new RectangleF(shiftX, shiftY, Width, Height), srcBounds, interpolationMode);
        }

        private void drawUnscaled(Graphics graphics, int x, int y)
        {
            CompositingMode oldCompositing = graphics.CompositingMode;
            try
            {
                graphics.CompositingMode = hasTransparentPixels ? CompositingMode.SourceOver : CompositingMode.SourceCopy;
                graphics.DrawImageUnscaled(Bitmap, x, y);
            }
            finally
            {
                graphics.CompositingMode = oldCompositing;
            }
        }
    }
}
