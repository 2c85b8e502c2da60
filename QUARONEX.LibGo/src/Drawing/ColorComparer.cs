/*
 * Comparison functions for System.Drawing colors, usable as Comparison delegates when sorting.
 */
using System.Drawing;

namespace QUARONEX.LibGo.Drawing;

public static class ColorComparer
{
    public static int CompareColorByValue(System.Drawing.Color c1, System.Drawing.Color c2)
    {
        // Packs red, green and blue into one 24-bit number, ignoring alpha, and orders it
        // descending. Pure red 0xFF0000 therefore sorts before pure blue 0x0000FF.
        var color1 = (c1.R << 16) | (c1.G << 8) | c1.B;
        var color2 = (c2.R << 16) | (c2.G << 8) | c2.B;

        if (color1 > color2) return -1;
        if (color1 < color2) return 1;

        return 0;
    }
    public static int CompareColorByHue(System.Drawing.Color c1, System.Drawing.Color c2)
    {
        // Hue, saturation and brightness come from System.Drawing and sort ascending, unlike the
        // value order above.
        var color1 = c1.GetHue();
        var color2 = c2.GetHue();
        
        if (color1 < color2) return -1;
        if (color1 > color2) return 1;
        
        return 0;
    }
    
    public static int CompareColorBySaturation(System.Drawing.Color c1, System.Drawing.Color c2)
    {
        var color1 = c1.GetSaturation();
        var color2 = c2.GetSaturation();
        
        if (color1 < color2) return -1;
        if (color1 > color2) return 1;
        
        return 0;
    }

    public static int CompareColorByBrightness(System.Drawing.Color c1, System.Drawing.Color c2)
    {
        var color1 = c1.GetBrightness();
        var color2 = c2.GetBrightness();
        
        if (color1 < color2) return -1;
        if (color1 > color2) return 1;
        
        return 0;
    }
}
