/*
 * Result of the sector correlator app: a valid count and RMSER.
 */
using QUARONEX.LibGo.AppRunner;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public sealed class SectorCorrelatorAppResult : AppResult
    {
        public int ValidCount { get; set; }
        public double RMSER { get; set; }
    }
}
