namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Outcome of one correlation. Successful is the default, which correlation points read back
    /// from a table carry.
    /// </summary>
    public enum CorrelResultType
    {
        Successful,
        ArrayTooSmall,
        TooManyNoData,
        OnBorder,
        Exception
    }
}
