/*
 * Builds a raster calculator from the listed expressions. The output grid's size, pixel type,
 * no-data value, origin, cell size and reference system each come from a set setting, or else from
 * the raster of the first parameter found across the expressions. Each expression becomes one or
 * more runs; a run is one function whose output bands follow those of the runs before it. All
 * expressions are compiled together into one assembly, one class each. Every run gets its inputs
 * from a shared input creator and a creator that instantiates its expression's compiled class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Sets up a <see cref="RasterCalculator"/> from expressions: the output grid comes from the
    /// settings that are set, the rest from the first parameter's raster; each expression is
    /// compiled (with the registered C# compiler) into a <see cref="RasterCalculatorFunction"/>
    /// whose Compute runs it, and its outputs follow those of the expressions before it.
    /// </summary>
    public sealed partial class RasterCalculatorCreator
    {
        /// <summary>
        /// Each setting that is set overrides the matching property of the first parameter's raster
        /// in the output grid.
        /// </summary>
        public Setting<DVector2> Origin { get; set; }
        public Setting<DVector2> CellSize { get; set; }
        public Setting<Size> Size { get; set; }
        public Setting<ISpatRef> SpatRef { get; set; }
        public Setting<RasterPixelType> PixelType { get; set; }
        public Setting<double?> NoDataValue { get; set; }

        /// <summary>
        /// Whether the parameters' band indices are given per expression; otherwise a parameter
        /// without a band index reads band 0 of a single-band raster.
        /// </summary>
        public bool BandSpecificExpressions { get; set; }

        public List<RasterCalculatorExpression> Expressions { get; } = new List<RasterCalculatorExpression>();

        public RasterCalculator CreateRasterCalculator(IAskToCreatePyramid askToCreatePyramid = null)
        {
            if (Expressions.Count == 0)
                throw new Exception("No expression defined");

            // The first parameter of the earliest expression that has one; expressions with a null
            // parameter list are skipped.
            RasterInformation first = Expressions.SelectMany(e => e.Parameters ?? Enumerable.Empty<RasterCalculatorParameter>()).FirstOrDefault()?.RasterInfo;
            if (first == null && !(Origin.IsSet && CellSize.IsSet && Size.IsSet && PixelType.IsSet))
                throw new Exception("The output raster is not defined: no input and not all of origin, cell size, size and pixel type set.");

            // (expression, band index read from parameters without one) of each function, in output order
            var runs = new List<(RasterCalculatorExpression Expression, int BandIndex)>();
            foreach (var expression in Expressions)
            {
                int runCount = 1;
                // With three bands in the first parameter's raster, this gives runs with band
                // indices 0, 1 and 2 of the same expression.
                if (expression.ProcessAllBands && !BandSpecificExpressions && expression.Parameters != null && expression.Parameters.Count > 0)
                    runCount = expression.Parameters[0].RasterInfo.BandCount;
                for (int b = 0; b < runCount; b++)
                    runs.Add((expression, b));
            }

            var size = Size.IsSet ? Size.Value : new Size(first.Width, first.Height);
            // Output band count example: expression A over a 3-band raster with ProcessAllBands
            // and 1 output band, then expression B with 2 output bands, gives runs A0, A1, A2, B0
            // and 1+1+1+2 = 5 bands.
            var targetInfo = new RasterInformation(size.Width, size.Height,
                PixelType.IsSet ? PixelType.Value : first.PixelType,
                NoDataValue.IsSet ? NoDataValue.Value : first.NullableNoDataValue,
                runs.Sum(r => r.Expression.OutputBandCount),
                Origin.IsSet ? Origin.Value : first.Origin,
                CellSize.IsSet ? CellSize.Value : first.CellSize,
                SpatRef.IsSet ? SpatRef.Value : first?.SpatRef);

            // Compiled once per expression, not per run; the runs of one expression share its
            // class.
            var functionTypes = compile();

            var inputCreator = new RasterCalculatorInputCreator(targetInfo) { AskToCreatePyramid = askToCreatePyramid };
            var functionCreators = new List<RasterCalculatorFunctionCreator>();
            // If any step fails, the creators made so far and the input creator are disposed
            // before rethrowing; on success the returned calculator receives them.
            try
            {
                foreach (var (expression, bandIndex) in runs)
                {
                    var inputs = inputCreator.CreateInputs(expression.Parameters ?? new List<RasterCalculatorParameter>(), bandIndex, BandSpecificExpressions);
                    // IndexOf maps the run's expression back to its position, which is also the
                    // index of its class from compile.
                    functionCreators.Add(new CompiledFunctionCreator(inputs, expression.OutputBandCount, functionTypes[Expressions.IndexOf(expression)]));
                }
                return new RasterCalculator(inputCreator, functionCreators.ToArray());
            }
            catch
            {
                foreach (var fc in functionCreators)
                    fc.Dispose();
                inputCreator.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Compiles every expression into its own function class in one assembly.
        /// </summary>
        private Type[] compile()
        {
            var code = new Dictionary<string, string>();
            var classNames = new string[Expressions.Count];
            string baseName = typeof(RasterCalculatorFunction).FullName;
            for (int i = 0; i < Expressions.Count; i++)
            {
                var expression = Expressions[i];
                // Names by index so that two expressions with the same Name still give distinct
                // classes.
                classNames[i] = "Expression" + i.ToString();
                var sb = new StringBuilder();
                sb.AppendLine("namespace QUARONEX.LibGo.Data.Raster.Algorithms.Compiled");
                sb.AppendLine("{");
                sb.AppendLine($"public sealed class {classNames[i]} : global::{baseName}");
                sb.AppendLine("{");
                // The constructor signature must match the Activator call in
                // CompiledFunctionCreator, which passes (input, output).
                sb.AppendLine($"public {classNames[i]}(global::{typeof(RasterCalculatorInputsPixels).FullName} input, double[] output) : base(input, output) {{ }}");
                // a parameter's name stands for its value at the current pixel
                var parameters = expression.Parameters ?? new List<RasterCalculatorParameter>();
                for (int p = 0; p < parameters.Count; p++)
                {
                    string parameterName = parameters[p].ParameterName;
                    // Only names that are valid identifiers get a property, and only for their
                    // first occurrence; later duplicates and other names are still reachable as
                    // input[p].
                    if (parameterName != null && System.Text.RegularExpressions.Regex.IsMatch(parameterName, "^[A-Za-z_][A-Za-z0-9_]*$")
                        && parameters.FindIndex(q => q.ParameterName == parameterName) == p)
                        sb.AppendLine($"private double {parameterName} => input[{p}];");
                }
                sb.AppendLine("public override void Compute()");
                sb.AppendLine("{");
                // unset outputs stay unwritten (NaN)
                sb.AppendLine("for (int outputIndex = 0; outputIndex < _output.Length; outputIndex++) _output[outputIndex] = NoData;");
                // The expression assigns the local output; the finally writes it to _output[0]
                // even when the expression returns early.
                if (expression.SingleOutputVar)
                    sb.AppendLine("double output = NoData; try {");
                // Makes compiler error positions count from the expression's own first line rather
                // than from the generated wrapper.
                sb.AppendLine("#line 1");
                sb.AppendLine(expression.Expression);
                sb.AppendLine("#line default");
                if (expression.SingleOutputVar)
                    sb.AppendLine("} finally { _output[0] = output; }");
                sb.AppendLine("}");
                sb.AppendLine("}");
                sb.AppendLine("}");
                // The key is expression.Name (or the class name) plus the index, so duplicate
                // names still give distinct keys and Add does not throw.
                code.Add((expression.Name ?? classNames[i]) + "_" + i.ToString() + ".cs", sb.ToString());
            }

            // Types whose assemblies the compiled code may use; Distinct drops any that the
            // scripting types repeat.
            var usedTypes = new List<Type> { typeof(RasterCalculatorFunction), typeof(Math) };
            usedTypes.AddRange(ScriptCompiler.GetScriptingTypes());
            Assembly assembly = ScriptCompiler.CompileCode(code, usedTypes.Distinct().ToArray(), false);
            // throwOnError is true, so a missing class fails here rather than yielding null.
            return classNames.Select(n => assembly.GetType("QUARONEX.LibGo.Data.Raster.Algorithms.Compiled." + n, true)).ToArray();
        }

        /// <summary>
        /// Makes functions of a compiled expression class.
        /// </summary>
        private sealed class CompiledFunctionCreator : RasterCalculatorFunctionCreator
        {
            private readonly Type functionType;

            public CompiledFunctionCreator(RasterCalculatorInputs inputs, int outputCount, Type functionType)
                : base(inputs, outputCount)
            {
                this.functionType = functionType;
            }

            /// <summary>
            /// Calls the generated (input, output) constructor of the expression's class.
            /// </summary>
            protected override RasterCalculatorFunction CreateFunction(RasterCalculatorInputsPixels input, double[] output)
                => (RasterCalculatorFunction)Activator.CreateInstance(functionType, input, output);
        }
    }
}
