using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Pixel values of all inputs of a <see cref="RasterCalculator"/> at a certain pixelposition.
    /// </summary>
    public sealed class RasterCalculatorInputsPixels : IEnumerable<RasterCalculatorInputPixels>, IDisposable
    {
        /// <summary>
        /// Holds the per-input pixel handlers in input order, so index i of every value array below
        /// belongs to inputs[i].
        /// </summary>
        private readonly RasterCalculatorInputPixels[] inputs;

        public readonly PixelIndex CurrentIndex;
        private readonly double[] cachedCurrentValue;
        private double[]? cachedOtherValue;
        private double[]? cachedInterpolatedValue;

        /// <summary>
        /// int.MinValue marks "nothing cached yet", so the first read of any position always fills
        /// the cache.
        /// </summary>
        private int cachedCurrentIndexX = int.MinValue;
        private int cachedCurrentIndexY = int.MinValue;
        private int cachedOtherIndexX = int.MinValue;
        private int cachedOtherIndexY = int.MinValue;
        /// <summary>
        /// double.MinValue plays the same role for the sub-pixel cache; a NaN coordinate never
        /// equals itself and would refetch on every call.
        /// </summary>
        private double cachedInterpolatedX = double.MinValue;
        private double cachedInterpolatedY = double.MinValue;

        public readonly int Length;

        /// <summary>
        /// Creates <see cref="RasterCalculatorInputsPixels"/> with the given index and inputhandlers.
        /// </summary>
        public RasterCalculatorInputsPixels(PixelIndex currentIndex, params RasterCalculatorInputPixels[] inputs)
        {
            // A null params array becomes empty, giving Length 0 and empty value arrays instead of
            // a null reference.
            inputs ??= [];
            this.CurrentIndex = currentIndex;
            this.inputs = inputs;

            // Allocated once and refilled in place, so callers holding the returned array see it
            // change when CurrentIndex moves.
            this.cachedCurrentValue = new double[inputs.Length];

            this.Length = inputs.Length;
        }

        /// <summary>
        /// Returns the <see cref="CurrentValue"/>.
        /// </summary>
        public static implicit operator double[](RasterCalculatorInputsPixels d) => d.CurrentValue;

        /// <summary>
        /// The values of all inputs at <see cref="CurrentIndex"/>, could be NaN if no data.
        /// </summary>
        public double[] CurrentValue
        {
            get
            {
                // CurrentIndex is mutable and shared, so the cache is keyed on its X and Y at read
                // time rather than on this instance.
                if (cachedCurrentIndexX != CurrentIndex.X ||
                    cachedCurrentIndexY != CurrentIndex.Y)
                {
                    for (int i = 0; i < cachedCurrentValue.Length; i++)
                    {
                        cachedCurrentValue[i] = inputs[i].CurrentValue;
                    }

                    cachedCurrentIndexX = CurrentIndex.X;
                    cachedCurrentIndexY = CurrentIndex.Y;
                }
                return cachedCurrentValue;
            }
        }

        /// <summary>
        /// Input handler with the given index.
        /// </summary>
        public RasterCalculatorInputPixels this[int i]
        {
            get { return inputs[i]; }
        }

        /// <summary>
        /// Input values at the given pixel index, could be NaN if no data.
        /// </summary>
        public double[] this[int x, int y]
        {
            get
            {
                if (cachedOtherIndexX != x ||
                    cachedOtherIndexY != y)
                {
                    // A fresh array per new position, unlike cachedCurrentValue, so a result
                    // already handed out keeps its values after another position is read.
                    cachedOtherValue = new double[inputs.Length];
                    for (int i = 0; i < cachedOtherValue.Length; i++)
                    {
                        cachedOtherValue[i] = inputs[i][x, y];
                    }

                    cachedOtherIndexX = x;
                    cachedOtherIndexY = y;
                }

                // Never null here, because the sentinel position can not match a real request on
                // the first call.
                return cachedOtherValue!;
            }
        }

        /// <summary>
        /// Input values at the given sub-pixel position (interpolated with the inputs resampling-types), could be NaN if no data.
        /// </summary>
        public double[] this[double x, double y]
        {
            get
            {
                if (cachedInterpolatedX != x ||
                    cachedInterpolatedY != y)
                {
                    // Allocated fresh for the same reason as cachedOtherValue.
                    cachedInterpolatedValue = new double[inputs.Length];
                    for (int i = 0; i < cachedInterpolatedValue.Length; i++)
                    {
                        cachedInterpolatedValue[i] = inputs[i][x, y];
                    }

                    cachedInterpolatedX = x;
                    cachedInterpolatedY = y;
                }

                return cachedInterpolatedValue!;
            }
        }

        #region IEnumerable

        public IEnumerator<RasterCalculatorInputPixels> GetEnumerator()
        {
            return ((IEnumerable<RasterCalculatorInputPixels>)inputs).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return inputs.GetEnumerator();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Disposes every handler; they own band pixel readers and copies of transforms.
        /// </summary>
        public void Dispose()
        {
            foreach (var input in inputs)
            {
                input.Dispose();
            }
        }

        #endregion
    }
}
