/*
 * Bundles a cache instance, a DPI and renderer flags into a read-only value. Values compare by the
 * identity of the cache instance and by exact DPI and flag values, and GetScaled derives a copy
 * with a changed DPI.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing.Vector;

public readonly partial struct SymbolSettings : IEquatable<SymbolSettings>
{
    public readonly SymbolCacheInstance CacheInstance;
    public readonly float DPI;
    public readonly RendererFlags Flags;


    public SymbolSettings(SymbolCacheInstance cacheInstance, float dpi)
    {
        this.CacheInstance = cacheInstance;
        this.DPI = dpi;
        this.Flags = new RendererFlags();
    }

    public SymbolSettings(SymbolCacheInstance cacheInstance, float dpi, RendererFlags flags)
    {
        this.CacheInstance = cacheInstance;
        this.DPI = dpi;
        this.Flags = flags;
    }

    /// <summary>
    /// Cache instances match only by reference, so two separately created caches are unequal. DPI
    /// is compared as an exact float, so 96 and 96.0001 differ.
    /// </summary>
    public static bool operator == (in SymbolSettings left, in SymbolSettings right)
    {
        return ReferenceEquals(left.CacheInstance, right.CacheInstance) &&
            left.DPI == right.DPI && left.Flags.Value == right.Flags.Value;
    }

    public static bool operator != (in SymbolSettings left, in SymbolSettings right)
    {
        return !ReferenceEquals(left.CacheInstance, right.CacheInstance) ||
            left.DPI != right.DPI || left.Flags.Value != right.Flags.Value;
    }

    /// <summary>
    /// Combines the same three parts that == compares, so equal settings give equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        return CacheInstance.GetHashCode() ^ DPI.GetHashCode() ^ Flags.GetHashCode();
    }

    /// <summary>
    /// Only DPI is scaled, while the cache and flags are kept: DPI 96 with symbolScale 1.5 gives
    /// 144.
    /// </summary>
    public SymbolSettings GetScaled(float symbolScale)
    {
        return new SymbolSettings(this.CacheInstance, this.DPI * symbolScale, this.Flags);
    }
}
