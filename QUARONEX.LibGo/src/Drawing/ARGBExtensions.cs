/*
 * Converts ARGB colours to a packed 0xAARRGGBB int, to System.Drawing colours, to HSV and to RGBA
 * channel order.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Drawing
{
    public static class ARGBExtensions
    {
        public static Color ToColor(this in ARGB _this)
        {
            return Color.FromArgb(_this.ToPackedValue());
        }

        public static Color ToNamedColor(this in ARGB _this)
        {
            return FixedColors.GetNamedColorIfPossible(_this.ToPackedValue());
        }

        /// <summary>
        /// Packs alpha, red, green and blue from the high byte down. Alpha 255 with red 16, green
        /// 32 and blue 48 gives 0xFF102030, a negative int because the alpha byte sets the sign
        /// bit.
        /// </summary>
        public static int ToPackedValue(this in ARGB _this)
        {
            return (_this.Alpha << 24) | (_this.Red << 16) | (_this.Green << 8) | _this.Blue;
        }

        /// <summary>
        /// Hue comes out in degrees in [0, 360), and value is the largest channel over 255. Orange
        /// (255, 128, 0) gives hue 60 × 0.502 ≈ 30.1, saturation 1 and value 1. Ties on the maximum
        /// go to red first, then green.
        /// </summary>
        public static AHSV ToHSV(this in ARGB _this)
        {
            double max, min;
            double r, g, b;

            r = (double)_this.Red / byte.MaxValue;
            g = (double)_this.Green / byte.MaxValue;
            b = (double)_this.Blue / byte.MaxValue;
            max = Math.Max(r, Math.Max(g, b));
            min = Math.Min(r, Math.Min(g, b));

            double hue = 0;
            if (max == min)
            {
                hue = 0;
            }
            else if (max == r && g >= b)
            {
                hue = 60.0 * (g - b) / (max - min);
            }
            else if (max == r && g < b)
            {
                hue = 60.0 * (g - b) / (max - min) + 360.0;
            }
            else if (max == g)
            {
                hue = 60.0 * (b - r) / (max - min) + 120;
            }
            else if (max == b)
            {
                hue = 60.0 * (r - g) / (max - min) + 240;
            }

            // A black input has max 0, and the check avoids dividing by it; grey inputs end up
            // with hue 0 and saturation 0.
            double saturation = max == 0 ? 0.0 : (1.0 - (double)min / max);

            return new AHSV(_this.Alpha, (float)hue, (float)(saturation), (float)max);
        }

        public static RGBA ToRGBA(this in ARGB _this)
        {
            return new RGBA(red: _this.Red, green: _this.Green, blue: _this.Blue, alpha: _this.Alpha);
        }
    }
}
