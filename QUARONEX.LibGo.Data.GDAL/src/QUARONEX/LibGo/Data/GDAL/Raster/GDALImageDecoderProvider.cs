/*
 * Provides a GDAL-based image decoder that turns encoded image bytes held in memory into a pinned
 * pixel block. The provider declines only when a different decoder type is requested; otherwise it
 * builds a decoder for the pixel type implied by TPixelType. The decoder fixes an identity band
 * mapping when it is constructed. Each LoadImageDataFromBytes call opens an in-memory reader,
 * reads the whole image as one block, and passes the block's pinned buffer and strides to
 * ImageData.
 */
using System.Collections.Immutable;
using System.Numerics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using OSGeo.GDAL;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;
namespace QUARONEX.LibGo.Data.GDAL.Raster;
public class GDALImageDecoderProvider : ImageDecoderProvider
{
    public GDALImageDecoderProvider(int priority) : base(priority)
    {
    }

    public override IImageDecoder? GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string imageFormat)
    {
        // A null type accepts any decoder; only an explicitly requested non-GDAL type is refused.
        if (type != null && type != ImageDecoderType.GDAL)
            return null;

        var pixelType = NumericConverters.NumericConverter<TPixelType>.PixelType;
        // Only single-band 8-bit MRF input gets an explicit data type open option. Every other
        // combination opens with no options.
        if ("image/mrf".Equals(imageFormat, StringComparison.OrdinalIgnoreCase) && pixelType == RasterPixelType.PT_UCHAR && bandCount == 1)
        {
            return new GDALImageDecoder<TPixelType>(pixelType, bandCount, true);
        }
        else
        {
            return new GDALImageDecoder<TPixelType>(pixelType, bandCount, false);
        }
    }
}

public class GDALImageDecoder<TPixelType> : IImageDecoder where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    public readonly RasterPixelType PixelType;
    public readonly int BPB;
    private readonly string[]? openOptions = null;
    private readonly int bandCount;
    private readonly int[] bandMapping;
    private readonly ImmutableArray<BandIndexPair> bandIndexPairs;
    private readonly int dataChannelsPerBlock;

    public int BandCount => bandMapping.Length;

    public int GetBandMapping(int bandIndex)
    {
        return bandMapping[bandIndex];
    }

    public GDALImageDecoder(RasterPixelType pixelType, int bandCount, bool setDataType)
    {
        PixelType = pixelType;
        this.bandCount = bandCount;
        BPB = RasterHelpers.GetBytesPerPixel(pixelType);

        if (setDataType)
        {
            // If getDataType yields GDT_Byte, the option becomes DATATYPE=BYTE.
            openOptions = ["DATATYPE="+ GDALRasterReaderHelpers.getDataType(pixelType).ToString().ToUpper().Replace("GDT_", "")];
        }

        // Band i maps to data index i, so the mapping is the identity and BandCount equals
        // bandCount.
        bandMapping = new int[bandCount];
        var pairs = new BandIndexPair[bandCount];
        for (int i = 0; i < bandMapping.Length; i++)
        {
            bandMapping[i] = i;
            pairs[i] = new BandIndexPair(i, bandMapping[i]);
        }
        bandIndexPairs = ImmutableArray.Create(pairs);
        // With the identity mapping this equals bandCount. Max throws on an empty sequence, so
        // bandCount must be at least 1.
        dataChannelsPerBlock = bandIndexPairs.Max(p => p.DataIndex) + 1;
    }

    public ImageData LoadImageDataFromBytes(Memory<byte> bytes, int width, int height)
    {
        using var reader = (IRasterReaderWriter<TPixelType>)RasterCreator.OpenRasterReaderFromMemory(bytes, openOptions)!;
        var blockSize = new Index2(width, height);
        var setup = new RasterBlockSetup(blockSize, true, true, dataChannelsPerBlock, bandIndexPairs);
        // Converts the reader's nullable no-data value to TPixelType for use while the block is
        // filled.
        var noDataData = NumericConverters.NumericConverter<TPixelType>.GetNoDataValue(reader.Info.NullableNoDataValue);

        // The buffer is sized for every band of every pixel, so 3 byte bands at 256x256 take
        // 196,608 bytes.
        var block = new SingleRasterBlock<TPixelType>(bandCount * BPB * width * height, Index2.Zero, new Index2(width, height),
            new LongIndex2(bandCount, bandCount * width), 1L, null, RasterBlockFlags.IsPinned, 0);
        reader.ReadBlock(setup, -1, block, noDataData);
       
        // The using declaration disposes the reader on return. The result refers to the block's
        // pinned buffer, not to the reader.
        return new ImageData(setup.DataChannelsPerBlock, BPB, bandMapping, block.ValidSize, block.PixelStride, block.BandStride, block.pinnedData);
    }
}
