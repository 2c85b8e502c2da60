using System;
using System.Drawing;
using System.Drawing.Imaging;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector;

/// <summary>
/// A convenience class with a single graphics object to allow for measuring relative size
/// of strings to their bounding box without dealing with screen-to-page (or other) translations
/// </summary>
public static class GdiStringMeasurer
{
    /// <summary>
    /// Graphics is not thread-safe, so each thread gets its own 1x1 measuring surface, created
    /// lazily and kept for the life of the thread.
    /// </summary>
    [ThreadStatic]
    private static Graphics measureGraphics;

    private static void init()
    {
        if (measureGraphics == null)
        {
            var bmp = new Bitmap(1, 1, PixelFormat.Format32bppPArgb);
            measureGraphics = Graphics.FromImage(bmp);
            // The preview mode is set so that measurements match the symbology rendering settings.
            Symbology.SetPreviewMode(measureGraphics);
        }
    }

    /// <summary>
    /// Returns the axis-aligned box of the rotated text. For example, at 90 degrees a 40x10 size
    /// becomes 10x40, and so it does at -90 degrees.
    /// </summary>
    public static SizeF MeasureString(string text, Font font, float rotation)
    {
        init();
        SizeF size = measureGraphics.MeasureString(text, font);

        return new SizeF(
                (float)Math.Abs(Math.Cos(GeometryHelpers.DegreeToRadian(rotation))) * size.Width + (float)Math.Abs(Math.Sin(GeometryHelpers.DegreeToRadian(rotation))) * size.Height,
                (float)Math.Abs(Math.Sin(GeometryHelpers.DegreeToRadian(rotation))) * size.Width + (float)Math.Abs(Math.Cos(GeometryHelpers.DegreeToRadian(rotation))) * size.Height
           );
    }

    public static SizeF MeasureString(string text, Font font)
    {
        init();
        return measureGraphics.MeasureString(text, font);
    }
}
