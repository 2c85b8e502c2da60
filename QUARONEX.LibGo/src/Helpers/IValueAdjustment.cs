using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Maps raw band values to adjusted values and keeps band statistics consistent with that
    /// mapping.
    /// </summary>
    public interface IValueAdjustment : IXmlExportable
    {
        double AdjustValue(double v);

        /// <summary>
        /// Must apply the same mapping as AdjustValue so statistics match the adjusted data.
        /// </summary>
        BandStats AdjustStats(BandStats stats);

        /// <summary>
        ///   if this method may return true, one should use CalculateStatisticsEx to calculate, otherwise the
        ///   result might be wrong
        /// </summary>
        bool AdjustStatsNeedsHistogram { get; }
    }
}
