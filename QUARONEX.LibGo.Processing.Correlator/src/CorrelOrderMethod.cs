namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The measure by which correlation windows are ranked: the standard deviation of their pixel
    /// values or their range (max - min).
    /// </summary>
    public enum CorrelOrderMethod
    {
        StandardDeviation,
        Range
    }
}
