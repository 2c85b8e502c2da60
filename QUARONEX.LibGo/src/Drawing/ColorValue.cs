/*
 * Color with double-precision channels on the 0–255 scale, used for sampling and blending before
 * rounding to bytes. getLinear and getBilinear interpolate directly from raw 32-bit pixel memory
 * laid out as blue, green, red, alpha. The ToARGB and ToColor methods round the result back to
 * bytes.
 */
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Drawing
{
    public struct ColorValue
    {
        public double Red;
        public double Green;
        public double Blue;
        public double Alpha;

        [Pure]
        public byte RedB
        {
            // Adds 0.5 before the truncating cast, so 127.5 rounds to 128. Channels are expected
            // inside 0–255.
            get { return (byte) (Red + .5); }
        }
        [Pure]
        public byte GreenB
        {
            get { return (byte) (Green + .5); }
        }
        [Pure]
        public byte BlueB
        {
            get { return (byte)(Blue + .5); }
        }
        [Pure]
        public byte AlphaB
        {
            get { return (byte)(Alpha + .5); }
        }

        public ColorValue(double Red, double Green, double Blue, double Alpha)
        {
            this.Red = Red;
            this.Green = Green;
            this.Blue = Blue;
            this.Alpha = Alpha;
        }

        /// <summary>
        /// Clamps to 0–255, while CropUpper and CropLower clamp one side only.
        /// </summary>
        public static double CropBoth(double val)
        {
            if (val < 0) return 0;
            if (val > 255) return 255;
            return val;
        }

        public static double CropUpper(double val)
        {
            if (val > 255) return 255;
            return val;
        }

        public static double CropLower(double val)
        {
            if (val < 0) return 0;
            return val;
        }

        /// <summary>
        /// yPos is the byte offset of the row and X a fractional pixel column. X 2.3 gives x1 3, so
        /// pixel 2 weighs 0.7 and pixel 3 weighs 0.3. For a whole X the next pixel is still read
        /// with weight zero and must be addressable.
        /// </summary>
        public static unsafe ColorValue getLinear(byte* from, int yPos, double X)
        {
            int x1 = (int)(X + 1d);
            double alpha1 = x1 - X;
            double alpha2 = 1.0d - alpha1;

            int pos = yPos + (x1 - 1) * 4;

            return new ColorValue
                   {
                       Blue = alpha1 * from[pos + 0] + alpha2 * from[pos + 4],
                       Green = alpha1 * from[pos + 1] + alpha2 * from[pos + 5],
                       Red = alpha1 * from[pos + 2] + alpha2 * from[pos + 6],
                       Alpha = alpha1 * from[pos + 3] + alpha2 * from[pos + 7]
                   };
        }

        /// <summary>
        /// Blends the four pixels around (X, Y) with weights that sum to 1, where stride is the row
        /// length in bytes. X 1.25 and Y 0.5 give the top-left pixel (1, 0) a weight of 0.75 × 0.5
        /// = 0.375.
        /// </summary>
        public static unsafe ColorValue getBilinear(byte* from, int stride, double X, double Y)
        {
            int x1 = (int)(X + 1d);
            int y1 = (int)(Y + 1d);

            double alphaX1 = x1 - X;
            double alphaY1 = y1 - Y;

            double alphaX2 = 1.0d - alphaX1;
            double alphaY2 = 1.0d - alphaY1;

            ColorValue res;
            double temp = alphaX1 * alphaY1;
            int pos = (stride * (y1 - 1)) + (x1 - 1) * 4;
            res.Blue = temp * from[pos + 0];
            res.Green = temp * from[pos + 1];
            res.Red = temp * from[pos + 2];
            res.Alpha = temp * from[pos + 3];

            temp = alphaX2 * alphaY1;
            pos = (stride*(y1 - 1)) + x1*4;
            res.Blue += temp * from[pos + 0];
            res.Green += temp * from[pos + 1];
            res.Red += temp * from[pos + 2];
            res.Alpha += temp * from[pos + 3];

            temp = alphaX1 * alphaY2;
            pos = (stride * y1) + (x1 - 1) * 4;
            res.Blue += temp * from[pos + 0];
            res.Green += temp * from[pos + 1];
            res.Red += temp * from[pos + 2];
            res.Alpha += temp * from[pos + 3];

            temp = alphaX2 * alphaY2;
            pos = (stride * y1) + x1 * 4;
            res.Blue += temp * from[pos + 0];
            res.Green += temp * from[pos + 1];
            res.Red += temp * from[pos + 2];
            res.Alpha += temp * from[pos + 3];
            return res;
        }

        public byte GetAlphaB(ref bool hasTransparentPixels)
        {
            byte alpha = AlphaB;
            // The flag is only ever set, never cleared, so one variable can collect the result
            // over a whole image.
            hasTransparentPixels = hasTransparentPixels || alpha != 255;
            return alpha;
        }

        public ARGB ToARGB()
        {
            return new ARGB(AlphaB, RedB, GreenB, BlueB);
        }

        public ARGB ToARGB(ref bool hasTransparentPixels)
        {
            return new ARGB(GetAlphaB(ref hasTransparentPixels),RedB , GreenB, BlueB);
        }

        public Color ToColor()
        {
            return ToARGB().ToColor();
        }
    }

    public static class ColorValueExtensions
    {
        /// <summary>
        /// Scales the color channels by alpha/255 and leaves Alpha unchanged, so red 200 with alpha
        /// 51 becomes 40.
        /// </summary>
        public static void PreMultiply(this ref ColorValue _this)
        {
            var alpha = _this.Alpha / 255.0;
            _this.Red *= alpha;
            _this.Green *= alpha;
            _this.Blue *= alpha;
        }
    }
}
