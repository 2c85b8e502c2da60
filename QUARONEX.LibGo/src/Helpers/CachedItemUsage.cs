/*
 * Wraps one use of a cached item: it holds the item and releases the usage counter on dispose.
 */
namespace QUARONEX.LibGo.Helpers;

public sealed class CachedItemUsage<TK, TI> : IDisposable where TI : IDisposable, new()
{
    private ItemCache<TK, TI>.UsageCounter? usageCounter;

    public readonly TI Item;

    public CachedItemUsage(ItemCache<TK, TI>.UsageCounter usageCounter)
    {
        this.usageCounter = usageCounter;
        Item = usageCounter.Item;
    }

    /// <summary>
    /// Exchange nulls the counter atomically, so only the first Dispose calls Release.
    /// </summary>
    public void Dispose()
    {
        Interlocked.Exchange(ref usageCounter, null)?.Release();
    }
}
