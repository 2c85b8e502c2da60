/*
 * Provides a lazily created default cache object; because the backing field is thread-static, each
 * thread gets its own instance.
 */
using System;

namespace QUARONEX.LibGo.Drawing.Vector;
public class SymbolCacheInstance
{
    [ThreadStatic]
    private static SymbolCacheInstance defaultSymbolCacheInstance;

    public static SymbolCacheInstance DefaultSymbolCacheInstance
    {
        get
        {
            if (defaultSymbolCacheInstance == null)
                defaultSymbolCacheInstance = new SymbolCacheInstance();

            return defaultSymbolCacheInstance;
        }
    }
}
