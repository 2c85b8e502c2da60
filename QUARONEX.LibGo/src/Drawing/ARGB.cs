using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Drawing;

/// <summary>
/// A 32-bit colour laid out in memory as the pixels of a Format32bppArgb bitmap (Bgra8888):
/// blue, green, red, alpha, so spans over locked bitmap data can be read and written as ARGB.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ARGB : IEquatable<ARGB> {
    public byte Blue;
    public byte Green;
    public byte Red;
    public byte Alpha;

    public ARGB(byte alpha, byte red, byte green, byte blue) {
        Alpha = alpha;
        Red = red;
        Green = green;
        Blue = blue;
    }

    public ARGB(Color color) : this(color.A, color.R, color.G, color.B) {
    }

    public readonly Color ToColor() => ARGBExtensions.ToColor(this);

    [Pure]
    public readonly bool Equals(ARGB other) =>
        Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;

    [Pure]
    public override readonly bool Equals(object obj) => obj is ARGB other && Equals(other);

    public static bool operator ==(in ARGB left, in ARGB right) => left.Equals(right);

    public static bool operator !=(in ARGB left, in ARGB right) => !left.Equals(right);

    [Pure]
    public override readonly int GetHashCode() => this.ToPackedValue();

    [Pure]
    public override readonly string ToString() =>
        $"(A={Alpha} R={Red} G={Green} B={Blue})";
}
