// Part of the DirectXTexNet stand-in, written from its callers: reads and writes DirectDraw Surface (.dds) files, legacy and DX10 headers.
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace DirectXTexNet
{
    internal static class DdsCodec
    {
        private const uint Magic = 0x20534444; // "DDS "
        private const uint DdsdDepth = 0x800000, DdpfAlpha = 0x2, DdpfFourCC = 0x4, DdpfRgb = 0x40, DdpfLuminance = 0x20000;
        private const uint Caps2Cubemap = 0x200, Caps2Volume = 0x200000;
        private const uint MiscTextureCube = 0x4;

        public static bool IsDds(ReadOnlySpan<byte> data)
        {
            return data.Length >= 4 && BinaryPrimitives.ReadUInt32LittleEndian(data) == Magic;
        }

        public static unsafe ScratchImage Read(ReadOnlySpan<byte> data)
        {
            if (data.Length < 128 || !IsDds(data) || U(data, 4) != 124)
                throw new InvalidDataException("Not a DDS file.");

            int height = (int) U(data, 12), width = (int) U(data, 16);
            var depth = (U(data, 8) & DdsdDepth) != 0 ? Math.Max(1, (int) U(data, 24)) : 1;
            var mipLevels = Math.Max(1, (int) U(data, 28));
            uint pfFlags = U(data, 80), fourCC = U(data, 84), caps2 = U(data, 112);
            var offset = 128;
            var arraySize = 1;
            var miscFlags = TEX_MISC_FLAG.NONE;
            var dimension = (caps2 & Caps2Volume) != 0 ? TEX_DIMENSION.TEXTURE3D : TEX_DIMENSION.TEXTURE2D;
            DXGI_FORMAT format;
            if ((pfFlags & DdpfFourCC) != 0 && fourCC == FourCC("DX10"))
            {
                if (data.Length < 148)
                    throw new InvalidDataException("DDS file is truncated.");
                format = (DXGI_FORMAT) U(data, 128);
                dimension = (TEX_DIMENSION) U(data, 132);
                arraySize = Math.Max(1, (int) U(data, 140));
                if ((U(data, 136) & MiscTextureCube) != 0)
                {
                    miscFlags = TEX_MISC_FLAG.TEXTURECUBE;
                    arraySize *= 6;
                }
                offset = 148;
            }
            else
            {
                format = GetLegacyFormat(pfFlags, fourCC, U(data, 88), U(data, 92), U(data, 96), U(data, 100), U(data, 104));
                if ((caps2 & Caps2Cubemap) != 0)
                {
                    miscFlags = TEX_MISC_FLAG.TEXTURECUBE;
                    arraySize = 6;
                }
            }
            if (!Enum.IsDefined(format) || format == DXGI_FORMAT.UNKNOWN)
                throw new NotSupportedException("DDS pixel format " + format + " is not supported.");
            if (dimension != TEX_DIMENSION.TEXTURE3D)
                depth = 1;
            if (dimension == TEX_DIMENSION.TEXTURE1D)
                height = 1;

            // MiscFlags2 is always NONE here: the alpha-mode value in a DX10 header is not read,
            // and DXT2 and DXT4 load just like DXT3 and DXT5. DirectXTex records these alpha modes
            // in the metadata and marks DXT2 and DXT4 as premultiplied.
            var scratchImage = ScratchImage.Allocate(new TexMetadata(width, height, depth, arraySize, mipLevels, miscFlags, TEX_MISC_FLAG2.NONE, format, dimension));
            try
            {
                // The file stores the images in the order of the flat image list, each tightly packed.
                for (var i = 0; i < scratchImage.GetImageCount(); i++)
                {
                    var image = scratchImage.GetImage(i);
                    if (offset + image.SlicePitch > data.Length)
                        throw new InvalidDataException("DDS file is truncated.");
                    data.Slice(offset, (int) image.SlicePitch).CopyTo(new Span<byte>((void*) image.Pixels, (int) image.SlicePitch));
                    offset += (int) image.SlicePitch;
                }
            }
            catch
            {
                scratchImage.Dispose();
                throw;
            }
            return scratchImage;
        }

        private static DXGI_FORMAT GetLegacyFormat(uint flags, uint fourCC, uint bits, uint r, uint g, uint b, uint a)
        {
            if ((flags & DdpfFourCC) != 0)
            {
                if (fourCC == FourCC("DXT1")) return DXGI_FORMAT.BC1_UNORM;
                if (fourCC == FourCC("DXT2") || fourCC == FourCC("DXT3")) return DXGI_FORMAT.BC2_UNORM;
                if (fourCC == FourCC("DXT4") || fourCC == FourCC("DXT5")) return DXGI_FORMAT.BC3_UNORM;
                if (fourCC == FourCC("ATI1") || fourCC == FourCC("BC4U")) return DXGI_FORMAT.BC4_UNORM;
                if (fourCC == FourCC("BC4S")) return DXGI_FORMAT.BC4_SNORM;
                if (fourCC == FourCC("ATI2") || fourCC == FourCC("BC5U")) return DXGI_FORMAT.BC5_UNORM;
                if (fourCC == FourCC("BC5S")) return DXGI_FORMAT.BC5_SNORM;
                // D3DFORMAT numbers stored as FourCC.
                switch (fourCC)
                {
                    case 36: return DXGI_FORMAT.R16G16B16A16_UNORM;
                    case 114: return DXGI_FORMAT.R32_FLOAT;
                    case 115: return DXGI_FORMAT.R32G32_FLOAT;
                    case 116: return DXGI_FORMAT.R32G32B32A32_FLOAT;
                }
            }
            else if ((flags & DdpfRgb) != 0)
            {
                if (bits == 32 && r == 0xff && g == 0xff00 && b == 0xff0000) return DXGI_FORMAT.R8G8B8A8_UNORM;
                if (bits == 32 && r == 0xff0000 && g == 0xff00 && b == 0xff) return a != 0 ? DXGI_FORMAT.B8G8R8A8_UNORM : DXGI_FORMAT.B8G8R8X8_UNORM;
                if (bits == 32 && r == 0xffff && g == 0xffff0000) return DXGI_FORMAT.R16G16_UNORM;
                if (bits == 16 && r == 0xffff) return DXGI_FORMAT.R16_UNORM;
                if (bits == 8 && r == 0xff) return DXGI_FORMAT.R8_UNORM;
            }
            else if ((flags & DdpfLuminance) != 0)
            {
                if (bits == 8) return DXGI_FORMAT.R8_UNORM;
                if (bits == 16 && r == 0xffff) return DXGI_FORMAT.R16_UNORM;
                if (bits == 16 && r == 0xff && a == 0xff00) return DXGI_FORMAT.R8G8_UNORM;
            }
            else if ((flags & DdpfAlpha) != 0 && bits == 8)
                return DXGI_FORMAT.A8_UNORM;

            // Any legacy pixel format not matched above gives UNKNOWN, so Read throws.
            // DirectXTex's DDS loader also reads other legacy layouts, such as 24-bit RGB, by
            // expanding them to a supported format.
            return DXGI_FORMAT.UNKNOWN;
        }

        /// <summary>Writes all images under a DX10 header.</summary>
        public static unsafe byte[] Write(TexMetadata metadata, Image[] images)
        {
            var info = FormatInfo.Get(metadata.Format);
            info.ComputePitch(metadata.Width, metadata.Height, out var topRowPitch, out var topSlicePitch);
            var cube = (metadata.MiscFlags & TEX_MISC_FLAG.TEXTURECUBE) != 0;
            var is3D = metadata.Dimension == TEX_DIMENSION.TEXTURE3D;

            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            writer.Write(Magic);
            writer.Write(124u);
            // CAPS | HEIGHT | WIDTH | PIXELFORMAT | MIPMAPCOUNT, with LINEARSIZE or PITCH, and DEPTH for volumes.
            writer.Write(0x1u | 0x2u | 0x4u | 0x1000u | 0x20000u | (info.IsCompressed ? 0x80000u : 0x8u) | (is3D ? DdsdDepth : 0));
            writer.Write((uint) metadata.Height);
            writer.Write((uint) metadata.Width);
            writer.Write((uint) (info.IsCompressed ? topSlicePitch : topRowPitch));
            writer.Write((uint) (is3D ? metadata.Depth : 0));
            writer.Write((uint) metadata.MipLevels);
            writer.Write(new byte[44]);
            writer.Write(32u);
            writer.Write(DdpfFourCC);
            writer.Write(FourCC("DX10"));
            writer.Write(new byte[20]);
            writer.Write(0x1000u | (metadata.MipLevels > 1 || cube || metadata.ArraySize > 1 ? 0x8u : 0) | (metadata.MipLevels > 1 ? 0x400000u : 0));
            writer.Write((cube ? 0xFE00u : 0) | (is3D ? Caps2Volume : 0));
            writer.Write(new byte[12]);
            writer.Write((uint) metadata.Format);
            writer.Write((uint) metadata.Dimension);
            writer.Write(cube ? MiscTextureCube : 0u);
            writer.Write((uint) (cube ? metadata.ArraySize / 6 : metadata.ArraySize));
            writer.Write((uint) metadata.MiscFlags2);

            foreach (var image in images)
            {
                info.ComputePitch(image.Width, image.Height, out var rowPitch, out var slicePitch);
                var rows = slicePitch / rowPitch;
                for (var y = 0; y < rows; y++)
                    writer.Write(new ReadOnlySpan<byte>((byte*) image.Pixels + y * image.RowPitch, (int) rowPitch));
            }
            writer.Flush();
            return stream.ToArray();
        }

        private static uint U(ReadOnlySpan<byte> data, int offset)
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(data.Slice(offset));
        }

        private static uint FourCC(string code)
        {
            return (uint) (code[0] | code[1] << 8 | code[2] << 16 | code[3] << 24);
        }
    }
}
