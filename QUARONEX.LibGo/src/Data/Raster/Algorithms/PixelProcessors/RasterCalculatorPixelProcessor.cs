/*
 * Evaluates a list of calculator functions at each pixel and writes their outputs into a
 * multi-band raster, one band for each output value.
 */
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class RasterCalculatorPixelProcessor : IPixelProcessor
    {
        readonly RasterPixels raster;
        readonly RasterCalculatorFunction[] functions;
        readonly PixelIndex pixelIndex;

        public RasterCalculatorPixelProcessor(RasterPixels raster, RasterCalculatorFunction[] functions)
        {
            this.raster = raster;
            this.functions = functions;
            // The position is passed through the first function's CurrentIndex object, which also
            // serves as RasterInfo; an empty array throws here.
            this.pixelIndex = functions[0].CurrentIndex;
        }

        public RasterInformation RasterInfo { get { return pixelIndex; } }

        public void ProcessPixel(int x, int y)
        {
            pixelIndex.X = x;
            pixelIndex.Y = y;

            int bandNumber = 0;
            double[] rowVals;

            foreach (var f in functions)
            {
                f.Compute();

                rowVals = f._output;

                // Bands are numbered across all outputs in order: a function with two outputs
                // followed by one with a single output fills bands 0, 1 and 2. NaN outputs become
                // no-data.
                for (int i = 0; i < rowVals.Length; i++)
                { 
                    if (double.IsNaN(rowVals[i]))
                        raster[bandNumber].SetToNoData(x, y);
                    else
                        raster[bandNumber].SetDouble(x, y, rowVals[i]);

                    bandNumber++;
                }
            }
        }
    }
}
