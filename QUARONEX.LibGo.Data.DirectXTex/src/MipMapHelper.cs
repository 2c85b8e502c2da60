/*
 * Computes mip chain sizes and builds a CPU-generated mip chain for single-level, non-3D textures.
 * GenerateMipMapsIfPossible picks a generator, then CreateTempWithEmptyMipMaps allocates one
 * pinned buffer holding every extra level of every array item and wraps the source's base images
 * plus the new level images in a temporary ScratchImage, and finally GenerateMipMaps fills each
 * level from the one above. Chains stop once the larger side is 4 or less.
 */
using System;
using DirectXTexNet;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.DirectXTex;

public static class MipMapHelper
{
    public const int MaxMipMapCount = 16;

    /// <summary>
    /// A value of zero or less requests the full chain. For example, 16x8 at 4 bytes gives 3
    /// levels: 512 + 128 + 32 = 672 bytes, with no row padding or alignment.
    /// </summary>
    public static int GetSizeInBytes(int width, int height, int mipMapLevels, int bytesPerPixel)
    {
        var toProcess = mipMapLevels;
        if (mipMapLevels <= 0)
            toProcess = DetermineLevelCount(width, height);

        var w = width;
        var h = height;
        var totalSize = 0;

        for(var i = 0; i < toProcess; i++)
        {
            totalSize += w * h * bytesPerPixel;
            w /= 2;
            h /= 2;
            if (w < 1) w = 1;
            if (h < 1) h = 1;
        }

        return totalSize;
    }

    /// <summary>
    /// Counts halvings of the larger side until it is 4 or less; for example, 1024 gives 9 levels,
    /// and any size of 4 or less, including 0, gives 1.
    /// </summary>
    public static int DetermineLevelCount(int width, int height)
    {
        var maxSize = Math.Max(width, height);
        var levels = 1;
        while (maxSize > 4)
        {
            maxSize /= 2;
            levels += 1;
        }

        return levels;
    }

    /// <summary>
    /// Fills only the levels below the base and returns how many were written, bounded by the span
    /// length; bpp here is bytes per pixel. For example, 256x128 yields 6 levels, from 128x64 down
    /// to 4x2.
    /// </summary>
    public static int ComputeMipMapLevelSizes(int width, int height, int bpp, Span<MipMapLevelInfo> levels, int byteAlignment, out long totalByteLength)
    {
        var maxSize = Math.Max(width, height);
        totalByteLength = 0;
        int i;
        for(i = 0; i < levels.Length && maxSize > 4; i++)
        {
            maxSize /= 2;
            width = Math.Max(1, width / 2);
            height = Math.Max(1, height / 2);
            // Rows are padded to a multiple of 4 bytes; for example, width 3 at 1 byte gives (3 +
            // 3) / 4 * 4 = 4.
            long rowPitch = (bpp * width + 3) / 4 * 4;
            var slicePitch = rowPitch * height;
            var size = slicePitch.GetLargerMultipleOf(byteAlignment);
            levels[i] = new MipMapLevelInfo
            {
                Width = width,
                Height = height,
                RowPitch = rowPitch,
                SlicePitch = slicePitch,
                TotalSize = size
            };
            totalByteLength += size;
        }

        return i;
    }

    /// <summary>
    /// Returns null when the image already has mips, is 3D, or has no generator. The result's base
    /// entries are the source's own Image values, so the source must stay alive while the result is
    /// used.
    /// </summary>
    public static ScratchImage GenerateMipMapsIfPossible(this ScratchImage scratchImage, int levels, PinnedAllocatorMode allocatorMode)
    {
        var metaData = scratchImage.GetMetadata();
        if (metaData.MipLevels == 1 && metaData.Dimension != TEX_DIMENSION.TEXTURE3D)
        {
            var generator = MipMapGenerator.GetGenerator(metaData.Format);
            if (generator != null)
            {
                var image = CreateTempWithEmptyMipMaps(scratchImage, levels, allocatorMode);
                try
                {
                    GenerateMipMaps(image, generator);
                }
                catch
                {
                    // If generation fails, the half-built temporary image is released before
                    // rethrowing.
                    image.Dispose();
                    throw;
                }

                return image;
            }
        }

        return null;
    }

