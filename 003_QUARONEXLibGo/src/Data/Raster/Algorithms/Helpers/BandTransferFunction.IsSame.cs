using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public sealed partial class BandTransferFunction
{
    /// <summary>
    /// Same curve: the same number of points with equal coordinates in the same order.
    /// </summary>
    public bool IsSame(DVector2[] otherPoints)
    {
        if (otherPoints == null || otherPoints.Length != points.Length)
        {
            return false;
        }

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].X != otherPoints[i].X || points[i].Y != otherPoints[i].Y)
            {
                return false;
            }
        }

        return true;
    }
}
