/*
 * Opens and creates rasters kept as stored objects inside a shared binary storage file, and reads
 * and writes the blocks of each band. CreateReader and OpenReaderFromFile both obtain a storage
 * usage from BinStoragePool, find or build a RasterStoredObject, and pass a share offer of that
 * storage to getReader. getReader picks a reader from the data format: a block reader/writer for
 * raw separate bands, or a tile reader with an image decoder for WebP and JpegEx data. The generic
 * band class works out block geometry from the raster reader's dataset and moves whole blocks
 * between storage and pinned pixel memory, using ZFP for float and double bands that have ZFP
 * parameters.
 */
using System.IO;
using System.Numerics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using Silk.NET.Maths;

namespace QUARONEX.LibGo.Data.Raster;

public static class BinStorageBandReaderWriter
{
    public static IRasterReaderWriter CreateReader(string filePath, string rasterName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        // The usage is opened for editing and disposed when the method returns; the returned
        // reader gets a share offer of it rather than the usage itself.
        using var storageUsage = BinStoragePool.Default.OpenStorage(filePath, true);
        var compressType = CompressionType.None;
        Zfp.Parameters[] zfpParameters = null;
        if (creationOptions != null)
        {
            // A compression name that does not parse as a CompressionType leaves the storage
            // uncompressed instead of failing.
            if (RasterCreationOptions.HasCompression(creationOptions.Compression))
            {
                if (Enum.TryParse(creationOptions.Compression, out CompressionType parsedCompressType))
                {
                    compressType = parsedCompressType;
                }
            }
            // Takes the first Zfp.Parameters[] found among the extras, or null when there is none.
            zfpParameters = creationOptions.Extras.OfType<Zfp.Parameters[]>().FirstOrDefault();
        }
        if (string.IsNullOrEmpty(rasterName))
        {
            // A missing name is derived from the file, so "data/dem.bin" gives "dem.rstr".
            rasterName = Path.GetFileNameWithoutExtension(filePath)+".rstr";
        }
        var blockSize = Blocks.GetSize(rasterInfo.PixelType);
        var rasterStoredObject = new Helpers.RasterStoredObject(storageUsage.Resource, rasterName, rasterInfo, compressType, compressType, RasterStoredObjectDataFormat.RawSeparateBands, zfpParameters, blockSizeX: blockSize.X, blockSizeY: blockSize.Y);
        // getReader<byte> is passed together with the pixel type of level 0, and Generics.Call is
        // given that pixel type to pick the generic argument.
        return (IRasterReaderWriter)Generics.Call(getReader<byte>, storageUsage.OfferShare(), rasterStoredObject, true, RasterInformation.GetPixelType(rasterStoredObject.Levels[0].Info.PixelType));
    }
    public static IRasterReaderWriter OpenReaderFromFile(string filePath, string rasterName, bool edit)
    {
        using var storageUsage = BinStoragePool.Default.OpenStorage(filePath, edit);
        Helpers.RasterStoredObject rasterStoredObject;
        if (string.IsNullOrEmpty(rasterName))
        {
            // Single throws when the storage holds no raster object or more than one, so an
            // unnamed open only works for single-raster files.
            rasterStoredObject = storageUsage.Resource.GetObjects<Helpers.RasterStoredObject>().Single();
        }
        else
        {
            rasterStoredObject = (Helpers.RasterStoredObject)storageUsage.Resource.Get(rasterName);
        }
        return OpenReader(storageUsage, rasterStoredObject, edit);
    }

    public static IRasterReaderWriter OpenReader(SharedUsage<BinaryStorage> storageUsage, Helpers.RasterStoredObject rasterStoredObject, bool edit)
    {
        // Shares the dispatch used by CreateReader; the caller keeps ownership of storageUsage and
        // only a share offer goes to the reader.
        return (IRasterReaderWriter)Generics.Call(getReader<byte>, storageUsage.OfferShare(), rasterStoredObject, edit, RasterInformation.GetPixelType(rasterStoredObject.Levels[0].Info.PixelType));
    }


