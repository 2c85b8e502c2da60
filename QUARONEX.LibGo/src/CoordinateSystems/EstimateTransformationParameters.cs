/*
 * Holds one process-wide provider for estimating point-to-point transformation parameters and
 * forwards Calculate to it. Initialize can be called many times to offer providers, and the best
 * one is kept.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public static class EstimateTransformationParameters
    {
        private static IEstimateTransformationParameters? estimateTransformationParameters;

        public static void Initialize(IEstimateTransformationParameters? _estimateTransformationParameters)
        {
            if (_estimateTransformationParameters is not null)
            {
                // The first non-null provider is always accepted. After that, only a strictly
                // lower Priority value replaces it, and on a tie the current provider stays.
                if (estimateTransformationParameters is null || _estimateTransformationParameters.Priority < estimateTransformationParameters.Priority)
                {
                    estimateTransformationParameters = _estimateTransformationParameters;
                }
            }
        }

        public static void Calculate(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType type, out double[] xpOut, out double[] ypOut)
        {
            // Precondition: Initialize must already have stored a provider.
            estimateTransformationParameters!.Calculate(fromPoints, toPoints, type, out xpOut, out ypOut);
        }
    }
}
