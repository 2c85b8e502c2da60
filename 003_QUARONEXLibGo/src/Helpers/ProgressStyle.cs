namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Continuous shows measured progress; Marquee is for work of unknown length.
    /// </summary>
    public enum ProgressStyle
    {
        Continuous,
        Marquee
    }
}
