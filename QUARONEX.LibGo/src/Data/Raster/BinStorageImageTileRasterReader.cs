/*
 * Reads the image tiles of one pyramid level from a binary storage file and decodes them with the
 * supplied image decoder. Each tile is a blob in the first band's blob array of that level, stored
 * row by row. The reader holds its own share of the storage until it is disposed, and readers for
 * other levels take a new share of the same storage. Band statistics live on the stored level
 * object, and changing them marks the parent stored object as modified.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Raster;
using Microsoft.Extensions.Logging;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class BinStorageImageTileRasterReader<TPixelType> : BaseImageTileRasterReader<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    private readonly SharedUsage<BinaryStorage> storageUsage;
    private readonly RasterLevelStoredObject storedObject;
    protected readonly BlobArray blobArray;

    public BinStorageImageTileRasterReader(int level, IImageDecoder tileImageDecoder, SharedUsageOffer<BinaryStorage> storageOffer, RasterStoredObject storedObject)
         : base(Path.Combine(storageOffer.Resource.FilePath, storedObject.Name), Path.GetFileNameWithoutExtension(storedObject.Name), storedObject.Levels[level].Info, tileImageDecoder,
               storedObject.Levels[level].BlockSizeX, storedObject.Levels[level].BlockSizeY, level, storedObject.Levels.Count)
    {
        storageUsage = storageOffer.Take();
        this.storedObject = storedObject.Levels[level];
        this.blobArray = storedObject.Levels[level].Bands[0];
    }

    public override RasterReaderType ReaderType => RasterReaderType.ImageTileBinStorage;

    protected override ImageData? getBlockImage(int tX, int tY, int width, int height)
    {
        // Tiles are indexed row by row using currentTileCountX: with 4 tiles per row, tile (2,1)
        // maps to blob 2 + 1*4 = 6.
        int blobIndex = tX + tY * currentTileCountX;
        using var bh = BufferHandler.CreateTemp<byte>();
        blobArray.Read(blobIndex, bh);
        // An empty read means no blob is stored for this tile, so null is returned without calling
        // the decoder.
        if (bh.Length > 0)
            return tileImageDecoder.LoadImageDataFromBytes(bh.GetMemory(), width, height);
        return null;
    }

    public override sealed IRasterReaderWriter<TPixelType> GetRasterReaderForLvl(int newLevelIdx, ResamplingTypes resampleType)
    {
        // The new reader gets its own share through OfferShare, so each reader disposes only its
        // own share.
        return new BinStorageImageTileRasterReader<TPixelType>(newLevelIdx, tileImageDecoder, storageUsage.OfferShare(), storedObject.Parent);
    }
    public override void ClearCachedStats()
    {
        for (int b = 0; b < storedObject.BandStats.Length; b++)
            SetCachedStats(b, null);
    }
    public override void SetCachedStats(int band, BandStats? stats)
    {
        // The reference comparison skips marking the parent modified when the same object is set
        // again, for example when ClearCachedStats runs on stats that are already null.
        if (!ReferenceEquals(storedObject.BandStats[band], stats))
        {
            storedObject.Parent.SetModified(true);
            storedObject.BandStats[band] = stats;
        }
    }

    public override BandStats? TryGetBandStats(ProcessInfo processInfo, int band, bool forceStatsComputation, bool forceHistComputation, GetStatsMode statsMode) => storedObject.BandStats[band];

    protected override void Dispose(bool disposing)
    {
        storageUsage.Dispose();
    }
}
