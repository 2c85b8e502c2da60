/*
 * Decodes WIC-encoded bytes into ImageData for a fixed target DXGI format. The constructor derives
 * the band count and bytes per band from that format, and LoadImageDataFromBytes decodes the
 * bytes, checks the size, converts the format when needed, and wraps the resulting ScratchImage in
 * ScratchImageData, which then owns and disposes it.
 */
using System;
using DirectXTexNet;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.DirectXTex;

public class DxTexImageDecoder : IImageDecoder
{
    public readonly DXGI_FORMAT PixelFormat;
    public readonly int BitsPerPixel;
    public readonly int BandCountRequested;
    public readonly int BandCountActual;
    public readonly int SizePerBandElement;

    private readonly int[] bandMapping;

    public int BandCount => bandMapping.Length;

    /// <inheritdoc />
    public int GetBandMapping(int bandIndex)
    {
        return bandMapping[bandIndex];
    }

    /// <summary>
    /// For example, R8G8B8A8_UNORM has 32 bits per pixel and 8 per color, giving 4 bands of 32 / 8
    /// / 4 = 1 byte each.
    /// </summary>
    public DxTexImageDecoder(DXGI_FORMAT pixelFormat, int bandCount)
    {
        PixelFormat = pixelFormat;
        BitsPerPixel = TexHelper.Instance.BitsPerPixel(PixelFormat);
        BandCountRequested = bandCount;
        BandCountActual = BitsPerPixel / TexHelper.Instance.BitsPerColor(PixelFormat);
        SizePerBandElement = BitsPerPixel / 8 / BandCountActual;
        bandMapping = RasterHelpers.GetDefaultMapping(BandCountActual);
    }

    public unsafe ImageData LoadImageDataFromBytes(Memory<byte> bytes, int width, int height)
    {
        fixed(byte* pointer = &bytes.Span.GetPinnableReference())
        {
            // The pointer is needed only while decoding, because the decoder writes into a new
            // ScratchImage.
            var sourceImageImage = TexHelper.Instance.LoadFromWICMemory((IntPtr) pointer, bytes.Length, WIC_FLAGS.FORCE_RGB | WIC_FLAGS.IGNORE_SRGB);
            var scrImg = sourceImageImage;
            try
            {
                var metaData = scrImg.GetMetadata();
                if (metaData.Width != width || metaData.Height != height)
                    throw new Exception("Size of WMS tile does not match expected size.");
                // Conversion happens only when both the format and the bit depth differ, so a
                // same-size format such as B8G8R8A8 versus R8G8B8A8 is kept as decoded.
                if (PixelFormat != metaData.Format && BitsPerPixel != TexHelper.Instance.BitsPerPixel(metaData.Format))
                    scrImg = scrImg.Convert(PixelFormat, TEX_FILTER_FLAGS.DEFAULT, 0.5f);
                var image = scrImg.GetImage(0);
                // X is the band count and Y is the row stride in band elements; for example, a
                // RowPitch of 1024 with 1-byte bands gives 1024.
                var size = new LongIndex2(BandCountActual, image.RowPitch / SizePerBandElement);
                if (size.Y * SizePerBandElement != image.RowPitch)
                    throw new Exception("Image RowPitch is not a multiple of sizeof(TPixelType)");

                // The long cast keeps the product from overflowing int; for example, 32 * 256 *
                // 256 / 8 = 262144 bytes.
                var sizeInBytes = (long) BitsPerPixel * metaData.Width * metaData.Height / 8;

                var pinnedData = new ScratchImageData(scrImg, image, sizeInBytes);

                return new ImageData(BandCountActual, SizePerBandElement, bandMapping, new Index2(metaData.Width, metaData.Height), size, 1, pinnedData);
            }
            catch
            {
                // Disposes whichever image is current, either the converted one or the original.
                scrImg?.Dispose();
                throw;
            }
            finally
            {
                // After a conversion the original is no longer referenced, so it is released here
                // on both success and failure.
                if (scrImg != sourceImageImage)
                    sourceImageImage.Dispose();
            }
        }
    }
}
