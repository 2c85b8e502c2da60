using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Makes, for each worker (one pixel index each), a calculator function over the pixels of its
    /// inputs that writes OutputCount output bands; owns the inputs.
    /// </summary>
    public abstract class RasterCalculatorFunctionCreator : IDisposable
    {
        public readonly RasterCalculatorInputs Inputs;
        public readonly int OutputCount;

        protected RasterCalculatorFunctionCreator(RasterCalculatorInputs inputs, int outputCount)
        {
            Inputs = inputs;
            OutputCount = outputCount;
        }

        public RasterCalculatorFunction CreateFunction(PixelIndex pixelIndex)
            => CreateFunction(Inputs.CreateInputsPixels(pixelIndex), new double[OutputCount]);

        protected abstract RasterCalculatorFunction CreateFunction(RasterCalculatorInputsPixels input, double[] output);

        public void Dispose()
        {
            Inputs.Dispose();
        }
    }

    /// <summary>
    /// Functions that run a delegate on each pixel.
    /// </summary>
    public sealed class ActionRasterCalculatorFunctionCreator : RasterCalculatorFunctionCreator
    {
        private readonly Action<RasterCalculatorFunction> action;

        public ActionRasterCalculatorFunctionCreator(RasterCalculatorInputs inputs, int outputCount, Action<RasterCalculatorFunction> action)
            : base(inputs, outputCount)
        {
            this.action = action;
        }

        protected override RasterCalculatorFunction CreateFunction(RasterCalculatorInputsPixels input, double[] output)
            => new ActionRasterCalculatorFunction(input, output, action);
    }

    /// <summary>
    /// A calculator function whose Compute runs a delegate given the function (its inputs and output).
    /// </summary>
    public sealed class ActionRasterCalculatorFunction : RasterCalculatorFunction
    {
        private readonly Action<RasterCalculatorFunction> action;

        public ActionRasterCalculatorFunction(RasterCalculatorInputsPixels input, double[] output, Action<RasterCalculatorFunction> action)
            : base(input, output)
        {
            this.action = action;
        }

        public override void Compute() => action(this);
    }

    /// <summary>
    /// One worker's functions, one per creator, sharing the worker's pixel index.
    /// </summary>
    public sealed class RasterCalculatorFunctions : IDisposable
    {
        public readonly PixelIndex PixelIndex;
        public readonly RasterCalculatorFunction[] Functions;

        public RasterCalculatorFunctions(PixelIndex pixelIndex, RasterCalculatorFunctionCreator[] creators)
        {
            PixelIndex = pixelIndex;
            Functions = new RasterCalculatorFunction[creators.Length];
            for (int i = 0; i < creators.Length; i++)
                Functions[i] = creators[i].CreateFunction(pixelIndex);
        }

        public void Dispose()
        {
            foreach (var f in Functions)
                f.Dispose();
        }
    }
}
