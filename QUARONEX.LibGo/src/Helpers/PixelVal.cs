/*
 * Holds one double per plane for a pixel. With ignoreShade set, ValueWasChanged rescales the
 * values to unit length so only their ratios remain, as (3, 4) becomes (0.6, 0.8).
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Helpers
{
    public class PixelVal
    {
        public readonly bool ignoreShade;
        public readonly int planeCnt;
        protected readonly double[] vals;

        public PixelVal(bool _ignoreShade, int _planeCnt)
        {
            ignoreShade = _ignoreShade;
            planeCnt = _planeCnt;
            vals = new double[planeCnt];
        }

        public PixelVal(params double[] _vals) : this(false, _vals) { }

        /// <summary>
        /// The values are copied into the instance's own array.
        /// </summary>
        public PixelVal(bool _ignoreShade, params double[] _vals) : this(_ignoreShade, _vals.Length)
        {
            _vals.CopyTo(vals, 0);
        }

        /// <summary>
        /// Setting a value does not rescale it; that only happens in ValueWasChanged.
        /// </summary>
        public double this[int p]
        {
            get { return vals[p]; }
            set { vals[p] = value; }
        }

        private void Normalize()
        {
            double length = 0;
            for (int n = 0; n < vals.Length; n++)
            {
                length += vals[n] * vals[n];
            }
            // All-zero values stay zero, since the fill value works out to 0.
            if (length == 0d)
            {
                var fillVal = Math.Sqrt(length / vals.Length);
                for (int n = 0; n < vals.Length; n++)
                {
                    vals[n] = fillVal;
                }
                return;
            }
            length = Math.Sqrt(length);
            for (int n = 0; n < vals.Length; n++)
            {
                vals[n] = vals[n] / length;
            }
        }

        public virtual void ValueWasChanged()
        {
            if (ignoreShade)
            {
                Normalize();
            }
        }
    }
}
