/*
 * Holds the ordered set of calculator inputs and turns them into one bundle of per-pixel readers.
 * CreateInputsPixels asks each input, in array order, for its reader, passing its position and the
 * total count. It then wraps the results together with the pixel index in a
 * RasterCalculatorInputsPixels. Dispose disposes every held input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Collection of inputhandlers that feed the <see cref="RasterCalculator"/>.
    /// </summary>
    public sealed class RasterCalculatorInputs : IEnumerable<RasterCalculatorInput>, IDisposable
    {
        private readonly RasterCalculatorInput[] inputs;

        /// <summary>
        /// Creates <see cref="RasterCalculatorInputs"/> with the given inputhandlers.
        /// </summary>
        public RasterCalculatorInputs(RasterCalculatorInput[]? inputs)
        {
            // A null array becomes empty, so enumeration, Dispose and CreateInputsPixels then work
            // on zero inputs.
            if (inputs == null)
            {
                inputs = [];
            }

            this.inputs = inputs;
        }

        #region IEnumerable

        public IEnumerator<RasterCalculatorInput> GetEnumerator()
        {
            return ((IEnumerable<RasterCalculatorInput>)inputs).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return inputs.GetEnumerator();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            foreach (var input in inputs)
            {
                input.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Creates <see cref="RasterCalculatorInputsPixels"/> for the given pixel index via <see cref="RasterCalculatorInput.CreateInputPixels"/>.
        /// </summary>
        public RasterCalculatorInputsPixels CreateInputsPixels(PixelIndex pixelIndex)
        {
            RasterCalculatorInputPixels[] inputPixels = new RasterCalculatorInputPixels[inputs.Length];

            for (int i = 0; i < inputPixels.Length; i++)
            {
                // The index i passed here matches the reader's slot in the returned array.
                inputPixels[i] = inputs[i].CreateInputPixels(i, inputPixels.Length, pixelIndex);
            }

            return new RasterCalculatorInputsPixels(pixelIndex, inputPixels);
        }
    }
}
