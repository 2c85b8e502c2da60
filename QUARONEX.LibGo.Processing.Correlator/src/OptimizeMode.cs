namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The raster whose points are optimised.
    /// </summary>
    public enum OptimizeMode
    {
        Master
    }
}
