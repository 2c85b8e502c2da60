/*
 * Preset RGBA colors with the same channel values as the Color3Ex presets. Every one is fully
 * opaque with alpha 1 except Transparent4, which is zero in all four channels, including alpha.
 */
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class Color4Ex
{
    public static readonly Color4 Transparent4 = new (0f, 0f, 0f, 0f);
    public static readonly Color4 Black4 = new (0f, 0f, 0f, 1f);
    public static readonly Color4 White4 = new (1f, 1f, 1f, 1f);
    public static readonly Color4 Red4 = new(1f, 0f, 0f, 1f);
    public static readonly Color4 Green4 = new(0f, 0.216f, 0f, 1f);
    public static readonly Color4 Lime4 = new(0f, 1f, 0f, 1f);
    public static readonly Color4 Blue4 = new (0f, 0f, 1f, 1f);
    public static readonly Color4 Yellow4 = new(1f, 1f, 0f, 1f);
    public static readonly Color4 Magenta4 = new (1f, 0f, 1f, 1f);
    public static readonly Color4 Cyan4 = new(0f, 1f, 1f, 1f);
}
