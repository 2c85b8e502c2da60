using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// One calculator expression: C# statements run for each output pixel over the parameters
    /// (input[i] is the value of parameter i there) that set OutputBandCount output bands, through
    /// output[b], or through the single value output when SingleOutputVar is set. With
    /// ProcessAllBands, an expression over parameters without a band index is run once for each
    /// band of its first parameter's raster.
    /// </summary>
    public sealed class RasterCalculatorExpression
    {
        public readonly string Name;
        public readonly string Expression;
        public readonly List<RasterCalculatorParameter> Parameters;
        public readonly bool ProcessAllBands;
        public readonly int OutputBandCount;
        public readonly bool SingleOutputVar;

        public RasterCalculatorExpression(string name, string value, List<RasterCalculatorParameter> parameters, bool processAllBands, int outputBandCount, bool singleOutputVar = false)
        {
            Name = name;
            Expression = value;
            Parameters = parameters;
            ProcessAllBands = processAllBands;
            OutputBandCount = outputBandCount;
            SingleOutputVar = singleOutputVar;
        }
    }
}
