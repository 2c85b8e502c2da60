/*
 * Base types for rasters served as fixed-size image tiles, such as web tile services.
 * BaseImageTileRasterReader keeps the tile size, the tile counts of its level and the image
 * decoder. It maps map extents and polygons to tile indices and tile indices to pixel extents, and
 * reports synthetic statistics from the pixel type range without reading data.
 * WebTileRasterReaderInfo describes tile counts and raster information for every pyramid level,
 * either derived from a full raster or built from a top-level tile count. Around these sit a
 * level-dispatching web tile reader, a process-wide HttpClient pool and small records for tile
 * validity.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.Threading;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.XPath;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public abstract partial class BaseImageTileRasterReader<TPixelType> : RasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Tile width and height in pixels; each tile is one native block of this reader.
    /// </summary>
    protected readonly int tileSizeX;
    protected readonly int tileSizeY;
    /// <summary>
    /// Tile columns and rows of this level, rounded up: width 1000 with 256-pixel tiles gives
    /// 999/256+1 = 4, and width 1024 gives 1023/256+1 = 4.
    /// </summary>
    protected readonly int currentTileCountX;
    protected readonly int currentTileCountY;
    protected readonly int currentLevel;
    protected readonly int levelCount;

    internal readonly IImageDecoder tileImageDecoder;

    private PinnedAllocatorMode allocatorMode;
    private readonly RasterBlockSetup nativeBlockSetup;
    protected abstract ImageData getBlockImage(int tX, int tY, int width, int height);

    protected readonly KeyObject keyObject = new KeyObject();

    protected BaseImageTileRasterReader(string filePath, string name, RasterInformation info, IImageDecoder tileImageDecoder, int tileSizeX, int tileSizeY, int currentLevel, int levelCount)
    {
        this.filePath = filePath;
        this.isSecretFilePath = RasterHelpers.IsSecretFilePath(this.filePath);
        this.name = name;
        this.editMode = false;
        this.isTempRaster = false;
        this.isRealRawFile = false;
        this.info = info;
        this.origInfo = null;

        this.tileSizeX = tileSizeX;
        this.tileSizeY = tileSizeY;
        this.currentLevel = currentLevel;
        this.levelCount = levelCount;
        this.currentTileCountX = (this.info.Width-1) / tileSizeX + 1;
        this.currentTileCountY = (this.info.Height-1) / tileSizeY + 1;
        this.tileImageDecoder = tileImageDecoder;

        // Raster band i reads data band GetBandMapping(i) of the decoded tile. The data band count
        // is the highest mapped index plus one; for example, mappings 2,1,0 give 3 data bands.
        BandIndexPair[] mappings = new BandIndexPair[this.info.BandCount];
        for (int i=0; i < mappings.Length; i++)
        {
            mappings[i] = new BandIndexPair(i, tileImageDecoder.GetBandMapping(i));
        }

        int dataBandCount = mappings.Max(p => p.DataIndex) + 1;

        this.nativeBlockSetup = new RasterBlockSetup(new Index2(this.tileSizeX, this.tileSizeY), false, true, dataBandCount, ImmutableArray.Create(mappings));
    }

    public override int GetMaxPyramidLevel()
    {
        // Capped at levelCount-1, so no pyramid level is requested beyond what the tile source
        // provides.
        return Math.Min(this.levelCount-1, base.GetMaxPyramidLevel());
    }

    public override void FlushCache() { }

    public override bool HasPyramids => true;

    public override void ClearCachedStats() { }

    /// <summary>
    /// Builds statistics from the pixel type's possible range alone, without reading any tile.
    /// </summary>
    public override BandStats? TryGetBandStats(ProcessInfo processInfo, int idx, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode)
    {
        RasterHelpers.GetPossibleMinMax(this.info.PixelType, this.info.NullableNoDataValue, out double minVal, out double maxVal);

        // The range is clamped to -32768..65535. For a type with a wider range this gives a mean
        // of (int)(32767/2) = 16383 and a spread of 98303/4.
        minVal = Math.Max(-32768, minVal);
        maxVal = Math.Min(65535, maxVal);
        // If the clamp leaves an inverted range, both limits collapse to 0.
        if (minVal > maxVal)
        {
            minVal = maxVal = 0;
        }

        int mean = ((int)((minVal + maxVal) / 2));
        BandStats stats = new BandStats(!info.HasNoDataVal, info.HasNoDataVal ? 1 : 0, minVal, maxVal, mean, (maxVal - minVal) / 4, false);

        if (forceHistComputation)
        {
            // When a histogram is forced, one spanning the same min/max range is created; no pixel
            // values are read into it.
            stats.hist = CombinableHistogram.CreateHistogram(info.PixelType, new MinMax(minVal, maxVal), BinArrayType.ULong);
        }

        return stats;
    }

    public override void GetNativeBlockSize(out int w, out int h)
    {
        w = tileSizeX;
        h = tileSizeY;
    }

    /// <summary>
    /// Returns 0 for an empty extent. The product is taken in long, so large tile grids do not
    /// overflow int.
    /// </summary>
    public long GetTileCountForExtent(Extent extent)
    {
        if (extent.isEmpty)
        {
            return 0;
        }

        IndexExtent tileIndexExtent = GetTileIndexExtent(extent);
        return (long) tileIndexExtent.Width * tileIndexExtent.Height;
    }

    /// <summary>
    /// Tiles are first taken from the polygon's bounding extent, and only those whose map extent
    /// hits the polygon are yielded.
    /// </summary>
    public IEnumerable<Index2> GetTilesForPolygon(DMultiPolygon polygon)
    {
        foreach (Index2 tileIndex in GetTilesForExtent(polygon.Extent))
        {
            Extent tileExtent = info.getExtent(GetTilePixelIndexExtent(tileIndex));
            if (polygon.HitTest(tileExtent))
            {
                yield return tileIndex;
            }
        }
    }

    public IndexExtent GetTilePixelIndexExtent(Index2 tileIndex)
    {
        return GetTilePixelIndexExtent(info, tileIndex);
    }

    /// <summary>
    /// Ends are inclusive and clamped to the level size: with 256-pixel tiles and width 600, tile X
    /// 2 spans 512..767, clamped to 512..599.
    /// </summary>
    public IndexExtent GetTilePixelIndexExtent(RasterInformation levelInfo, Index2 tileIndex)
    {
        IndexExtent pixelExtent = new IndexExtent();
        pixelExtent.Start.X = tileIndex.X * tileSizeX;
        pixelExtent.Start.Y = tileIndex.Y * tileSizeY;

        pixelExtent.End.X = pixelExtent.Start.X + tileSizeX - 1;
        pixelExtent.End.Y = pixelExtent.Start.Y + tileSizeY - 1;

        if (pixelExtent.End.X >= levelInfo.Width)
            pixelExtent.End.X = levelInfo.Width - 1;

        if (pixelExtent.End.Y >= levelInfo.Height)
            pixelExtent.End.Y = levelInfo.Height - 1;

        return pixelExtent;
    }

    /// <summary>
    /// Tiles are yielded lazily in row-major order over the inclusive tile index range; an empty
    /// extent yields nothing.
    /// </summary>
    public IEnumerable<Index2> GetTilesForExtent(Extent extent)
    {
        if (extent.isEmpty)
        {
            yield break;
        }

        IndexExtent tileIndexExtent = GetTileIndexExtent(extent);
        for (int y = tileIndexExtent.Start.Y; y <= tileIndexExtent.End.Y; y++)
        {
            for (int x = tileIndexExtent.Start.X; x <= tileIndexExtent.End.X; x++)
            {
                yield return new Index2(x, y);
            }
        }
    }

    /// <summary>
    /// Pixel indices are divided by the tile size, keeping inclusive ends; pixels 300..700 with
    /// 256-pixel tiles fall in tiles 1..2.
    /// </summary>
    public IndexExtent GetTileIndexExtent(Extent extent)
    {
        IndexExtent index2Ex = info.getIndexExtent(extent);

        IndexExtent eptEx = new IndexExtent();

        eptEx.Start.X = index2Ex.Start.X / tileSizeX;
        eptEx.Start.Y = index2Ex.Start.Y / tileSizeY;

        eptEx.End.X = index2Ex.End.X / tileSizeX;
        eptEx.End.Y = index2Ex.End.Y / tileSizeY;

        return eptEx;
    }

    public override RasterBlockSetup NativeBlockSetup
    {
        get { return nativeBlockSetup; }
    }

    /// <summary>
    /// Tile sources are read-only, so every write throws.
    /// </summary>
    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Per-level tile counts and raster information for a tile pyramid, where index 0 is the finest
/// level.
/// </summary>
public class WebTileRasterReaderInfo
{
    public readonly Extent FullExtent;
    public readonly Index2 TileSize;
    public readonly Index2[] TileCount;
    public readonly int LevelOffset;
    public readonly RasterInformation[] LevelInfos;

    public WebTileRasterReaderInfo(RasterInformation fullInfo)
    {
        this.FullExtent = fullInfo.Extent;
        // The tile size is the default block size for the pixel type, taken from Blocks.GetSize.
        this.TileSize = Blocks.GetSize(fullInfo.PixelType);

        // level 0 and the pyramid levels up to the highest one (a raster within one tile has level 0 only)
        int levelCount = RasterInformation.GetMaxPyramidLevel(fullInfo.Width, fullInfo.Height, this.TileSize.X, this.TileSize.Y) + 1;
        TileCount = new Index2[levelCount];
        this.LevelOffset = 0;

        this.LevelInfos = new RasterInformation[levelCount];
        this.LevelInfos[0] = fullInfo;
        // Tile counts round up, so partial edge tiles count; a 1000x600 raster with 256-pixel
        // tiles needs 4x3 tiles.
        this.TileCount[0] = fullInfo.Size.DivRoundUp(this.TileSize);

        for (int i = 1; i < this.LevelInfos.Length; i++)
        {
            // Each higher level's information comes from GetLevelRasterInfo on the full raster,
            // and its tile count is rounded up the same way.
            this.LevelInfos[i] = RasterInformation.GetLevelRasterInfo(fullInfo, i);
            this.TileCount[i] = this.LevelInfos[i].Size.DivRoundUp(this.TileSize);
        }
    }

    /// <summary>
    /// Builds the pyramid from the tile count of the coarsest level, held at index levelCount-1,
    /// and doubles it toward level 0. With three levels and a 1x1 top, levels 2, 1 and 0 get 1x1,
    /// 2x2 and 4x4 tiles.
    /// </summary>
    public WebTileRasterReaderInfo(int bandCount, RasterPixelType pixelType, int tileSizeX, int tileSizeY,
        int levelCount, int levelOffset, int topTileCountX, int topTileCountY, Extent fullExtent, ISpatRef spatRef)
    {
        this.TileSize.X = tileSizeX;
        this.TileSize.Y = tileSizeY;
        this.FullExtent = fullExtent;

        TileCount = new Index2[levelCount];
        this.LevelOffset = levelOffset;
        int countX = topTileCountX;
        int countY = topTileCountY;
        for (int i = levelCount - 1; i >= 0; i--)
        {
            TileCount[i] = new Index2(countX, countY);
            countX *= 2;
            countY *= 2;
        }

        this.LevelInfos = new RasterInformation[levelCount];
        for (int i = 0; i < this.LevelInfos.Length; i++)
        {
            Index2 levelTileCount = this.TileCount[i];

            // Every level covers the full extent, so one tile's map size is the extent divided by
            // the tile count: a width of 1000 over 4 tiles gives 250 units per tile, and a pixel
            // resolution of 250/256.
            DVector2 levelTileSize = fullExtent.Diag;
            levelTileSize = new DVector2(levelTileSize.X / levelTileCount.X, levelTileSize.Y / levelTileCount.Y);

            int levelSizeX = levelTileCount.X * tileSizeX;
            int levelSizeY = levelTileCount.Y * tileSizeY;

            DVector2 levelLL = fullExtent.Min;
            DVector2 levelResolution = new DVector2(levelTileSize.X / tileSizeX, levelTileSize.Y / tileSizeY);

            // A level's pixel size is always a whole number of tiles, anchored at the full
            // extent's minimum corner.
            this.LevelInfos[i] = new RasterInformation(levelSizeX, levelSizeY, pixelType, null, bandCount, levelLL, levelResolution, spatRef);
        }
    }
}

public abstract class BaseWebTileRasterReader<TPixelType> : BaseWmsRasterReader<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    protected BaseWebTileRasterReader(string filePath, string name,
        WebTileRasterReaderInfo webTileRasterReaderInfo, 
        IImageDecoder tileImageDecoder,
        int currentLevel, string? userAgent, string? referer,
        ICredentials? credentials, bool bypassProxy, int maxConnections, int timeout,
        SharedUsageOffer<HttpClient> httpClientOffer, SharedUsageOffer<ITileCacheStorage> tileCacheStorageOffer,
        bool offlineMode, InvalidTileInfo[]? invalidTileInfos,
        BandStats?[]? bandStats, WmsConfig wmsConfig) : base(filePath, name, 
           webTileRasterReaderInfo, tileImageDecoder, currentLevel, 
           userAgent, referer, credentials, bypassProxy, 
           maxConnections, timeout, 
           httpClientOffer, tileCacheStorageOffer, offlineMode, invalidTileInfos, 
           bandStats, wmsConfig)
    {
    }

    /// <summary>
    /// Sealed so that level switches in every web tile reader go through GetTmsReaderForLvl;
    /// resampleType is not used.
    /// </summary>
    public sealed override IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
    {
        return GetTmsReaderForLvl(newLevelIdx);
    }

    protected abstract IRasterReaderWriter<TPixelType> GetTmsReaderForLvl(int newLevelIdx);
}

public class SharedHttpClientPool : SharedResourcePool<HttpClient>
{
    public SharedHttpClientPool() { }

    /// <summary>
    /// Single process-wide pool instance of shared HttpClient resources.
    /// </summary>
    public static readonly SharedHttpClientPool Instance = new SharedHttpClientPool();
}

/// <summary>
/// A tile that was considered invalid, because it was actually a sample tile, not real content
/// </summary>
public class InvalidTileInfo
{
    public readonly long Length;
    public readonly ulong Hash;

    public InvalidTileInfo(long length, ulong hash)
    {
        this.Length = length;
        this.Hash = hash;
    }
}

/// <summary>
/// Helper object to store tile data for an upper pyramid level
/// If instance and .ImageData are not null object needs to be disposed properly. 
/// this can be used to check validity of lower levels and svaed data originally for the lowest one
/// </summary>
public class OtherLevelTileImageData : IDisposable
{
    /// <summary>
    /// ImageData stays non-null only until Dispose. HasCheckForData and LockObject are plain public
    /// fields that callers coordinate on themselves.
    /// </summary>
    public readonly object LockObject = new object();
    public bool HasCheckForData;
    public ImageData? ImageData;

    public void Dispose()
    {
        // Interlocked.Exchange takes the image and clears the field in one step, so repeated or
        // concurrent Dispose calls release the pinned data at most once.
        Interlocked.Exchange(ref ImageData, null)?.PinnedData?.Dispose(); 
    }
}

public static class WmsRasterReaderHelpers
{

    /// <summary>
    /// Trys to create a reader for a wms type raster.
    /// This method should be used for external readers to prevent a dependency to the specific wms type
    /// </summary>
    public static IWmsRasterReader? TryCreatingWebTileReader(string filepath)
    {
        // Returns null instead of throwing when no web tile reader can be created for the path.
        return WmsConfig.TryCreateWebTileRasterReader(filepath, out IWmsRasterReader? reader) ? reader : null;
    }

    public static string GetDefaultCacheFolderPath(string name)
    {
        // Places the cleaned name as a subfolder of the tile cache folder, so the result is usable
        // as a single path segment.
        return Path.Combine(RasterHelpers.GetTmsChacheFolderPath(true), FileHelpers.CleanFileName(name, true));
    }
}
