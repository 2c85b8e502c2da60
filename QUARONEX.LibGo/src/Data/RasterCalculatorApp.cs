/*
 * Builds a raster by evaluating one user expression over every band of every input raster.
 * CheckInput runs the base checks first and then adds checks for the expression and the band
 * count. RunInternal turns each input band into a calculator parameter and takes the output grid
 * from the first parameter's raster. It then adds a single expression and computes the output
 * file. RasterCalculatorConfig carries the expression options, and its GetExpression reads the
 * expression from a file when the text names an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using CommandLine;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.Data
{
    [AllowCancel]
    [System.ComponentModel.Description("RasterCalculatorApp.")]
    public class RasterCalculatorApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileOpen)]
        [Option("inputs", Required = true, HelpText = "The paths to the raster files to be processed.")]
        public IEnumerable<EventualRaster> InputRasters { get; set; }

        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
        [Option("output", Required = true, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }

        [SubOptions(new[] { "config" }, new[] { typeof(RasterCalculatorConfig) }, true, "The config.")]
        public RasterCalculatorConfig Config { get; set; }

        public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
        {
            // Each check below runs only while ok is still true. If base validation fails, neither
            // check runs, and at most one of the two messages is ever added.
            bool ok = base.CheckInput(problems, checkRequired);

            if (ok && string.IsNullOrWhiteSpace(this.Config.Expression))
            {
                problems.Add(new InvalidInputError("Invalid Expression."));
                ok = false;
            }

            if (ok && this.Config.OutputBandCount < 1)
            {
                problems.Add(new InvalidInputError("Invalid Band Count."));
                ok = false;
            }

            return ok;
        }

        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            // setup creator
            RasterCalculatorCreator creator = new RasterCalculatorCreator();
            creator.BandSpecificExpressions = false;

            // get parameters from bands of all input rasters
            var inputRasters = InputRasters.Select(p => p.Get());
            var parameters = new List<RasterCalculatorParameter>();
            foreach (var raster in inputRasters)
            {
                // Parameters follow input order and then band order. Inputs with 3 and 1 bands
                // give four parameters: bands 0 to 2 of the first raster, then band 0 of the
                // second.
                for (int i = 0; i < raster.BandCount; i++)
                {
                    parameters.Add(new RasterCalculatorParameter(raster, bandIndex: i, ResamplingTypes.NearestNeighbor));
                }
            }

            // use default output info
            var defaultRI = parameters[0].RasterInfo;
            // Origin, cell size, size and spatial reference all come from band 0 of the first
            // input raster. At least one band must exist, otherwise parameters[0] throws.
            creator.Origin = defaultRI.Origin;
            creator.CellSize = defaultRI.CellSize;
            creator.Size = new System.Drawing.Size(defaultRI.Width, defaultRI.Height);
            creator.SpatRef = new Setting<QUARONEX.LibGo.CoordinateSystems.ISpatRef>(defaultRI.SpatRef);
            // Config values win only when they are set. A null pixel type or NoData falls back to
            // the value of the first input raster.
            creator.PixelType = Config.PixelType ?? defaultRI.PixelType;
            creator.NoDataValue = Config.NoData ?? defaultRI.NullableNoDataValue;

            // add expression
            creator.Expressions.Add(new RasterCalculatorExpression
            (
                name: nameof(Config.Expression),
                value: Config.GetExpression(),
                parameters: parameters,
                processAllBands: false,
                outputBandCount: Config.OutputBandCount
            )); ;

            // create and return result
            using (var rasterCalculator = creator.CreateRasterCalculator())
            {
                // The calculator is disposed when the using block ends, after ComputeRaster has
                // written OutputRasterPath; only the returned raster is kept.
                return new RasterAppResult()
                {
                    Raster = new EventualRaster(rasterCalculator.ComputeRaster(processInfo, OutputRasterPath, RasterCreationOptions))
                };
            }
        }

        /// <summary>
        /// These options are bound under the config sub-option. Expression may be literal text or a
        /// path to an expression file.
        /// </summary>
        public class RasterCalculatorConfig
        {
            [Option("expression", HelpText = "The expression. Either a file path to an rce file or the expression string. Use output[] to set the resulting pixel values.")]
            public string Expression { get; set; }

            [Option("pixelType", HelpText = "The pixel type of the resulting raster. Leave empty to use the pixel type of the input raster.")]
            public RasterPixelType? PixelType { get; set; }

            [Option("noData", HelpText = "The overriding NoData Value. Leave empty to use NoData of the input raster.")]
            public double? NoData { get; set; }

            [Option("bandCount", Required = true, HelpText = "The resulting band count.")]
            public int OutputBandCount { get; set; }

            public string GetExpression() => GetExpression(Expression);

            /// <summary>
            /// Returns the file contents when property names an existing file, and otherwise
            /// returns property itself. A null property stays null through the ?. below.
            /// </summary>
            public static string GetExpression(string property)
            {
                string expr = property;

                // A failed read is swallowed, which leaves expr as the original text, so that text
                // is used as the expression itself.
                try
                {
                    // Didn't use File.ReadAllText() because we need to open, read and close the file immediately. Otherwise the file stays open until the expression is evaluated
                    // and will be locked.
                    if (File.Exists(expr)) { using (StreamReader sr = new StreamReader(expr)) { expr = sr.ReadToEnd(); } }
                }
                catch { }

                // The verbatim patterns are literal backslash sequences, so typed \r\n or \n text
                // becomes real line breaks. The \r\n pattern is replaced first; doing \n first
                // would break its \n part and leave the \r text behind.
                return expr?.Replace(@"\r\n", Environment.NewLine).Replace(@"\n", Environment.NewLine);
            }
        }
    }
}
