/*
 * GLP options add equalization, per-band Nyquist gains, optional resampling of the filtered PAN
 * and an extra sharpening factor with its threshold. Validation checks only the GNyq count. The
 * statistics needed depend only on Equalize.
 */
using CommandLine;

namespace QUARONEX.LibGo.Data.Numerics.PanSharpening;

public class GlpSharpeningOptions : BaseMraSharpeningOptions
{


    [Option(Required = false, HelpText =
        "Whether PAN should be statistically equalized to the MS band.", Default = true)]
    public bool Equalize { get; set; } = true;
    [Option(Required = false, HelpText =
        "The values of the amplitude response at the Nyquist frequency " +
        "for each MS band. When not specified, 0.29 is used for each band.")]
    public IEnumerable<float>? GNyq { get; set; } = null;
    [Option(Required = false, HelpText =
        "Whether the filtered PAN should be resampled to MS resolution and back to PAN resolution. " +
        "Only possible for special ratio between PAN and MS.", Default = false)]
    public bool ResampleFilteredPan { get; set; } = false;
    [Option(Required = false, HelpText =
        "Extra sharpening factor.", Default = 0f)]
    public float ExtraSharp { get; set; } = 0;
    [Option(Required = false, HelpText =
        "Extra sharpening threshold.", Default = 0f)]
    public float ExtraSharpThresh { get; set; } = 0;

    public override void CheckOptions(int bandCount)
    {
        // A null or empty GNyq list passes unchecked. A non-empty list must have exactly one value
        // per MS band, so 3 values for 4 bands throws.
        if (GNyq != null && GNyq.Any() && GNyq.Count() != bandCount)
            throw new Exception("The number of GNyq parameters does not match the band count.");
    }

    public override void NeedsStatsOf(out bool needsPanStats, out bool needsMsStats, out bool needsUpscaledMsStats)
    {
        // Statistics are needed only when equalizing, and then PAN and upscaled MS statistics are
        // requested together.
        needsPanStats = Equalize;
        needsMsStats = false;
        needsUpscaledMsStats = Equalize;
    }

    public override int GetStepCount()
    {
        // The step count is fixed at 3 whatever the settings.
        return 3;
    }

    public override string ToString()
    {
        return "GLP Options";
    }
}
