namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps;

/// <summary>
/// Step priorities beside the fixed ones of the built steps (interpolate 50, fill and filter 70, banking 222/223):
/// no-data first, set-to-statistics after filtering, constants before banking (which reads the water heights),
/// nearest-line heights last.
/// </summary>
public static class ExecutePriorities
{
    public const int Zero = 0;
    public const int Medium = 100;
    public const int High = 200;
    public const int Special = 300;
}
