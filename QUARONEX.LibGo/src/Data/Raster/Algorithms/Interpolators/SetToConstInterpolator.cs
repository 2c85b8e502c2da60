/*
 * Interpolator that ignores the position and always succeeds with the same constant. Dispose has
 * nothing to release.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators;

public sealed class SetToConstInterpolator : IInterpolator
{
    private readonly double constantValue;

    internal SetToConstInterpolator(double constantValue)
    {
        this.constantValue = constantValue;
    }

    public static IInterpolator Create(double constantValue)
    {
        return new SetToConstInterpolator(constantValue);
    }

    public bool TryGetInterpolated(double X, double Y, out double interpolated)
    {
        interpolated = this.constantValue;
        return true;
    }
    public void Dispose()
    {
    }
}
