namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    /// <summary>
    /// The morphological operation: dilate (maximum of the window) or erode (minimum).
    /// </summary>
    public enum MorphImageOp
    {
        Dilate,
        Erode
    }
}
