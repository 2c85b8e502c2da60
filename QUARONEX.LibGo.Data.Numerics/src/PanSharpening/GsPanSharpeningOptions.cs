/*
 * GS options always need PAN and upscaled MS statistics, plus MS statistics when weights are
 * automatic.
 */
using CommandLine;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

public class GsPanSharpeningOptions : BaseCsPanSharpeningOptions
{
    public override void NeedsStatsOf(out bool needsPanStats, out bool needsMsStats, out bool needsUpscaledMsStats)
    {
        needsPanStats = true;
        needsMsStats = this.AutoIntensityWeights;
        needsUpscaledMsStats = true;
    }

    public override int GetStepCount()
    {
        // With automatic weights: 1 + 2 + 1 + 3 = 7 steps. Explicit weights give 5.
        return 1 +
               (AutoIntensityWeights ? 2 : 0)
               + 1 + 3;
    }

    public override string ToString()
    {
        return "GS Options";
    }
}
