/*
 * Holds a colour as an alpha byte plus float hue, saturation and value. It compares and hashes
 * those four fields exactly, and converts them back to ARGB with the six-sector HSV formula. Both
 * the Color result and the named-Color result are built from that ARGB value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing;

public partial struct AHSV : IEquatable<AHSV> {
    public byte Alpha;
    /// <summary>
    /// Hue is in degrees. ToRGB splits it into 60-degree sectors and sets channels only for sectors
    /// 0 to 5, so any hue outside [0, 360), such as 360 or -10, gives black with the stored alpha.
    /// </summary>
    public float Hue;
    /// <summary>
    /// Saturation and value are fractions, and ToRGB scales channels by 255, so both belong in 0 to
    /// 1.
    /// </summary>
    public float Saturation;
    public float Value;

    public AHSV(Color color) {
        // The whole struct is replaced by the result of ARGB.ToHSV.
        this = new ARGB(color).ToHSV();
    }

    public AHSV(byte A, float H, float S, float V) {
        Hue = H;
        Saturation = S;
        Value = V;
        Alpha = A;
    }

    /// <summary>
    /// All four fields are compared exactly, so a tiny float difference left by a round trip makes
    /// two colours unequal.
    /// </summary>
    public static bool operator ==(in AHSV left, in AHSV right) =>
        left.Alpha == right.Alpha &&
        left.Hue == right.Hue &&
        left.Saturation == right.Saturation &&
        left.Value == right.Value;

    public static bool operator !=(in AHSV left, in AHSV right) =>
        left.Alpha != right.Alpha ||
        left.Hue != right.Hue ||
        left.Saturation != right.Saturation ||
        left.Value != right.Value;

    [Pure]
    public override readonly int GetHashCode() =>
        (((Alpha.GetHashCode() * 397) ^ Hue.GetHashCode()) * 397 ^
         Saturation.GetHashCode()) * 397 ^ Value.GetHashCode();

    [Pure]
    public override readonly string ToString() =>
        $"(A={Alpha} H={Hue} S={Saturation} V={Value})";

    public readonly ARGB ToRGB() {
        double r = 0;
        double g = 0;
        double b = 0;

        // Zero saturation gives gray: every channel equals Value and hue is ignored.
        if (Saturation == 0) {
            r = g = b = Value;
        } else {
            // Example: H=90, S=1, V=1 gives sectorPos 1.5, sector 1, fraction 0.5, p=0, q=0.5 and
            // t=0.5, so case 1 yields r=0.5, g=1, b=0.
            var sectorPos = Hue / 60.0;
            var sectorNumber = (int)Math.Floor(sectorPos);
            var fractionalSector = sectorPos - sectorNumber;
            var p = Value * (1 - Saturation);
            var q = Value * (1 - Saturation * fractionalSector);
            var t = Value * (1 - Saturation * (1 - fractionalSector));
            switch (sectorNumber) {
                case 0:
                    r = Value;
                    g = t;
                    b = p;
                    break;

                case 1:
                    r = q;
                    g = Value;
                    b = p;
                    break;

                case 2:
                    r = p;
                    g = Value;
                    b = t;
                    break;

                case 3:
                    r = p;
                    g = q;
                    b = Value;
                    break;

                case 4:
                    r = t;
                    g = p;
                    b = Value;
                    break;

                case 5:
                    r = Value;
                    g = p;
                    b = q;
                    break;
            }
        }

        // Adding 0.5 before the byte cast rounds to nearest, so 0.5 becomes 128.
        return new ARGB(Alpha, (byte)(255.0 * r + 0.5),
            (byte)(255.0 * g + 0.5), (byte)(255.0 * b + 0.5));
    }

    public readonly Color ToColor() => ToRGB().ToColor();

    public readonly Color ToNamedColor() => ToRGB().ToNamedColor();
}
