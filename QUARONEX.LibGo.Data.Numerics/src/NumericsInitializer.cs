/*
 * Registers the numerics implementations for transformation-parameter estimation, RPC transform
 * helpers and thin-plate spline interpolation. It then sets a flag, so later calls return true
 * without registering again. Callers need to run it before code that relies on these
 * registrations.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics
{
    public static class NumericsInitializer
    {
        public static bool InitializedDefault { get; private set; } = false;

        public static bool InitializeDefault()
        {
            if(InitializedDefault)
            {
                return true;
            }

            EstimateTransformationParameters.Initialize(new NumericsEstimateTransformationParameters());
            RpcTransformHelpers.Initialize(new NumericsRpcTransformHelpers());
            ThinPlateSplineHelpers.Initialize(null, new ThinPlateSplineInterpolationFactory());

            InitializedDefault = true;
            return true;
        }
    }

}
