/*
 * Converts between Vortice float colors, the ARGB byte type and System.Drawing colors, with ARGB
 * as the hub that conversions to and from System.Drawing pass through. Float colors are treated as
 * linear and bytes as sRGB-encoded. Color channels therefore pass through the sRGB curve in each
 * direction, while alpha is only rescaled between 0–1 and 0–255.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.View3D.Helpers;

using DrawingColor = System.Drawing.Color;
using Vortice.Mathematics;
using Color3 = Vortice.Mathematics.Color3;
using Color4 = Vortice.Mathematics.Color4;
using System.Runtime.CompilerServices;

public static class ColorConversions
{
    // Value to System.Drawing

    public static DrawingColor ToColor(this in Color4 color)
    {
        // Goes through ToARGB, so the channels are sRGB-encoded and rounded to bytes before
        // ToNamedColor builds the result.
        return color.ToARGB().ToNamedColor();
    }

    public static DrawingColor ToColor(this in Color3 color)
    {
        return color.ToARGB().ToNamedColor();
    }


    // System.Drawing to Value

    public static Color4 ToColor4(this DrawingColor color)
    {
        return new ARGB(color.A, color.R, color.G, color.B).ToColor4();
    }

    public static Color3 ToColor3(this DrawingColor color)
    {
        return new ARGB(color.A, color.R, color.G, color.B).ToColor3();
    }


    // Color4 to Color3

    public static Color3 ToColor3(this Color4 color)
    {
        // Drops alpha and copies the channels unchanged; no gamma conversion happens between the
        // two float types.
        return new Color3(color.R, color.G, color.B);
    }


    // Value to Value

    public static ARGB ToARGB(this in Color4 color)
    {
        return new ARGB(float2byte(color.A), linear2bsrgb(color.R), linear2bsrgb(color.G), linear2bsrgb(color.B));
    }

    public static ARGB ToARGB(this in Color3 color)
    {
        // A Color3 has no alpha, so the result is always fully opaque.
        return new ARGB(255, linear2bsrgb(color.R), linear2bsrgb(color.G), linear2bsrgb(color.B));
    }

    public static Color4 ToColor4(this ARGB color)
    {
        return new Color4(bsrgb2linear(color.Red), bsrgb2linear(color.Green), bsrgb2linear(color.Blue), byte2float(color.Alpha));
    }

    public static Color4 ToColor4(this in Color3 color)
    {
        return new Color4(color.R, color.G, color.B, 1f);
    }

    public static Color4 ToColor4(this in Color3 color, float alpha)
    {
        return new Color4(color.R, color.G, color.B, alpha);
    }


    public static Color3 ToColor3(this ARGB color)
    {
        return new Color3(bsrgb2linear(color.Red), bsrgb2linear(color.Green), bsrgb2linear(color.Blue));
    }


    // internal helpers

    private static float bsrgb2linear(byte valB)
    {
        return MathHelper.SRgbToLinear(byte2float(valB));
    }

    private static float byte2float(byte val)
    {
        return val / 255.0f;
    }

    private static byte float2byte(float val)
    {
        // Rounds half up and clamps after the int cast: 0.5 gives 128, 1.2 gives 306 and then 255,
        // and -0.1 gives -25 and then 0.
        return (byte)MiscHelpers.Clamp((int)(val * 255 + 0.5f), 0, 255);
    }

    private static byte linear2bsrgb(float val)
    {
        return float2byte(MathHelper.LinearToSRgb(val));
    }
}