    public static ScratchImage CreateTempWithEmptyMipMaps(this ScratchImage scratchImage, int levels, PinnedAllocatorMode allocatorMode)
    {
        var metaData = scratchImage.GetMetadata();

        var bpp = TexHelper.Instance.BitsPerPixel(metaData.Format) / 8;

        // DirectXTex only supports up to 16 mipmaps (including the base level). Add 1 to the result for consistency.
        var maxMipMaps = MaxMipMapCount;
        // For example, levels 4 leaves room for 3 extra levels, while 0 or any value above the
        // maximum leaves room for 16; the real count then comes from ComputeMipMapLevelSizes.
        if (levels > 0 && levels <= maxMipMaps)
            maxMipMaps = levels - 1;

        Span<MipMapLevelInfo> infos = stackalloc MipMapLevelInfo[maxMipMaps];
        maxMipMaps = ComputeMipMapLevelSizes(metaData.Width, metaData.Height, bpp, infos, allocatorMode.GetAlignment(8), out var totalSize);
        // The count is recomputed from what was actually written, because the chain may end before
        // the span is full.
        levels = maxMipMaps + 1;

        var images = new Image[levels * metaData.ArraySize];
        var meta = new TexMetadata(metaData.Width, metaData.Height, 1, metaData.ArraySize, levels, metaData.MiscFlags, metaData.MiscFlags2, metaData.Format, metaData.Dimension);
        // One buffer holds all items; each item's extra levels lie consecutively, and the pointer
        // advances by each level's TotalSize.
        var imageData = PinnedAllocator.Allocate<byte>(metaData.ArraySize * totalSize, false, allocatorMode);
        var pointer = imageData.Pointer;
        try
        {
            for(var item = 0; item < metaData.ArraySize; item++)
            {
                var image = scratchImage.GetImage(0, item, 0);
                // For 2D textures the index is item * levels + mip, matching ComputeIndex.
                images[DirectXTexExtensions.ComputeIndex(ref meta, 0, item, 0)] = image;

                for(var j = 0; j < maxMipMaps; j++)
                {
                    ref var levelSize = ref infos[j];
                    var level = new Image(levelSize.Width, levelSize.Height, image.Format, levelSize.RowPitch, levelSize.SlicePitch, pointer, imageData);
                    images[DirectXTexExtensions.ComputeIndex(ref meta, j + 1, item, 0)] = level;
                    image = level;
                    pointer += (nint) infos[j].TotalSize;
                }
            }
        }
        catch
        {
            // The buffer is released if building the image table fails.
            imageData.Dispose();
            throw;
        }

        return TexHelper.Instance.InitializeTemporary(images, meta, imageData);
    }

    /// <summary>
    /// Levels are filled in order, since each reads the previous one after it has been finished;
    /// only slice 0 is used, which fits 1D and 2D textures.
    /// </summary>
    public static void GenerateMipMaps(this ScratchImage scratchImage, MipMapGenerator mipMapGenerator)
    {
        var metaData = scratchImage.GetMetadata();
        var mipLevels = metaData.MipLevels;
        for(var item = 0; item < metaData.ArraySize; item++)
        {
            var image = scratchImage.GetImage(0, item, 0);
            for(var i = 1; i < mipLevels; i++)
            {
                var level = scratchImage.GetImage(i, item, 0);
                mipMapGenerator.ComputeLevel(level, image);
                image = level;
            }
        }
    }

    /// <summary>
    /// RowPitch is padded to 4 bytes, SlicePitch equals RowPitch * Height, and TotalSize is the
    /// aligned slice size the buffer pointer advances by.
    /// </summary>
    public struct MipMapLevelInfo
    {
        public int Width;
        public int Height;
        public long RowPitch;
        public long SlicePitch;
        public long TotalSize;
    }
}
