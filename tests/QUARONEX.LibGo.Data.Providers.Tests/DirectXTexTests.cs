using DirectXTexNet;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Helpers;

namespace QUARONEX.LibGo.Data.Providers.Tests;

// DxTexImageDecoderProvider, registered as the program registers it at start, decodes image tiles
// (here a DDS file the test writes) and declines pixel types it has no texture format for.
public class DirectXTexTests
{
    static DirectXTexTests() => ImageDecoderProviderManager.AddProvider(new DxTexImageDecoderProvider(92));

    [Fact]
    public unsafe void Dds_DecodedThroughRegisteredProvider()
    {
        byte[] dds;
        using (var image = TexHelper.Instance.Initialize2D(DXGI_FORMAT.R8G8B8A8_UNORM, 4, 2, 1, 1))
        {
            var pixels = (byte*)image.GetImage(0).Pixels;
            for (int i = 0; i < 4 * 2 * 4; i++)
                pixels[i] = (byte)(i * 7);
            using var stream = image.SaveToDDSMemory(DDS_FLAGS.NONE);
            dds = new byte[stream.Length];
            stream.ReadExactly(dds);
        }

        var decoder = ImageDecoderProviderManager.GetImageDecoder<byte>(ImageDecoderType.Imagery, 4);
        Assert.IsType<DxTexImageDecoder>(decoder);
        var data = decoder.LoadImageDataFromBytes(dds, 4, 2);
        using var pinned = data.PinnedData!;
        Assert.Equal(new Indices.Index2(4, 2), data.Size);
        // pixel (3, 1), band 2 (blue): byte 4 * (1 * 4 + 3) + 2 = 30 of the written image
        var p = (byte*)pinned.Pointer + 1 * data.PixelStride.Y + 3 * data.PixelStride.X + data.BandMapping[2] * data.BandStride;
        Assert.Equal(30 * 7, *p);
        Assert.Throws<Exception>(() => decoder.LoadImageDataFromBytes(dds, 2, 2));
    }

    [Fact]
    public void UnsupportedPixelTypeOrFormat_NoDecoder()
    {
        Assert.Null(ImageDecoderProviderManager.GetImageDecoder<double>(ImageDecoderType.Imagery, 1));
        Assert.Null(ImageDecoderProviderManager.GetImageDecoder<byte>(ImageDecoderType.Imagery, 4, "image/tiff"));
    }
}
