/*
 * Option types that the CommandLine library fills from attributes and that the pan-sharpening run
 * queries. The abstract base holds the upscaling mode and the float-output flag. It also declares
 * three queries that each algorithm answers: how many progress steps it takes, whether its
 * settings fit the MS band count, and which raster statistics it needs. BaseCsPanSharpeningOptions
 * adds intensity weighting. The weights are either found automatically, which uses a PAN
 * downscaling mode, or given explicitly per band. Update shows only the property that applies in
 * the property bag.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using CommandLine;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

public abstract class BasePanSharpeningOptions : IPropBagUpdater
{
    [Option(Required = false, HelpText =
        "The mode used for upscaling MS raster to PAN resolution.", Default = UpScalingMode.Bicubic)]
    public UpScalingMode UpScalingMode { get; set; } = UpScalingMode.Bicubic;
    [Option(Required = false, HelpText =
        "Whether the output raster should use float as pixel type " +
        "or use the same pixel type as the input MS raster.", Default = false)]
    public bool OutputFloat { get; set; } = false;

    public abstract int GetStepCount();
    /// <summary>
    /// Implementations throw when the settings cannot be used with an MS raster of bandCount bands.
    /// </summary>
    public abstract void CheckOptions(int bandCount);
    public abstract void NeedsStatsOf(out bool needsPanStats, out bool needsMsStats, out bool needsUpscaledMsStats);


    /// <summary>
    /// Does nothing by default, so option sets without dependent properties need no override.
    /// </summary>
    public virtual void Update(PropBag propBag)
    {
    }
}

public abstract class BaseCsPanSharpeningOptions : BasePanSharpeningOptions
{
    [Option(Required = false,
        HelpText ="The mode by which the PAN should be downscaled to MS resolution. Only used when AutoIntensityWeights is enabled.",
        Default = DownScalingMode.PixelArea)]
    public DownScalingMode DownScalingMode { get; set; }
    [Option(Required = false, HelpText =
        "Whether the intensity weights should be automatically " +
        "determined.", Default = true)]
    public bool AutoIntensityWeights { get; set; } = true;
    [Option(Required = false, HelpText =
        "The intensity weights. Only used when AutoIntensityWeights is disabled.", Default = null)]
    public IEnumerable<float>? IntensityWeights { get; set; } = null;

    public override void CheckOptions(int bandCount)
    {
        if (!AutoIntensityWeights)
        {
            // With explicit weights, a null list also fails. For example, 3 weights for a 4-band
            // MS raster throws. Nothing is checked when weights are automatic.
            if (IntensityWeights == null || IntensityWeights.Count() != bandCount)
                throw new Exception(
                    "The number of intensity weights does not match the band count.");
        }
    }

    public override void Update(PropBag propBag)
    {
        // Both flags are recomputed from the current AutoIntensityWeights on each call, so
        // toggling it swaps which property is browsable.
        propBag["DownScalingMode"].Browsable = AutoIntensityWeights;
        propBag["IntensityWeights"].Browsable = !AutoIntensityWeights;
    }
}
