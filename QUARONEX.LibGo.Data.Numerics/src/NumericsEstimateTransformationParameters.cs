/*
 * Implements transformation-parameter estimation by building a fresh
 * EstimateTransformationParametersInstance from both point arrays on each call. Its x and y
 * parameter arrays for the requested transformation type are passed straight back to the caller.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    public class NumericsEstimateTransformationParameters : IEstimateTransformationParameters
    {
        public int Priority { get; }

        public NumericsEstimateTransformationParameters(int priority = 100)
        {
            Priority = priority;
        }

        public void Calculate(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType type, out double[] xpOut, out double[] ypOut)
        {
            var estHelpers = new EstimateTransformationParametersInstance(fromPoints, toPoints);
            estHelpers.CalculateTransformtionParameter(type, out xpOut, out ypOut);
        }
    }
}
