/*
 * Converts an AHSV colour to ARGB through the HSV sector formula; ToColor and ToNamedColor both go
 * through that ARGB value.
 */
using System.Drawing;
using System;

namespace QUARONEX.LibGo.Drawing
{
    public static class AHSVExtensions
    {
        /// <summary>
        /// Reads hue in degrees and saturation and value as fractions scaled by 255 at the end. For
        /// example, H 90, S 1 and V 1 give sector 1 with ff 0.5, p 0 and q 0.5, so red 0.5, green 1
        /// and blue 0. That rounds to (128, 255, 0).
        /// </summary>
        public static ARGB ToRGB(this in AHSV _this)
        {
            var H = (double)_this.Hue;
            var S = (double)_this.Saturation;
            var V = (double)_this.Value;

            double Rd, Gd, Bd;
            // Zero saturation is a grey, so all channels equal the value and hue is ignored.
            if (S == 0)
            {
                Rd = V;
                Gd = V;
                Bd = V;
            }
            else
            {
                var hh = H / 60;
                var i = (int)Math.Floor(hh);
                var ff = hh - i;
                var p = V * (1 - S);
                var q = V * (1 - (S * ff));
                var t = V * (1 - (S * (1 - ff)));

                switch (i)
                {
                    case 0:
                        Rd = V;
                        Gd = t;
                        Bd = p;
                        break;
                    case 1:
                        Rd = q;
                        Gd = V;
                        Bd = p;
                        break;
                    case 2:
                        Rd = p;
                        Gd = V;
                        Bd = t;
                        break;
                    case 3:
                        Rd = p;
                        Gd = q;
                        Bd = V;
                        break;
                    case 4:
                        Rd = t;
                        Gd = p;
                        Bd = V;
                        break;
                    case 5:
                        Rd = V;
                        Gd = p;
                        Bd = q;
                        break;
                    // A sector outside 0..5, from a hue below 0 or at least 360, gives black;
                    // alpha is still kept.
                    default:
                        Rd = 0;
                        Gd = 0;
                        Bd = 0;
                        break;
                }
            }

            // Adding 0.5 before the truncating byte cast rounds to nearest, so 0.5 becomes 128
            // rather than 127.
            return new ARGB(alpha: _this.Alpha, red: (byte)(Rd * byte.MaxValue + 0.5), green: (byte)(Gd * byte.MaxValue + 0.5), blue: (byte)(Bd * byte.MaxValue + 0.5));
        }

        public static Color ToColor(this in AHSV _this)
        {
            var rgb = _this.ToRGB();
            return rgb.ToColor();
        }

        public static Color ToNamedColor(this in AHSV _this)
        {
            var rgb = _this.ToRGB();
            return rgb.ToNamedColor();
        }
    }
}