    static IRasterReaderWriter getReader<TPixelType>(SharedUsageOffer<BinaryStorage> offer, Helpers.RasterStoredObject rasterStoredObject, bool editMode)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        // Raw band data gets the editable block reader/writer; other formats go to the tile
        // reader, which receives no editMode.
        if (rasterStoredObject.DataFormat == RasterStoredObjectDataFormat.RawSeparateBands)
        {
            var rasterReader = new BinStorageRasterReaderWriter<TPixelType>(offer, rasterStoredObject.Levels[0], editMode);
            return rasterReader;
        }
        else
        {
            var bandCount = rasterStoredObject.Levels[0].Info.BandCount;
            // Formats other than WebP and JpegEx leave the decoder type null, so the manager is
            // asked for its default decoder.
            ImageDecoderType? imageDecoderType = null;
            if (rasterStoredObject.DataFormat == RasterStoredObjectDataFormat.WebP)
            {
                imageDecoderType = ImageDecoderType.WebP;
            }
            else if(rasterStoredObject.DataFormat == RasterStoredObjectDataFormat.JpegEx)
            {
                imageDecoderType = ImageDecoderType.JpegEx;
            }
            var imageDecoder = ImageDecoderProviderManager.GetImageDecoder<TPixelType>(imageDecoderType, bandCount);
            // With no dedicated JpegEx decoder, a DepImageDecoder combines the default decoder and
            // a WebP decoder and chooses between them per tile by its first byte.
            if (imageDecoder == null && rasterStoredObject.DataFormat == RasterStoredObjectDataFormat.JpegEx)
            {
                var jpegDecoder = ImageDecoderProviderManager.GetImageDecoder<TPixelType>(bandCount: bandCount);
                var webPDecoder = ImageDecoderProviderManager.GetImageDecoder<TPixelType>(ImageDecoderType.WebP, bandCount);
                imageDecoder = new DepImageDecoder(jpegDecoder, webPDecoder, 82);
            }
            var rasterReader = new BinStorageImageTileRasterReader<TPixelType>(0, imageDecoder, offer, rasterStoredObject);
            return rasterReader;
        }
    }

    /// <summary>
    /// Routes each encoded tile to one of two decoders that must expose the same bands and band
    /// mappings.
    /// </summary>
    public class DepImageDecoder : IImageDecoder
    {
        private readonly IImageDecoder firstDecoder;
        private readonly IImageDecoder secondDecoder;
        private readonly byte secondDecoderByte;

        public DepImageDecoder(IImageDecoder firstDecoder, IImageDecoder secondDecoder, byte secondDecoderByte)
        {
            this.firstDecoder = firstDecoder;
            this.secondDecoder = secondDecoder;
            this.secondDecoderByte = secondDecoderByte;
            // The fields are assigned before the checks, so a null decoder argument fails here
            // with a NullReferenceException.
            if (firstDecoder.BandCount != secondDecoder.BandCount)
            {
                throw new Exception("DepImageDecoder: The BandCounts of the first and second decoder does not match.");
            }
            for (int bandIndex = 0; bandIndex < firstDecoder.BandCount; bandIndex++)
            {
                if (firstDecoder.GetBandMapping(bandIndex) != secondDecoder.GetBandMapping(bandIndex))
                {
                    throw new Exception("DepImageDecoder: The BandMapping of the first and second decoder does not match.");
                }
            }
        }

        public int BandCount => firstDecoder.BandCount;

        public int GetBandMapping(int bandIndex) => firstDecoder.GetBandMapping(bandIndex);
        public ImageData LoadImageDataFromBytes(Memory<byte> bytes, int width, int height)
        {
            // An empty byte buffer throws here, since the first byte is read before any decoder
            // runs.
            return bytes.Span[0] == secondDecoderByte
                ? secondDecoder.LoadImageDataFromBytes(bytes, width, height)
                : firstDecoder.LoadImageDataFromBytes(bytes, width, height);
        }
    }
}
public partial class BinStorageBandReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Band index within the parent raster; it selects both the BlobArray and this band's ZFP
    /// parameters.
    /// </summary>
    private readonly BinStorageRasterReaderWriter<TPixelType> rasterReader;
    private readonly int idx;
    protected BlobArray fs;
    /// <summary>
    /// Bytes per uncompressed block, for example 4 × 256 × 256 = 262144 for a 4-byte pixel type and
    /// 256×256 blocks.
    /// </summary>
    protected readonly int bpb;
    protected readonly CompressionType compressionType;
    private readonly int width;
    private readonly int height;
    private readonly int blockSizeX;
    private readonly int blockSizeY;
    private readonly int blockCntW;
    private readonly int blockCntH;

    protected Zfp.zfp_type zfpType;
    protected Zfp.Parameters zfParameters;
    protected int maxCompressedSize;
    protected int compressedSizeThresh;

    public BinStorageBandReaderWriter(int idx, BinStorageRasterReaderWriter<TPixelType> rasterReader)
    {
        this.rasterReader = rasterReader;
        this.idx = idx;
        this.fs = rasterReader.ds.Bands[idx];

        blockSizeX = rasterReader.ds.BlockSizeX;
        blockSizeY = rasterReader.ds.BlockSizeY;

        blockCntW = rasterReader.ds.BlockCountX;
        blockCntH = rasterReader.ds.BlockCountY;
        bpb = NumericConverter<TPixelType>.BytesPerPixel * blockSizeX * blockSizeY;
        compressionType = rasterReader.ds.Parent.DataCompression;
        width = rasterReader.Info.Width;
        height = rasterReader.Info.Height;

        // ZFP is set up only when parameters exist and this band's MinBits is non-zero; other
        // pixel types log and get no ZFP type.
        if (rasterReader.ds.ZfpParameters != null && rasterReader.ds.ZfpParameters[idx].MinBits != 0)
        {
            switch (NumericConverter<TPixelType>.PixelType)
            {
                case RasterPixelType.PT_FLOAT:
                    zfpType = Zfp.zfp_type.Float;
                    break;
                case RasterPixelType.PT_DOUBLE:
                    zfpType = Zfp.zfp_type.Double;
                    break;
                default:
                    GlobalLog.LogDebug($"ZFP Compression is not supported for PixelType {NumericConverter<TPixelType>.PixelType}");
                    break;
            }
            if (zfpType != Zfp.zfp_type.None)
            {
                zfParameters = rasterReader.ds.ZfpParameters[idx];
                // theoretically blockSize2D could reach a size much bigger than bytes for block.
                // We have to ensure that the decompression does not rely on the compressed data to be smaller
                // -> We have to reserve a space that is even slightly higher than by bpb,
                // otherwise it may throw an error or crash.
                maxCompressedSize = (int) Zfp.GetMaxCompressedSize2D(zfpType, (uint)blockSizeX, (uint)blockSizeY, in zfParameters);
                // Nine tenths of the raw block size, e.g. 262144 gives 235929 after integer
                // division.
                compressedSizeThresh = (9 * bpb) / 10;

            }
        }
    }

    public unsafe void readNativeBlockFromStream(int bx, int by, PinnedSpan2D<TPixelType> span)
    {
        // Blocks are numbered row by row, so with 4 blocks per row, bx 1 and by 2 give index 9.
        var blockIdx = by * blockCntW + bx;

        if (zfpType != Zfp.zfp_type.None)
        {
            using (var storageLock = fs.Parent.Storage.CreateReadLock())
            {
                // A stored length equal to bpb marks a raw block, which falls through to the plain
                // read below; any other length is treated as ZFP data and decompressed straight
                // into span under the read lock.
                if (fs.GetUncompressedLength(blockIdx) != bpb)
                {
                    using var bufferHandler = BufferHandler.CreateTemp<byte>();
                    fs.Read(blockIdx, bufferHandler);
                    var compressedSpan = bufferHandler.GetSpan();
                    unsafe
                    {
                        fixed (void* compressedPtr = &compressedSpan.GetPinnableReference())
                        {
                            Zfp.Decompress2D(zfpType, (uint)blockSizeX, (uint)blockSizeY, (IntPtr)compressedPtr, (ulong) compressedSpan.Length,
                                in zfParameters, (IntPtr)span.Pointer);
                            return;
                        }
                    }
                }
            }
        }

        // Wraps the caller's pinned pixels as a byte buffer of exactly bpb bytes, so span must
        // hold a full block and ReadExact fills it without a copy.
        using var blockBuffer = BufferHandler.CreateWithFixedCapacity(PointerMemoryManager.CreateUnsafe((byte*)span.Pointer, bpb));
        fs.ReadExact(blockIdx, blockBuffer);
    }

    public unsafe void writeNativeBlockToStream(int bx, int by, PinnedSpan2D<TPixelType> span, BlockHasNoData hasNoData)
    {
        var blockIdx = by * blockCntW + bx;

        // When the ZFP attempt reports success the raw write is skipped; otherwise the block is
        // stored uncompressed by ZFP below.
        if (zfpType != Zfp.zfp_type.None && trySaveZfpCompressed(blockIdx, span, hasNoData))
        {
            return;
        }
        
        var srcSpan = new ReadOnlySpan<byte>(span.Pointer, bpb);
        // The raw block is written with the raster's general compression type, so even ZFP bands
        // can fall back to it.
        fs.Write(blockIdx, srcSpan, bpb, compressionType);
    }
}
