using System.Drawing;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Drawing;

/// <summary>
/// A 32-bit colour laid out in memory as Rgba8888 pixels: red, green, blue, alpha.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RGBA {
    public byte R;
    public byte G;
    public byte B;
    public byte A;

    public RGBA(byte red, byte green, byte blue, byte alpha) {
        R = red;
        G = green;
        B = blue;
        A = alpha;
    }

    public RGBA(Color color) : this(color.R, color.G, color.B, color.A) {
    }
}
