/*
 * Evaluates one calculator function at each pixel and writes its first output into a single band.
 * A NaN result sets the band, the error updater and the mask to no-data; any other result is
 * written only when it differs from the stored value.
 */
using System.Diagnostics.Contracts;

using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public class RasterCalculatorSingleBandPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly RasterCalculatorFunction function;
        readonly PixelErrorUpdater errorUpdater;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;

        public RasterCalculatorSingleBandPixelProcessor(IBandPixels band, RasterCalculatorFunction function, RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.function = function;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;

            if (mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;
        }

        public RasterInformation RasterInfo { get { return function.CurrentIndex; } }

        public void ProcessPixel(int x, int y)
        {
            // The function reads the current position from its CurrentIndex, so the position must
            // be set before Compute.
            function.CurrentIndex.X = x;
            function.CurrentIndex.Y = y;

            function.Compute();

            // Only the first output value is used; any further outputs are ignored.
            double val = function._output[0];

            if (double.IsNaN(val))
            {                        
                band.SetToNoData(x, y);

                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);

                return;
            }

            double orgVal = band.GetDouble(x, y);

			// An equal value causes no write, no error update and no mask marking, so unchanged
			// pixels stay unmarked in the mask.
			if (val != orgVal)
			{
                if (errorUpdater != null)
                    errorUpdater.UpdateError(x, y, orgVal, val);

				band.SetDouble(x, y, val);	

                if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
            }
        }
    }
}
