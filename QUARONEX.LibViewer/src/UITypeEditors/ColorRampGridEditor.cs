/*
 * Paints a preview of a colour ramp into a property-grid cell, using the string value as the ramp
 * name in ColorRampManager.Default.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class ColorRampGridEditor : UITypeEditor
    {
        public override Boolean GetPaintValueSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Any exception, such as a non-string value, is swallowed and leaves the cell
            // unpainted.
            try
            {
                String name = (String)e.Value;

                Bitmap bmp = Helpers.ColorRampManager.Default.getColorRamp(name).Bitmap;
                // Both rectangles are shifted by half a pixel; DrawImage scales the whole bitmap
                // into the cell bounds.
                RectangleF src = new RectangleF(-0.5f, -0.5f, bmp.Width, bmp.Height);
                RectangleF dst = new RectangleF(e.Bounds.X - 0.5f, e.Bounds.Y - 0.5f, e.Bounds.Width, e.Bounds.Height);
                e.Graphics.DrawImage(bmp, dst, src, GraphicsUnit.Pixel);
            }
            catch (Exception)
            { }
        }
    }
}
