using QUARONEX.LibGo.Data.Skia;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class SkiaTests
{
    [Fact]
    public unsafe void SkiaSharpImageDecoder_DecodesPngIntoMappedBands()
    {
        byte[] png;
        using (var bitmap = new SKBitmap(new SKImageInfo(2, 2, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
        {
            bitmap.Erase(new SKColor(0, 0, 0, 255));
            bitmap.SetPixel(1, 0, new SKColor(200, 100, 50, 255));
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            png = data.ToArray();
        }
        // The decoder the Skia provider hands out for four byte bands.
        var decoder = new SkiaSharpImageDecoder(4, 4, 1, SKImageInfo.PlatformColorType);

        var image = decoder.LoadImageDataFromBytes(png, 2, 2);
        using var pinned = image.PinnedData!;

        Assert.Equal(2, image.Size.X);
        Assert.Equal(2, image.Size.Y);
        var p = (byte*)pinned.Pointer;
        long pixel = 1 * image.PixelStride.X; // x = 1, y = 0
        byte Band(int band) => p[pixel + decoder.GetBandMapping(band) * image.BandStride];
        Assert.Equal(new byte[] { 200, 100, 50, 255 }, new[] { Band(0), Band(1), Band(2), Band(3) });
        long nextRow = image.PixelStride.Y + 1 * image.PixelStride.X;
        Assert.Equal(0, p[nextRow + decoder.GetBandMapping(0)]);
    }
}
