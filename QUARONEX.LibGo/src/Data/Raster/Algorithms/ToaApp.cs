/*
 * Converts a raster's pixel values band by band into scaled top-of-atmosphere reflectance and
 * writes them to a new raster of the chosen pixel type. RunInternal gathers the input raster and
 * the command-line config, turns sun elevation into a zenith angle and calls ProcessPhoto.
 * ProcessPhoto selects the typed instantiation of processPhoto from the output pixel type.
 * processPhoto checks the per-band calibration arrays, creates the output with the input's size,
 * origin, cell size and spatial reference, then fills it part by part.
 */
using System.ComponentModel;
using System.Globalization;
using CommandLine;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

[Description("ToaApp.")]
public class ToaApp : RasterCreationApp<RasterAppResult>
{
    [Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
    [PathProp(PathType.FileOpen)]
    public EventualRaster InputRaster { get; set; } = null!;

    /// <summary>
    /// Holds the calibration inputs parsed under the "config" sub-option. Gain, Bias and SolarIr
    /// are indexed by the values in UsedBands, not by output band position.
    /// </summary>
    public class ToaConfig
    {
        [Option("sunElevation", Required = true, HelpText = "The Sun Elevation in degree.")]
        public double SunElevation { get; set; } = 0;

        /// <summary>
        /// When null or empty, processPhoto replaces it with RasterHelpers.GetDefaultMapping for
        /// the input band count.
        /// </summary>
        [Option("usedBands", Required = false,
            HelpText =
                "The 0 based indices of original bands used in the input raster, or in other words, the indices of bias, gain and solorIR to be used in this process.", Separator = ';')]
        public IEnumerable<int> UsedBands { get; set; } = null!;

        [Option("gain", Required = true,
            HelpText =
                "The gain values. Use UsedBands to specify which values should be used for the input raster band combination.", Separator = ';')]
        public IEnumerable<double> Gain { get; set; } = null!;

        [Option("bias", Required = true,
            HelpText =
                "The bias values. Use UsedBands to specify which values should be used for the input raster band combination.", Separator = ';')]
        public IEnumerable<double> Bias { get; set; } = null!;

        [Option("solarIR", Required = true,
            HelpText =
                "The solarIR values. Use UsedBands to specify which values should be used for the input raster band combination.", Separator = ';')]
        public IEnumerable<double> SolarIr { get; set; } = null!;

        [Option("scaleFactor", Required = true,
            HelpText = "The Scale Factor.")]
        public double ScaleFactor { get; set; }

        [Option("noData", Required = false,
            HelpText = "The overriding NoData Value for the output. Leave null for using input raster NoData Value.")]
        public double? OverrideNoData { get; set; }

        [Option("pixelType", Default = RasterPixelType.PT_USHORT, HelpText = "The pixel type of the resulting raster.")]
        public RasterPixelType PixelType { get; set; } = RasterPixelType.PT_USHORT;
    }

    [Option("output", Required = true, HelpText = "The path for the output raster file.")]
    [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput")]
    public string OutputRasterPath { get; set; } = null!;

    [SubOptions(new[] { "config" }, new[] { typeof(ToaConfig) }, true, "The config.")]
    public ToaConfig? Config { get; set; } = null!;

    /// <summary>
    /// The input raster is resolved once and used both for processing and as the NoData fallback
    /// when OverrideNoData is null.
    /// </summary>
    protected override RasterAppResult RunInternal(ProcessInfo processInfo)
    {
        var input = this.InputRaster.Get();

        // Zenith is 90 minus elevation, converted to radians; for example, elevation 60 gives 30
        // degrees, about 0.5236 rad, whose cosine is about 0.866.
        return new RasterAppResult
        {
            Raster = new EventualRaster(ProcessPhoto(processInfo, input, Config.UsedBands.ToArray(),
                (90 - Config.SunElevation) * double.Pi / 180, Config.Gain.ToArray(), Config.Bias.ToArray(),
                Config.SolarIr.ToArray(), OutputRasterPath, Config.PixelType, Config.ScaleFactor,
                Config.OverrideNoData ?? input.NullableNoDataValue, RasterCreationOptions))
        };
    }

    /// <summary>
    /// Generics.Call runs processPhoto with type arguments taken from outputPixelType: the matching
    /// pixel type and its cached band-data type. This lets the per-pixel loop work on the concrete
    /// output type.
    /// </summary>
    public static DataRaster ProcessPhoto(ProcessInfo processInfo, DataRaster inputRaster, int[] usedBands,
        double solarZenith, double[] gain, double[] bias, double[] solarIR, string outputPath,
        RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue,
        RasterCreationOptions creationOptions)
    {
        return Generics.Call(processPhoto<DummyNumber, DummyBandData<DummyNumber>>,
            processInfo, inputRaster, usedBands, solarZenith, gain, bias, solarIR, outputPath, outputPixelType,
            outputScaleFactor, outputNoDataValue, creationOptions, new Type[]
                {
                    RasterInformation.GetPixelType(outputPixelType),
                    BandDataHelper.GetBandDataType(outputPixelType, BandDataMode.Cached)
                }) as DataRaster;
    }

    private static DataRaster processPhoto<TPixelType, TBandData>(ProcessInfo processInfo, DataRaster inputRaster,
        int[] usedBands, double solarZenith, double[] gain, double[] bias, double[] solarIR, string outputPath,
        RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue,
        RasterCreationOptions creationOptions)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        using var pb = processInfo.Pbc?.Create($"Processing {inputRaster.Name}...", ProgressStyle.Continuous);

        // An empty or missing mapping is replaced before validation, so the checks below apply to
        // the default mapping as well.
        if (usedBands == null || usedBands.Length == 0)
        {
            usedBands = RasterHelpers.GetDefaultMapping(inputRaster.BandCount);
        }

        // Requires one mapping entry per input band, every mapped index within gain, and gain,
        // bias and solarIR of equal length. Any mismatch aborts before the output is created.
        if (inputRaster.BandCount != usedBands.Length || usedBands.Any(i => i > gain.Length - 1) ||
            gain.Length != bias.Length || gain.Length != solarIR.Length)
        {
            throw new Exception("Raster BandCount does not match MetaData BandCount");
        }

        // This value is squared in the per-band factor; at 1.0 the factor is unchanged.
        var usedSolarZenith = 1.0;

        processInfo.LogInfo(string.Format(CultureInfo.InvariantCulture,
            "Processing '{0}': ScaleFactor={1}; SolarZenit={2}", inputRaster.NameOrPath, outputScaleFactor,
            solarZenith));

        // Band numbers in the log are 1-based (i + 1), while the arrays are read through the
        // 0-based mapping.
        for (var i = 0; i < inputRaster.BandCount; i++)
        {
            processInfo.LogInfo(string.Format(CultureInfo.InvariantCulture,
                "Band '{0}': SolarIR={1}; Bias={2}; Gain={3}", i + 1, solarIR[usedBands[i]], bias[usedBands[i]],
                gain[usedBands[i]]));
        }

        var outputInformation = new RasterInformation(inputRaster.Width, inputRaster.Height,
            outputPixelType, outputNoDataValue,
            inputRaster.BandCount, inputRaster.Origin,
            inputRaster.CellSize, inputRaster.SpatRef);

        var output = RasterCreator.CreateRaster<TPixelType, TBandData>(outputPath, outputInformation,
            creationOptions, null);
        // Pixel accessors of both rasters are registered here and released when the method exits.
        // The output raster itself is not registered, so the caller gets it still usable.
        using var disposer = new Disposer();
        var outputPixels = new BandPixels<TPixelType, TBandData>[output.BandCount];
        var inputPixels = new IBandPixels[outputPixels.Length];

        for (var i = 0; i < outputPixels.Length; i++)
        {
            outputPixels[i] = disposer.Register(output[i].GetPixels());
            inputPixels[i] = disposer.Register(inputRaster[i].GetPixels());
        }

        // The full output extent is split into parts that are processed one after another in the
        // loop below. Progress and cancellation are handled per part.
        var extentParts =
            IndexExtentParts.GetParts(output.getFullIndexExtent(), 2048, processInfo.WorkerThreadCount, 256);

        var partCount = extentParts.GetPartCount();
        long part = 0;

        // Read as a double, so it can be compared with GetDouble results.
        var nd = inputRaster.DoubleNoDataValue;

        foreach (var extent in extentParts.EnumerateParts())
        {
            var cExtent = extent;

            for (var i = 0; i < outputPixels.Length; i++)
            {
                var inputPixelsCopy = inputPixels[i];
                var outputPixelsCopy = outputPixels[i];
                var gainCopy = gain[usedBands[i]];
                var biasCopy = bias[usedBands[i]];
                // Per-band factor pi / (solarIR * cos(zenith)) * scale. For example, solarIR 1500,
                // zenith 30 degrees and scale 10000 give about 24.19. Gain 0.5, bias -1 and input
                // 100 then yield 49 * 24.19, about 1185.
                var solarConstant = usedSolarZenith * usedSolarZenith * Math.PI /
                                    (solarIR[usedBands[i]] * Math.Cos(solarZenith)) * outputScaleFactor;

                for (var y = cExtent.Start.Y; y <= cExtent.End.Y; y++)
                {
                    for (var x = cExtent.Start.X; x <= cExtent.End.X; x++)
                    {
                        // The end coordinates are inclusive, hence <= in both loops.
                        var inputPixelValue = inputPixelsCopy.GetDouble(x, y);

                        // Pixels equal to 0 or to the input NoData value are skipped, so their
                        // output pixels are left unwritten rather than set to the output NoData
                        // value.
                        if (inputPixelValue != 0 && inputPixelValue != nd)
                        {
                            outputPixelsCopy.SetDoubleClamped(x, y,
                                (inputPixelValue * gainCopy + biasCopy) * solarConstant);
                        }
                    }
                }
            }

            // Progress is the fraction of finished parts, for example 3 of 12 gives 0.25. It is
            // only tracked when a progress bar was created.
            if (pb != null)
            {
                part++;
                pb.SetProgress(part / (double)partCount);
            }

            // Cancellation is checked only after a whole part is done. The partly filled output is
            // still returned.
            if (processInfo.Canceled)
            {
                break;
            }
        }

        return output;
    }
}
