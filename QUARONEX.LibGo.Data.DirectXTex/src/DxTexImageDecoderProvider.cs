/*
 * Picks a DirectXTex pixel format for the requested element type and band count, and returns a
 * decoder built on it, or null so that other providers can answer. A null decoder type is
 * accepted, and only a non-null type other than Imagery is declined. The generic pixel type is
 * turned into a RasterPixelType through NumericConverter and then checked, together with the band
 * count, against a fixed table of DXGI formats. The priority value is passed to the base class
 * unchanged.
 */
using System;
using DirectXTexNet;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.DirectXTex;

public class DxTexImageDecoderProvider : ImageDecoderProvider
{
    public DxTexImageDecoderProvider(int priority)
        : base(priority)
    {
    }

    /// <inheritdoc />
    public override IImageDecoder GetImageDecoder<TPixelType>(ImageDecoderType? type, int bandCount, string imageFormat)
    {
        // TIFF and MRF payloads are declined so another provider with a decoder for them can
        // handle them.
        if (type.HasValue && type.GetValueOrDefault() != ImageDecoderType.Imagery ||
            "image/tiff".Equals(imageFormat, StringComparison.OrdinalIgnoreCase) ||
            "image/mrf".Equals(imageFormat, StringComparison.OrdinalIgnoreCase))
            return null;

        // Element types with no branch below, such as any pixel type other than the seven listed,
        // keep the UNKNOWN format and so get no decoder.
        var pixelType = NumericConverter<TPixelType>.PixelType;
        // UNKNOWN is the sentinel for "no mapping". Band counts of zero, negative or above four
        // never replace it.
        var format = DXGI_FORMAT.UNKNOWN;
        if (pixelType == RasterPixelType.PT_UCHAR)
        {
            // No three-channel 8-bit format is used, so three bands share the four-channel RGBA
            // layout. Two bands have no mapping, so PT_UCHAR with two bands returns null.
            if (bandCount == 1)
                format = DXGI_FORMAT.R8_UNORM;
            else if (bandCount == 3 || bandCount == 4)
                format = DXGI_FORMAT.R8G8B8A8_UNORM;
        }
        else if (pixelType == RasterPixelType.PT_CHAR)
        {
            if (bandCount == 1)
                format = DXGI_FORMAT.R8_SINT;
            else if (bandCount == 3 || bandCount == 4)
                format = DXGI_FORMAT.R8G8B8A8_SINT;
        }
        else if (pixelType == RasterPixelType.PT_USHORT)
        {
            // The 16-bit types add a two-channel format, but three bands are still widened to four
            // channels.
            if (bandCount == 1)
                format = DXGI_FORMAT.R16_UNORM;
            else if (bandCount == 2)
                format = DXGI_FORMAT.R16G16_UNORM;
            else if (bandCount == 3 || bandCount == 4)
                format = DXGI_FORMAT.R16G16B16A16_UNORM;
        }
        else if (pixelType == RasterPixelType.PT_SHORT)
        {
            if (bandCount == 1)
                format = DXGI_FORMAT.R16_SINT;
            else if (bandCount == 2)
                format = DXGI_FORMAT.R16G16_SINT;
            else if (bandCount == 3 || bandCount == 4)
                format = DXGI_FORMAT.R16G16B16A16_SINT;
        }
        else if (pixelType == RasterPixelType.PT_ULONG)
        {
            // The 32-bit types map three bands exactly, for example PT_ULONG with three bands
            // gives R32G32B32_UINT rather than a padded layout.
            if (bandCount == 1)
                format = DXGI_FORMAT.R32_UINT;
            else if (bandCount == 2)
                format = DXGI_FORMAT.R32G32_UINT;
            else if (bandCount == 3)
                format = DXGI_FORMAT.R32G32B32_UINT;
            else if (bandCount == 4)
                format = DXGI_FORMAT.R32G32B32A32_UINT;
        }
        else if (pixelType == RasterPixelType.PT_LONG)
        {
            if (bandCount == 1)
                format = DXGI_FORMAT.R32_SINT;
            else if (bandCount == 2)
                format = DXGI_FORMAT.R32G32_SINT;
            else if (bandCount == 3)
                format = DXGI_FORMAT.R32G32B32_SINT;
            else if (bandCount == 4)
                format = DXGI_FORMAT.R32G32B32A32_SINT;
        }
        else if (pixelType == RasterPixelType.PT_FLOAT)
        {
            if (bandCount == 1)
                format = DXGI_FORMAT.R32_FLOAT;
            else if (bandCount == 2)
                format = DXGI_FORMAT.R32G32_FLOAT;
            else if (bandCount == 3)
                format = DXGI_FORMAT.R32G32B32_FLOAT;
            else if (bandCount == 4)
                format = DXGI_FORMAT.R32G32B32A32_FLOAT;
        }

        // Returning null signals that this provider cannot handle the pixel type and band count
        // combination.
        return format != DXGI_FORMAT.UNKNOWN ? new DxTexImageDecoder(format, bandCount) : null;
    }
}
