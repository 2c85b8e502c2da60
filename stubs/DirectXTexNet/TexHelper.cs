// Stand-in for DirectXTexNet's TexHelper, written from its callers: loading images, format sizes and creating scratch images.
using System.Runtime.InteropServices;

namespace DirectXTexNet
{
    /// <summary>
    /// Loading decodes in managed code: a file is read whole, or the given memory is copied into a
    /// byte array, before DdsCodec or ImageCodec parse it. The DDS_FLAGS argument is ignored here,
    /// while DirectXTexNet passes those flags to DirectXTex, which changes how it loads the file.
    /// </summary>
    public sealed class TexHelper
    {
        public static readonly TexHelper Instance = new();

        private TexHelper()
        {
        }

        public int BitsPerPixel(DXGI_FORMAT fmt)
        {
            return FormatInfo.Get(fmt).BitsPerPixel;
        }

        /// <summary>Bits of the widest colour channel; for block-compressed formats that of their endpoints.</summary>
        public int BitsPerColor(DXGI_FORMAT fmt)
        {
            switch (fmt)
            {
                case DXGI_FORMAT.BC1_UNORM:
                case DXGI_FORMAT.BC1_UNORM_SRGB:
                case DXGI_FORMAT.BC2_UNORM:
                case DXGI_FORMAT.BC2_UNORM_SRGB:
                case DXGI_FORMAT.BC3_UNORM:
                case DXGI_FORMAT.BC3_UNORM_SRGB:
                    return 5;
                case DXGI_FORMAT.BC7_UNORM:
                case DXGI_FORMAT.BC7_UNORM_SRGB:
                    return 7;
            }
            return FormatInfo.Get(fmt).ChannelBytes * 8;
        }

        /// <summary>The WIC container format GUID of a codec.</summary>
        public Guid GetWICCodec(WICCodecs codec)
        {
            switch (codec)
            {
                case WICCodecs.BMP: return new Guid("0af1d87e-fcfe-4188-bdeb-a7906471cbe3");
                case WICCodecs.JPEG: return new Guid("19e4a5aa-5662-4fc5-a0c0-1758028e1057");
                case WICCodecs.PNG: return new Guid("1b7cfaf4-713f-473c-bbcd-6137425faeaf");
                case WICCodecs.TIFF: return new Guid("163bcc30-e2e9-4f0b-961d-a3e9fdb788a3");
                case WICCodecs.GIF: return new Guid("1f8a5601-7d4d-4cbd-9c82-1bc8d4eeb9a5");
                case WICCodecs.WMP: return new Guid("57a37caa-367a-4540-916b-f183c5093a4b");
                case WICCodecs.ICO: return new Guid("a3a860c4-338f-4c17-919a-fba4b5628f21");
                default: throw new ArgumentOutOfRangeException(nameof(codec));
            }
        }

        public ScratchImage LoadFromDDSFile(string szFile, DDS_FLAGS flags)
        {
            return DdsCodec.Read(File.ReadAllBytes(szFile));
        }

        public ScratchImage LoadFromDDSMemory(IntPtr pSource, long size, DDS_FLAGS flags)
        {
            return DdsCodec.Read(Copy(pSource, size));
        }

        public ScratchImage LoadFromTGAFile(string szFile)
        {
            return ImageCodec.LoadTga(File.ReadAllBytes(szFile));
        }

        public ScratchImage LoadFromTGAMemory(IntPtr pSource, long size)
        {
            return ImageCodec.LoadTga(Copy(pSource, size));
        }

        public ScratchImage LoadFromHDRFile(string szFile)
        {
            return ImageCodec.LoadHdr(File.ReadAllBytes(szFile));
        }

        public ScratchImage LoadFromHDRMemory(IntPtr pSource, long size)
        {
            return ImageCodec.LoadHdr(Copy(pSource, size));
        }

        public ScratchImage LoadFromWICFile(string szFile, WIC_FLAGS flags)
        {
            return ImageCodec.LoadWic(File.ReadAllBytes(szFile), flags);
        }

        public ScratchImage LoadFromWICMemory(IntPtr pSource, long size, WIC_FLAGS flags)
        {
            return ImageCodec.LoadWic(Copy(pSource, size), flags);
        }

        public ScratchImage Initialize2D(DXGI_FORMAT fmt, int width, int height, int arraySize, int mipLevels)
        {
            // A mipLevels of 0 becomes a single level here, while DirectXTex treats 0 as a request
            // for the full mip chain. A count larger than the chain allows is also not rejected
            // here.
            return ScratchImage.Allocate(new TexMetadata(width, height, 1, arraySize, Math.Max(1, mipLevels), TEX_MISC_FLAG.NONE, TEX_MISC_FLAG2.NONE, fmt, TEX_DIMENSION.TEXTURE2D));
        }

        public ScratchImage InitializeCube(DXGI_FORMAT fmt, int width, int height, int nCubes, int mipLevels)
        {
            // The mip count is handled the same way here: 0 gives one level, rather than
            // DirectXTex's full chain.
            return ScratchImage.Allocate(new TexMetadata(width, height, 1, nCubes * 6, Math.Max(1, mipLevels), TEX_MISC_FLAG.TEXTURECUBE, TEX_MISC_FLAG2.NONE, fmt, TEX_DIMENSION.TEXTURE2D));
        }

        /// <summary>A scratch image over images whose memory it does not own; it disposes takeOwnershipOf when disposed.</summary>
        public ScratchImage InitializeTemporary(Image[] images, TexMetadata metadata, params IDisposable[] takeOwnershipOf)
        {
            return new ScratchImage(metadata, images, IntPtr.Zero, takeOwnershipOf);
        }

        private static byte[] Copy(IntPtr pSource, long size)
        {
            var bytes = new byte[size];
            Marshal.Copy(pSource, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
