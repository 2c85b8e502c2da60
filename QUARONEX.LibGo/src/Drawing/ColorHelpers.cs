/*
 * Small color utilities: inversion, darkening, hex conversion and random color generation. Random
 * colors draw on a per-thread Random that each method creates lazily. The hue-based variants take
 * their hue from a per-thread RandomHue, which spreads successive hues around the color wheel so
 * that neighbours in a sequence differ strongly.
 */
using System;
using System.Drawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Drawing
{
    public static class ColorHelpers
    {
        public static Color InvertColor(Color col)
        {
            // Alpha is kept, and each color channel is mirrored, so 10 becomes 245.
            return Color.FromArgb(col.A, (byte)(255-col.R), (byte)(255-col.G), (byte)(255-col.B));
        }

        public static Color DarkerColor(Color col)
        {
            return Color.FromArgb(col.A, (byte)(col.R/2), (byte)(col.G/2), (byte)(col.B/2));
        }

        public static Color DarkerColor(Color col, double fac)
        {
            // fac must keep every product within 0–255, which Color.FromArgb requires.
            return Color.FromArgb(col.A, (int)(fac*col.R), (int)(fac*col.G), (int)(fac*col.B));
        }

        /// <summary>
        /// ThreadStatic gives every thread its own instance, starting as null, which is why each
        /// caller checks for null.
        /// </summary>
        [ThreadStatic]
        private static Random random;

        public static Color getRandomColor(byte b)
        {
            if (random == null) random = MiscHelpers.CreateNewRandom();
            // Random.Next(b) returns 0 to b-1, so b is an exclusive cap on each channel. Alpha is
            // fully opaque.
            return Color.FromArgb(random.Next(b), random.Next(b), random.Next(b));
        }

        public static ARGB getRandomARGB(byte b)
        {
            if (random == null) random = MiscHelpers.CreateNewRandom();
            return new ARGB(255, (byte)random.Next(b), (byte)random.Next(b), (byte)random.Next(b));
        }

        [ThreadStatic]
        private static RandomHue randomHue;

        /// <summary>
        /// returns "nicer" click more distinct colors than getRandomColor
        /// </summary>
        public static ARGB getRandomARGB()
        {
            if (random == null) random = MiscHelpers.CreateNewRandom();
            // Saturation and value each range from 0.5 to 0.99 in steps of 0.01, avoiding grey and
            // dark results.
            var temp = new AHSV(255,getRandomHue(), 0.5f+random.Next(50)/100.0f, 0.5f + random.Next(50) / 100.0f);
            return temp.ToRGB();
        }

        public static Color getRandomColor()
        {
            if (random == null) random = MiscHelpers.CreateNewRandom();
            AHSV opacity = new AHSV(255,getRandomHue(), 0.5f + random.Next(50) / 100.0f, 0.5f + random.Next(50) / 100.0f);
            return opacity.ToColor();
        }

        /// <summary>
        /// returns "nicer" click more distinct colors than getRandomColor
        /// </summary>
        public static float getRandomHue()
        {
            if (randomHue == null)  randomHue = new RandomHue();
            return randomHue.getRandomHue();
        }

        private class RandomHue
        {
            private int colorCounter;


            const int repeat = 32;
            int steps;
            int step;
            float stepSize;
            float last;

            public RandomHue()
            {
                if (random == null) random = MiscHelpers.CreateNewRandom();
                last = random.Next(360);
            }

            public float getRandomHue()
            {
                // Every 32 calls the cycle restarts with a random jump of 90 to 269 degrees.
                // Relative to that start, the next hues are 180, 90 and 270, then 45, 315, 225 and
                // 135. After that stepSize halves again and fills the gaps between earlier hues.
                if (colorCounter % repeat == 0)
                {
                    if (random == null) random = MiscHelpers.CreateNewRandom();
                    last += 90 + random.Next(180);
                    colorCounter = 0;
                    steps = 2;
                    step = 2;
                    stepSize = 180;
                }
                else if (colorCounter == 1) last += 180;
                else if (colorCounter == 2) last += 270;
                else if (colorCounter == 3) last += 180;
                else
                {
                    //adapting step size!
                    //repeat cycle 1,2,3,4
                    //            7,6,3,4
                    //                  15,12,11,12,         7,6,3,4
                    //                                 31,24,23,24,  15,12,11,12, 15,12,11,12,  7,6,3,4
                    if (step == steps)
                    {
                        steps *= 2;
                        step = 0;
                        stepSize = stepSize / 2;
                        last += stepSize + stepSize / 2;
                    }
                    else last += 180 + stepSize;
                    step++;
                }

                colorCounter++;
                // Keeps the hue within 0 and just under 360 as the sums grow.
                last %= 360;
                return last;
            }
        }

        public static ARGB GetColorFromHex(string hex)
        {
            // Short strings are left-padded with zeros, so "FF" reads as 0000FF, pure blue. Only
            // the first six digits are read, and alpha is always 255.
            while (hex.Length < 6)
            {
                hex = "0" + hex;
            }

            return new ARGB(255, Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16),
                Convert.ToByte(hex.Substring(4, 2), 16));
        }

        public static string GetHex(ARGB color)
        {
            // Gives six uppercase hex digits without alpha, the format GetColorFromHex reads.
            return Convert.ToHexString(new [] { color.Red, color.Green, color.Blue});
        }
    }
}
