/*
 * A catalog cache entry for one raster file, opened lazily and released when the cache unloads it.
 * GetRasterUsage opens the file under the cache lock on first use, registers the item with the
 * cache, and hands out a new share of the held usage. SetRasterLevels installs an already-open
 * raster instead. Raster information and raw per-band statistics are cached on the item, and
 * statistics are recomputed when the cached ones are too coarse for the request. The item's
 * ValueAdjustments are applied only to returned statistics.
 */
using System.Linq;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.XPath;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Helpers;
using System.Xml.Schema;
using System.Net.NetworkInformation;
using System.Net.Http;
using QUARONEX.LibGo.Threading;
using ICSharpCode.SharpZipLib.Core;
using System.Linq.Expressions;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;

namespace QUARONEX.LibGo.Data.Raster;

public class VirtualRasterItem : CachedItem
{
    /// <summary>
    /// Either given to the constructor or filled from the opened raster by GetRasterUsage or
    /// SetRasterLevels.
    /// </summary>
    private RasterInformation? rasterInfo;
    /// <summary>
    /// Raw, unadjusted statistics per band, allocated on first request with one slot per band.
    /// </summary>
    private BandStats[]? bandStats;
    /// <summary>
    /// Non-null exactly while the raster is loaded, which is what IsLoaded reports.
    /// </summary>
    private SharedUsage<ManagedRasterLevels>? cachedItem = null;

    public string Name {get; set;}
    public string FilePath {get;}
    public int SourceBand {get;}
    public int TargetBand {get;}

    public RasterInformation RasterInfo {
        get {
            // If the information is missing, the raster is opened only to fill rasterInfo as a
            // side effect, and the usage is disposed at once.
            if (rasterInfo == null)
            {
                using (GetRasterUsage())
                { }
            }
            return rasterInfo;
        }
    }
    
    public BandStats?[]? GetCachedOriginalStats()
    {
        return bandStats;
    }

    public BandStats? TryGetBandStats(ProcessInfo? processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode, bool adjusted = true)
    {
        if (bandStats == null)
        {
            bandStats = new BandStats?[RasterInfo.BandCount];
        }

        // Adjustments that need a histogram force one here, so AdjustStats below receives
        // statistics that have it.
        forceHistComputation |= (adjusted && this.ValueAdjustments != null && this.ValueAdjustments.AdjustStatsNeedsHistogram);
        
        if (bandStats[band] != null)
        {
            // Cached statistics are discarded when full statistics are requested but the cached
            // ones are approximate, or when a histogram is required but missing.
            if ((statsMode == GetStatsMode.Full && bandStats[band].isApprox) ||
                (forceHistComputation && bandStats[band].hist == null))
            {
                bandStats[band] = null;
            }
        }
        
        if (bandStats[band] == null)
        {
            using (SharedUsage<ManagedRasterLevels> raster = GetRasterUsage())
            {
                // Statistics are computed on the full-resolution raster level for the requested
                // band.
                IBand displayBand = raster.Resource.GetFullRaster()[band];
                bandStats[band] = displayBand.TryGetStats(processInfo ?? ProcessInfo.NoDialog, forceStatsComputation, forceHistComputation, statsMode);
            }

        }
        
        BandStats? stats = bandStats[band];
        // The adjusted value is returned but not stored back, so bandStats keeps the raw
        // statistics for later calls with adjusted set to false.
        if (adjusted && this.ValueAdjustments != null)
        {
            stats = this.ValueAdjustments.AdjustStats(band, stats);
        }

        return stats;
    }

    public ValueAdjustments? ValueAdjustments { get; set; }
    public DMultiPolygon ClipPolygon { get; set; }
    public override bool IsLoaded => cachedItem != null;

    /// <summary>
    /// sourceBand and targetBand default to -1; name falls back to the file name of filePath.
    /// </summary>
    public VirtualRasterItem(RasterCatalogCache cacheManager, string name, string filePath, RasterInformation rasterInfo, BandStats?[] bandStats, int sourceBand = -1, int targetBand = -1) : base(cacheManager)
    {
        this.Name = name ?? PathEx.GetFileName(filePath);
        this.FilePath = filePath;
        this.rasterInfo = rasterInfo;
        this.bandStats = bandStats;

        this.SourceBand = sourceBand;
        this.TargetBand = targetBand;
    }

    public SharedUsage<ManagedRasterLevels> GetRasterUsage()
    {
        // The lock on the cache manager serialises opening, registration and access bookkeeping
        // across all items of the same cache.
        lock (vf)
        {
            if (cachedItem == null)
            {
                // The first call opens the file through the cache and registers the item; later
                // calls only report an access to the cache.
                cachedItem = ((RasterCatalogCache)vf).OpenRaster(this.FilePath);
                vf.AddCachedItem(this);
            }
            else
            {
                vf.ItemAccessed(this);
            }

            if (rasterInfo == null)
            {
                rasterInfo = new RasterInformation(cachedItem.Resource.FullRasterInfo);
            }

            // Each caller gets its own share and must dispose it, as the RasterInfo getter does.
            // The item keeps its own usage until UnloadInternal.
            return cachedItem.OfferShare().Take();
        }
    }

    /// <summary>
    /// Installs an already-opened raster as the cached usage. It registers the item with the cache
    /// if it was not loaded, or reports an access if it was, and then refreshes rasterInfo from the
    /// new raster.
    /// </summary>
    public void SetRasterLevels(SharedUsageOffer<ManagedRasterLevels> usageOffer)
    {
        lock (vf)
        {
            if (cachedItem == null)
            {
                vf.AddCachedItem(this);
            }
            else
            {
                vf.ItemAccessed(this);
            }

            cachedItem = usageOffer.Take();
            rasterInfo = new RasterInformation(cachedItem.Resource.FullRasterInfo);
        }
    }

    /// <summary>
    /// Called by the cache when the item is evicted; after this IsLoaded is false, and the next
    /// GetRasterUsage reopens the file.
    /// </summary>
    protected override void UnloadInternal()
    {
        cachedItem.Dispose();
        cachedItem = null;
    }
}
