namespace QUARONEX.LibGo.Helpers;

public interface IDisposableEx : IDisposable
{
    /// <summary>
    /// flag to markt the object as member wrapped in a usage. Dispose behavious is only working like a wrapped object if this flag is set.
    /// </summary>
    bool UsageWrapped { get; set; }
}
