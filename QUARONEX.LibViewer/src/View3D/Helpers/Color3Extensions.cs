/*
 * Per-channel color arithmetic without clamping: Negated returns one minus each channel, so 0.25
 * becomes 0.75 but 1.5 becomes -0.5, and Multiplied scales per channel or uniformly.
 */
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class Color3Extensions
{
    public static Color3 Negated(this in Color3 value) => new (1f - value.R, 1f - value.G, 1f - value.B);

    public static Color3 Multiplied(this in Color3 value, in Color3 scale) => new (value.R * scale.R, value.G * scale.G, value.B * scale.B);

    public static Color3 Multiplied(this in Color3 value, float scale) => new (value.R * scale, value.G * scale, value.B * scale);
}
