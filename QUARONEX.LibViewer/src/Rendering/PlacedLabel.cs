/*
 * Stores one label that has already been placed on the map, and redraws that label or its handle
 * through GDI+. The constructor fixes the placement: the map-space point and original point, the
 * text, a GdiLabeling prepared at Dpi, the measured size and offset, the rotation and the polygon.
 * DrawLabel and DrawHandle follow the same steps. They project map points to pixels and pick a
 * labeling that matches labelScale. An unrotated label is drawn in place; a rotated one is drawn
 * at the origin of a translated and rotated transform that is restored afterwards.
 */
using System.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Rendering
{
    public class PlacedLabel
    {
        public readonly DVector2 LabelPoint;
        public readonly bool AllowHandle;
        public readonly DVector2 OrigLabelPoint;
        public readonly string Text;
        public readonly GdiLabeling GdiLabeling;
        public readonly float Dpi;
        public readonly float Transparency;
        public readonly SizeF Size;
        public readonly PointF Offset;
        /// <summary>
        /// Angle in degrees, as handed to Graphics.RotateTransform. Zero selects the drawing path
        /// with no transform change.
        /// </summary>
        public readonly float Rotation;
        public readonly DSinglePolygon Polygon;

        public PlacedLabel(DVector2 labelPoint, bool allowHandle, DVector2 origLabelPoint,
            string text, GdiLabeling gdiLabeling, float dpi, float transparency, SizeF size, PointF offset,
            float rotation, DSinglePolygon polygon)
        {
            LabelPoint = labelPoint;
            AllowHandle = allowHandle;
            OrigLabelPoint = origLabelPoint;
            Text = text;
            GdiLabeling = gdiLabeling;
            Dpi = dpi;
            Transparency = transparency;
            Size = size;
            Offset = offset;
            Rotation = rotation;
            Polygon = polygon;
        }

        /// <summary>
        /// Draws the handle that ties the label at LabelPoint to OrigLabelPoint, after converting
        /// both points to pixels.
        /// </summary>
        public void DrawHandle(DrawMapInfo mapInfo,Renderer renderer, float labelScale)
        {
            var p = mapInfo.MapToDPixel(LabelPoint);
            var pt = new PointF((float)p.X, (float)p.Y);
            var p2 = mapInfo.MapToDPixel(OrigLabelPoint);
            var origPt = new PointF((float)p2.X, (float)p2.Y);
            var graphics = renderer.UseGDI();

            GdiLabeling gl;
            PointF offset;
            SizeF size;
            // At scale 1 the stored labeling, offset and size are reused. Otherwise a labeling is
            // rebuilt for labelScale times Dpi, and offset and size are scaled linearly. For
            // example, labelScale 2 with Dpi 96 asks for symbol settings at 192 and turns an
            // offset of (3, 4) into (6, 8).
            if (labelScale == 1f)
            {
                gl = GdiLabeling;
                offset = Offset;
                size = Size;
            }
            else
            {
                gl = GdiLabeling.Labeling.GetGdiLabeling(renderer.GetSymbolSettings(labelScale * Dpi), Transparency);
                offset = new PointF(labelScale * Offset.X, labelScale * Offset.Y);
                size =  new SizeF(labelScale * Size.Width, labelScale * Size.Height);
            }

            if (Rotation == 0)
            {
                gl.drawHandle(graphics, pt.X, pt.Y, offset.X, offset.Y, Text,size, origPt.X, origPt.Y);
                return;
            }
            // The transform is saved here and restored in finally, so the translation and rotation
            // cannot carry over into later drawing, even if drawing throws.
            var oldTransform = graphics.Transform;
            try
            {
                graphics.TranslateTransform(pt.X, pt.Y);
                graphics.RotateTransform(Rotation);

                var newOrigin = new PointF(0f, 0f);
                // After translating to pt and rotating, the original point must be given in the
                // label's rotated frame, so it is passed through the inverse of the current
                // transform. When it equals the label point it is simply the local origin, and the
                // inversion is skipped.
                if (origPt != pt)
                {
                    var origPts = new[] {origPt};
                    var matrix = graphics.Transform;
                    matrix.Invert();
                    matrix.TransformPoints(origPts);
                    newOrigin = origPts[0];
                }

                gl.drawHandle(graphics, 0f, 0f, offset.X, offset.Y, Text,size, newOrigin.X, newOrigin.Y);
            }
            finally
            {
                graphics.Transform = oldTransform;
            }
            
        }
        public void DrawLabel(DrawMapInfo mapInfo, Renderer renderer, float labelScale)
        {
            var p = mapInfo.MapToDPixel(LabelPoint);
            var pt = new PointF((float)p.X, (float)p.Y);
            var graphics = renderer.UseGDI();

            GdiLabeling gl;
            PointF offset;
            SizeF size;
            // Same scale choice as in DrawHandle: stored values at 1, otherwise a rebuilt labeling
            // with offset and size multiplied by labelScale.
            if (labelScale == 1f)
            {
                gl = GdiLabeling;
                offset = Offset;
                size = Size;
            }
            else
            {
                gl = GdiLabeling.Labeling.GetGdiLabeling(renderer.GetSymbolSettings(labelScale * Dpi), Transparency);
                offset = new PointF(labelScale * Offset.X, labelScale * Offset.Y);
                size = new SizeF(labelScale * Size.Width, labelScale * Size.Height);
            }

            if (Rotation == 0)
            {
                gl.drawString(graphics, pt.X, pt.Y, offset.X, offset.Y,
                    Text, size, false, false, pt.X, pt.Y);
                return;
            }

            var oldTransform = graphics.Transform;
            try
            {
                // Drawing at (0, 0) after translating to pt makes the text rotate about the label
                // point itself rather than about the surface origin.
                graphics.TranslateTransform(pt.X, pt.Y);
                graphics.RotateTransform(Rotation);

                gl.drawString(graphics, 0f, 0f, offset.X, offset.Y,
                    Text, size, false, false, 0f, 0f);
            }
            finally
            {
                graphics.Transform = oldTransform;
            }
            
        }
    }
}
