/*
 * Pairs a fixed numeric value with an editable name and ARGB colour; Preview renders that colour
 * as a 1×1 bitmap.
 */
using System.Drawing;
using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class UniqueValueColorSetting
{
    private ARGB color;

    public double Value { get; }
    public string Name { get; set; }

    public ARGB Color
    {
        get { return color; }
        set { color = value; }
    }

    public Image Preview
    {
        get
        {
            // Each read creates a new bitmap, which the caller owns and disposes.
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics canvas = Graphics.FromImage(bitmap);
            canvas.Clear(color.ToColor());
            canvas.Dispose();
            return bitmap;
        }
    }

    public UniqueValueColorSetting(double value, string name, ARGB color)
    {
        Value = value;
        Name = name;
        this.color = color;
    }
}
