/*
 * BT options add an Equalize flag. They always need PAN statistics, need MS statistics only with
 * automatic weights, and never need upscaled MS statistics.
 */
using CommandLine;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

public class BtPanSharpeningOptions : BaseCsPanSharpeningOptions
{
    [Option(Required = false, HelpText =
        "Whether PAN should be statistically equalized to the computed intensity.", Default = true)]
    public bool Equalize { get; set; } = true;

    public override void NeedsStatsOf(out bool needsPanStats, out bool needsMsStats, out bool needsUpscaledMsStats)
    {
        needsPanStats = true;
        needsMsStats = this.AutoIntensityWeights;
        needsUpscaledMsStats = false;
    }

    public override int GetStepCount()
    {
        // Automatic weights add two steps: 1 + 2 + 1 + 1 = 5 steps, against 3 with explicit
        // weights.
        return 1 +
               (AutoIntensityWeights ? 2 : 0)
               + 1 + 1;
    }

    public override string ToString()
    {
        return "BT Options";
    }
}
