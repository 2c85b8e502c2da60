using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.ComputeDevice;

public static class WorkGroupSizeHelper
{
    /// <summary>
    /// Block shape for a 2D launch: one warp wide (so a row of threads reads adjacent memory) and
    /// as many rows as maxThreadCount allows, but no more rows than the work has.
    /// </summary>
    public static Index2 GetOptimal2DWorkSize(Index2 totalSize, int warpSize, int maxThreadCount)
    {
        var width = Math.Max(1, Math.Min(warpSize, maxThreadCount));
        var height = Math.Max(1, Math.Min(maxThreadCount / width, totalSize.Y));
        return new Index2(width, height);
    }
}
