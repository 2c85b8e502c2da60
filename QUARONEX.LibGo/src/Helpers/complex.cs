/*
 * Immutable single-precision complex number with sequential layout: the real part comes first,
 * then the imaginary part.
 */
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers
{
    [StructLayout(LayoutKind.Sequential)]
    public readonly struct complex
    {
        public readonly float re;
        public readonly float im;

        public complex(float re, float im)
        {
            this.re = re;
            this.im = im;
        }

        /// <summary>
        /// (1+2i)(3+4i) gives 3-8 = -5 and 4+6 = 10, so the result is -5+10i.
        /// </summary>
        public static complex mult(in complex a, in complex b)
        {
            return new complex(a.re * b.re - a.im * b.im, a.re * b.im + a.im * b.re);
        }
    }
}
