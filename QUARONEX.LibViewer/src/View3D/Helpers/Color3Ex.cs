/*
 * Holds preset linear RGB colors as readonly fields and clamps a color channel by channel. The
 * out-parameter Clamp does the work and the returning overload wraps it, so both give the same
 * result.
 */
using QUARONEX.LibGo.Helpers;
using Vortice.Mathematics;
using Color3 = Vortice.Mathematics.Color3;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class Color3Ex
{
    public static readonly Color3 Black3 = new (0f, 0f, 0f);
    public static readonly Color3 White3 = new (1f, 1f, 1f);
    public static readonly Color3 Red3 = new (1f, 0f, 0f);
    public static readonly Color3 Green3 = new (0f, 0.216f, 0f);
    public static readonly Color3 Lime3 = new (0f, 1f, 0f);
    public static readonly Color3 Blue3 = new (0f, 0f, 1f);
    public static readonly Color3 Yellow3 = new (1f, 1f, 0f);
    public static readonly Color3 Magenta3 = new (1f, 0f, 1f);
    public static readonly Color3 Cyan3 = new (0f, 1f, 1f);

    /// <summary>
    /// Each channel is first capped at max and then raised to min, so when a min channel exceeds
    /// its max the min wins: value 0.5 with min 0.6 and max 0.4 gives 0.4, then 0.6.
    /// </summary>
    [SafeMultiRef]
    public static void Clamp(in Color3 value, in Color3 min, in Color3 max, out Color3 result)
    {
        var r = value.R;
        r = r > max.R ? max.R : r;
        r = r < min.R ? min.R : r;

        var g = value.G;
        g = g > max.G ? max.G : g;
        g = g < min.G ? min.G : g;

        var b = value.B;
        b = b > max.B ? max.B : b;
        b = b < min.B ? min.B : b;

        result = new Color3(r, g, b);
    }

    public static Color3 Clamp(in Color3 value, in Color3 min, in Color3 max)
    {
        Clamp(in value, in min, in max, out Color3 result);
        return result;
    }
}
