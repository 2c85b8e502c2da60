/*
 * Extension helpers over DirectXTexNet that choose a codec from a file extension, load and save
 * ScratchImages through the TGA, DDS, HDR, JPG and WIC entry points, map a mip/item/slice triple
 * to an image index, and pick and apply block compression. DetermineFormat feeds LoadFromFile and
 * SaveToFile. The WIC save path also needs DetermineWicContainerFormat, so an extension that
 * DetermineFormat sends to WIC but that has no WIC codec fails on save. IsCompressable chooses a
 * BC target from TextureOptions flags, and CompressIfPossible applies it, taking DeviceLocker's
 * lock around device-based compression.
 */
using DirectXTexNet;
using System;
using System.Buffers;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.DirectXTex;

public static class DirectXTexExtensions
{
    /// <summary>
    /// Compares the extension case-insensitively, and anything that is not tga, targa, dds, hdr,
    /// jpg or jpeg falls to WIC, including a path with no extension.
    /// </summary>
    public static DxTexFormat DetermineFormat(this TexHelper texHelper, string filePath)
    {
        var ext = Path.GetExtension(filePath);
        if (".tga".Equals(ext, StringComparison.InvariantCultureIgnoreCase) || ".targa".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return DxTexFormat.TGA;
        if (".dds".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return DxTexFormat.DDS;
        if (".hdr".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return DxTexFormat.HDR;
        if (".jpg".Equals(ext, StringComparison.InvariantCultureIgnoreCase) || ".jpeg".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return DxTexFormat.JPG;

        return DxTexFormat.WIC;
    }

    /// <summary>
    /// Returns the WIC codec GUID for the extension and throws ArgumentException for any other, for
    /// example ".tga" or an empty extension, so it only suits files headed for the WIC path.
    /// </summary>
    public static Guid DetermineWicContainerFormat(this TexHelper texHelper, string filePath)
    {
        var ext = Path.GetExtension(filePath);
        if (".jpg".Equals(ext, StringComparison.InvariantCultureIgnoreCase) || ".jpeg".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.JPEG);
        if (".bmp".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.BMP);
        if (".ico".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.ICO);
        if (".gif".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.GIF);
        if (".png".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.PNG);
        if (".tif".Equals(ext, StringComparison.InvariantCultureIgnoreCase) || ".tiff".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.TIFF);
        if (".hdp".Equals(ext, StringComparison.InvariantCultureIgnoreCase) || ".jxr".Equals(ext, StringComparison.InvariantCultureIgnoreCase) ||
            ".wdp".Equals(ext, StringComparison.InvariantCultureIgnoreCase))
            return texHelper.GetWICCodec(WICCodecs.WMP);

        throw new ArgumentException("Could not determine WIC Container Format for '" + ext + "'");
    }

    public static ScratchImage LoadFromFile(this TexHelper texHelper, string filePath)
    {
        return LoadFromFile(texHelper, filePath, DetermineFormat(texHelper, filePath));
    }

    /// <summary>
    /// There is no JPG branch here, so JPG and WIC formats are both decoded by LoadFromWICFile.
    /// </summary>
    public static ScratchImage LoadFromFile(this TexHelper texHelper, string filePath, DxTexFormat format)
    {
        if (format == DxTexFormat.TGA)
            return texHelper.LoadFromTGAFile(filePath);
        if (format == DxTexFormat.DDS)
            return texHelper.LoadFromDDSFile(filePath, DDS_FLAGS.NONE);
        if (format == DxTexFormat.HDR)
            return texHelper.LoadFromHDRFile(filePath);
        return texHelper.LoadFromWICFile(filePath, WIC_FLAGS.NONE);
    }

    public static ScratchImage LoadFromMemory(this TexHelper texHelper, Stream stream, DxTexFormat format)
    {
        // The StreamData is disposed when this method returns, which is after the inner load has
        // finished reading its Data pointer.
        using var data = new StreamData(stream);
        return LoadFromMemory(texHelper, data.Data, data.Length, format);
    }

    public unsafe static ScratchImage LoadFromMemory(this TexHelper texHelper, Span<byte> span, DxTexFormat format)
    {
        // The span stays pinned only for the duration of the call, so the loader must not keep the
        // pointer beyond it.
        fixed(byte* pointer = &span.GetPinnableReference())
            return LoadFromMemory(texHelper, (IntPtr) pointer, span.Length, format);
    }

    /// <summary>
    /// Uses the same dispatch as the file-based overload: TGA, DDS and HDR have their own readers,
    /// and every other format, JPG included, goes to WIC.
    /// </summary>
    public static ScratchImage LoadFromMemory(this TexHelper texHelper, IntPtr source, long size, DxTexFormat format)
    {
        if (format == DxTexFormat.TGA)
            return texHelper.LoadFromTGAMemory(source, size);
        if (format == DxTexFormat.DDS)
            return texHelper.LoadFromDDSMemory(source, size, DDS_FLAGS.NONE);
        if (format == DxTexFormat.HDR)
            return texHelper.LoadFromHDRMemory(source, size);
        return texHelper.LoadFromWICMemory(source, size, WIC_FLAGS.NONE);
    }

    public static void SaveToFile(this ScratchImage scratchImage, string filePath, float quality)
    {
        SaveToFile(scratchImage, filePath, DetermineFormat(TexHelper.Instance, filePath), quality);
    }

    /// <summary>
    /// quality is used only on the JPG branch, and every other writer ignores it.
    /// </summary>
    public static void SaveToFile(this ScratchImage scratchImage, string filePath, DxTexFormat format, float quality)
    {
        if (format == DxTexFormat.TGA)
            scratchImage.SaveToTGAFile(0, filePath);
        else if (format == DxTexFormat.DDS)
            scratchImage.SaveToDDSFile(DDS_FLAGS.NONE, filePath);
        else if (format == DxTexFormat.HDR)
            scratchImage.SaveToHDRFile(0, filePath);
        else if (format == DxTexFormat.JPG)
            scratchImage.SaveToJPGFile(0, quality, filePath);
        else
        {
            // For example "x.png" resolves to the PNG codec, but "x.xyz" is sent here by
            // DetermineFormat and then throws ArgumentException.
            var wicContainerFormat = DetermineWicContainerFormat(TexHelper.Instance, filePath);
            scratchImage.SaveToWICFile(0, WIC_FLAGS.NONE, wicContainerFormat, filePath);
        }
    }

    /// <summary>
    /// With no file path to inspect, the WIC container comes from the parameter, and a default Guid
    /// falls back to the JPEG codec; quality matters only for JPG.
    /// </summary>
    public static UnmanagedMemoryStream SaveToMemory(this ScratchImage scratchImage, DxTexFormat format, float quality, Guid wicContainerFormat = default)
    {
        if (format == DxTexFormat.TGA)
            return scratchImage.SaveToTGAMemory(0);
        if (format == DxTexFormat.DDS)
            return scratchImage.SaveToDDSMemory(DDS_FLAGS.NONE);
        if (format == DxTexFormat.HDR)
            return scratchImage.SaveToHDRMemory(0);
        if (format == DxTexFormat.JPG)
            return scratchImage.SaveToJPGMemory(0, quality);

        if (wicContainerFormat == default)
            wicContainerFormat = TexHelper.Instance.GetWICCodec(WICCodecs.JPEG);

        return scratchImage.SaveToWICMemory(0, WIC_FLAGS.NONE, wicContainerFormat);
    }

    /// <summary>
    /// Wraps the image's raw pixel pointer without copying it, so the ScratchImage that owns the
    /// pixels must outlive the returned span.
    /// </summary>
    public unsafe static PinnedSpan2D<T> GetPinnedSpan2D<T>(this Image image) where T : unmanaged
    {
        // T must match the pixel size exactly; for example, a 32-bit format gives 32 / 8 = 4
        // bytes, so T must be a 4-byte struct.
        if (sizeof(T) != TexHelper.Instance.BitsPerPixel(image.Format) / 8)
            throw new Exception("Bytes per pixel does not match struct size.");

        // Row pitch converted to elements: a RowPitch of 1024 bytes with a 4-byte T gives a stride
        // of 256, used as the Y step while X steps by 1.
        var rowPitch = image.RowPitch / sizeof(T);
        if (rowPitch * sizeof(T) != image.RowPitch)
            throw new NotSupportedException("Image RowPitch is not a multiple of BytesPerPixel.");

        return new PinnedSpan2D<T>((T*) image.Pixels, new Index2(image.Width, image.Height), new LongIndex2(1, rowPitch));
    }

    /// <summary>
    /// Returns the flat index DirectXTex uses for a sub-image, or -1 when mip, item or slice is out
    /// of range or the dimension is unknown.
    /// </summary>
    public static int ComputeIndex(ref TexMetadata metadata, int mip, int item, int slice)
    {
        if (mip >= metadata.MipLevels)
            return -1;

        switch(metadata.Dimension)
        {
            case TEX_DIMENSION.TEXTURE1D:
            case TEX_DIMENSION.TEXTURE2D:
                if (slice > 0)
                    return -1;
                if (item >= metadata.ArraySize)
                    return -1;
                // Each array item stores all its mips together; for example, with MipLevels 5,
                // item 2 and mip 3 this gives 2 * 5 + 3 = 13.
                return item * metadata.MipLevels + mip;

            case TEX_DIMENSION.TEXTURE3D:
                if (item > 0)
                    return -1;
                // Skips the slices of every earlier mip, halving depth per level down to 1; for
                // example, with Depth 8, mip 2 and slice 1, index becomes 8 + 4 = 12, depth
                // becomes 2, and 13 is returned.
                int index = 0, depth = metadata.Depth;
                for(int j = 0; j < mip; ++j)
                {
                    index += depth;
                    if (depth > 1)
                        depth >>= 1;
                }

                if (slice >= depth)
                    return -1;

                index += slice;
                return index;

            default:
                return -1;
        }
    }

    /// <summary>
    /// Returns the BC format to compress to, or UNKNOWN when CompressionAllowed is clear or the
    /// source format is not listed for the chosen branch. Flags are checked in order: NormalMap
    /// first, then UseDirectComputeBC7, then AlphaFull, and otherwise BC1. For example,
    /// R8G8B8A8_UNORM_SRGB with only CompressionAllowed gives BC1_UNORM_SRGB, and R8_UNORM gives
    /// BC4_UNORM in every branch except the normal-map one.
    /// </summary>
    public static DXGI_FORMAT IsCompressable(this DXGI_FORMAT format, TextureOptions textureOptions, IntPtr device, out bool useDevice)
    {
        useDevice = false;

        if ((textureOptions.Flags & TextureFlags.CompressionAllowed) != 0)
        {
            if ((textureOptions.Flags & TextureFlags.NormalMap) != 0)
            {
                // Normal maps go to two-channel BC5, signed sources to BC5_SNORM, and others to
                // BC5_UNORM.
                switch(format)
                {
                    case DXGI_FORMAT.R8G8B8A8_UNORM:
                    case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB:
                    case DXGI_FORMAT.R8G8B8A8_UINT:
                    case DXGI_FORMAT.R8G8_UNORM:
                    case DXGI_FORMAT.R8G8_UINT:
                    case DXGI_FORMAT.B8G8R8A8_UNORM:
                    case DXGI_FORMAT.B8G8R8X8_UNORM:
                    case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB:
                        return DXGI_FORMAT.BC5_UNORM;

                    case DXGI_FORMAT.R8G8B8A8_SNORM:
                    case DXGI_FORMAT.R8G8_SNORM:
                    case DXGI_FORMAT.R8G8_SINT:
                        return DXGI_FORMAT.BC5_SNORM;
                }
            }
            else if ((textureOptions.Flags & TextureFlags.UseDirectComputeBC7) != 0)
            {
                // This is set before the switch, so it can be true even when the format matches
                // nothing and UNKNOWN is returned.
                useDevice = device != IntPtr.Zero;
                switch(format)
                {
                    case DXGI_FORMAT.R8G8B8A8_UNORM:
                    case DXGI_FORMAT.R8G8B8A8_UINT:
                    case DXGI_FORMAT.B8G8R8A8_UNORM:
                    case DXGI_FORMAT.B8G8R8X8_UNORM:
                        return DXGI_FORMAT.BC7_UNORM;

                    case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB:
                        return DXGI_FORMAT.BC7_UNORM_SRGB;

                    case DXGI_FORMAT.R8_UINT:
                    case DXGI_FORMAT.R8_UNORM:
                        return DXGI_FORMAT.BC4_UNORM;

                    case DXGI_FORMAT.R8_SNORM:
                        return DXGI_FORMAT.BC4_SNORM;
                }
            }
            else if ((textureOptions.Flags & TextureFlags.AlphaFull) != 0)
            {
                switch(format)
                {
                    case DXGI_FORMAT.R8G8B8A8_UNORM:
                    case DXGI_FORMAT.R8G8B8A8_UINT:
                    case DXGI_FORMAT.B8G8R8A8_UNORM:
                    case DXGI_FORMAT.B8G8R8X8_UNORM:
                        return DXGI_FORMAT.BC3_UNORM;

                    case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB:
                        return DXGI_FORMAT.BC3_UNORM_SRGB;

                    case DXGI_FORMAT.R8_UINT:
                    case DXGI_FORMAT.R8_UNORM:
                        return DXGI_FORMAT.BC4_UNORM;

                    case DXGI_FORMAT.R8_SNORM:
                        return DXGI_FORMAT.BC4_SNORM;
                }
            }
            else
            {
                switch(format)
                {
                    case DXGI_FORMAT.R8G8B8A8_UNORM:
                    case DXGI_FORMAT.R8G8B8A8_UINT:
                    case DXGI_FORMAT.B8G8R8A8_UNORM:
                    case DXGI_FORMAT.B8G8R8X8_UNORM:
                        return DXGI_FORMAT.BC1_UNORM;

                    case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB:
                    case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB:
                        return DXGI_FORMAT.BC1_UNORM_SRGB;

                    case DXGI_FORMAT.R8_UINT:
                    case DXGI_FORMAT.R8_UNORM:
                        return DXGI_FORMAT.BC4_UNORM;

                    case DXGI_FORMAT.R8_SNORM:
                        return DXGI_FORMAT.BC4_SNORM;
                }
            }
        }

        return DXGI_FORMAT.UNKNOWN;
    }

    /// <summary>
    /// Returns a new compressed image, or null, never the input, when no target format exists or
    /// either side is not a multiple of 4; for example, a width of 130 gives 130 / 4 * 4 = 128,
    /// which does not equal 130, so the result is null.
    /// </summary>
    public static ScratchImage CompressIfPossible(this ScratchImage scratchImage, TextureOptions textureOptions, IntPtr device)
    {
        var fileMetaData = scratchImage.GetMetadata();

        var desiredFormat = IsCompressable(fileMetaData.Format, textureOptions, device, out var useDevice);
        if (desiredFormat == DXGI_FORMAT.UNKNOWN ||
            fileMetaData.Width / 4 * 4 != fileMetaData.Width ||
            fileMetaData.Height / 4 * 4 != fileMetaData.Height)
            return null;

        var compressFlags = TEX_COMPRESS_FLAGS.DEFAULT;
        // UNIFORM weighting is requested for Uniform or NormalMap textures.
        if ((textureOptions.Flags & (TextureFlags.Uniform | TextureFlags.NormalMap)) != 0)
            compressFlags |= TEX_COMPRESS_FLAGS.UNIFORM;

        if (useDevice)
        {
            // The shared device is serialized across threads for the call, except on a thread
            // flagged IsMainThread; this path passes 1 as the last argument, so
            // CompressionAlphaThreshold is used only on the CPU path.
            using var deviceLocker = DeviceLocker.GetDeviceLock();

            return scratchImage.Compress(device, desiredFormat, compressFlags, 1);
        }

        return scratchImage.Compress(desiredFormat, compressFlags, textureOptions.CompressionAlphaThreshold);
    }
}
