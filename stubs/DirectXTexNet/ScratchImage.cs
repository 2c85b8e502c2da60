// Stand-in for DirectXTexNet's ScratchImage, written from its callers: a set of images (mips, array items, slices) that owns their memory.
using System.Numerics;
using System.Runtime.InteropServices;
using BCnEncoder.Encoder;
using BCnEncoder.Shared;

namespace DirectXTexNet
{
    public class ScratchImage : IDisposable
    {
        private readonly TexMetadata metadata;
        private readonly Image[] images;
        private readonly IDisposable[] owned;
        private IntPtr memory;

        internal ScratchImage(TexMetadata metadata, Image[] images, IntPtr memory, IDisposable[] owned)
        {
            this.metadata = metadata;
            this.images = images;
            this.memory = memory;
            this.owned = owned;
        }

        /// <summary>Allocates zeroed, tightly packed images for the metadata.</summary>
        internal static unsafe ScratchImage Allocate(TexMetadata metadata)
        {
            var info = FormatInfo.Get(metadata.Format);
            var is3D = metadata.Dimension == TEX_DIMENSION.TEXTURE3D;
            var count = 0;
            long total = 0;
            var depth = metadata.Depth;
            for (var mip = 0; mip < metadata.MipLevels; mip++)
            {
                info.ComputePitch(Math.Max(1, metadata.Width >> mip), Math.Max(1, metadata.Height >> mip), out _, out var slicePitch);
                var perMip = is3D ? depth : metadata.ArraySize;
                count += perMip;
                total += perMip * ((slicePitch + 15) & ~15L);
                if (depth > 1)
                    depth >>= 1;
            }

            var memory = (IntPtr) NativeMemory.AlignedAlloc((nuint) Math.Max(total, 16), 16);
            NativeMemory.Clear((void*) memory, (nuint) total);
            var images = new Image[count];
            var scratchImage = new ScratchImage(metadata, images, memory, null);
            var pointer = memory;
            for (var item = 0; item < (is3D ? 1 : metadata.ArraySize); item++)
            {
                depth = metadata.Depth;
                for (var mip = 0; mip < metadata.MipLevels; mip++)
                {
                    int width = Math.Max(1, metadata.Width >> mip), height = Math.Max(1, metadata.Height >> mip);
                    info.ComputePitch(width, height, out var rowPitch, out var slicePitch);
                    for (var slice = 0; slice < (is3D ? depth : 1); slice++)
                    {
                        images[metadata.ComputeIndex(mip, item, slice)] = new Image(width, height, metadata.Format, rowPitch, slicePitch, pointer, scratchImage);
                        pointer += (nint) ((slicePitch + 15) & ~15L);
                    }
                    if (depth > 1)
                        depth >>= 1;
                }
            }
            return scratchImage;
        }

        public TexMetadata GetMetadata()
        {
            return new TexMetadata(metadata.Width, metadata.Height, metadata.Depth, metadata.ArraySize, metadata.MipLevels,
                metadata.MiscFlags, metadata.MiscFlags2, metadata.Format, metadata.Dimension);
        }

        public int GetImageCount()
        {
            return images.Length;
        }

        public Image GetImage(int idx)
        {
            return images[idx];
        }

        public Image GetImage(int mip, int item, int slice)
        {
            var index = metadata.ComputeIndex(mip, item, slice);
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(mip), "No image at mip " + mip + ", item " + item + ", slice " + slice + ".");
            return images[index];
        }

        /// <summary>
        /// Converts every image to an uncompressed format through float RGBA. RGB to a single channel gives the
        /// luminance (0.2125, 0.7154, 0.0721), a single channel to RGB is copied to all three.
        /// </summary>
        public unsafe ScratchImage Convert(DXGI_FORMAT format, TEX_FILTER_FLAGS filter, float threshold)
        {
            // filter and threshold are not read. The TEX_FILTER_RGB_COPY_RED/GREEN/BLUE choices
            // and dithering of DirectXTex's Convert have no effect, and RGB to one channel always
            // takes the luminance.
            var source = FormatInfo.Get(metadata.Format);
            var target = FormatInfo.Get(format);
            if (source.IsCompressed || target.IsCompressed)
                throw new NotSupportedException("Convert does not take block-compressed formats.");

            var fromRgb = source.Channels >= 3;
            var toRgb = target.Channels >= 3;
            var result = Allocate(WithFormat(format));
            for (var i = 0; i < images.Length; i++)
            {
                Image src = images[i], dst = result.images[i];
                for (var y = 0; y < src.Height; y++)
                {
                    var s = (byte*) src.Pixels + y * src.RowPitch;
                    var d = (byte*) dst.Pixels + y * dst.RowPitch;
                    for (var x = 0; x < src.Width; x++)
                    {
                        var v = source.Load(s + x * source.BitsPerPixel / 8);
                        if (fromRgb && target.Channels == 1 && target.Layout != FormatInfo.Order.Alpha)
                            v.X = Vector3.Dot(new Vector3(v.X, v.Y, v.Z), new Vector3(0.2125f, 0.7154f, 0.0721f));
                        else if (toRgb && source.Channels == 1 && source.Layout != FormatInfo.Order.Alpha)
                            v = new Vector4(v.X, v.X, v.X, v.W);
                        target.Store(d + x * target.BitsPerPixel / 8, v);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Block-compresses every image (BCnEncoder). With an alpha threshold above 0, BC1 keeps 1-bit alpha.
        /// </summary>
        public ScratchImage Compress(DXGI_FORMAT format, TEX_COMPRESS_FLAGS compress, float threshold)
        {
            // compress is not read, so flags such as parallel, dithering, sRGB or quick BC7 mode
            // change nothing. BC6H targets throw here as well, though DirectXTex compresses them.
            var compressionFormat = FormatInfo.GetCompressionFormat(format);
            if (compressionFormat == CompressionFormat.Unknown)
                throw new NotSupportedException("Compression to " + format + " is not supported.");
            if (compressionFormat == CompressionFormat.Bc1WithAlpha && threshold <= 0)
                compressionFormat = CompressionFormat.Bc1;

            var encoder = new BcEncoder(compressionFormat);
            encoder.OutputOptions.GenerateMipMaps = false;
            var result = Allocate(WithFormat(format));
            for (var i = 0; i < images.Length; i++)
            {
                var src = images[i];
                var blocks = encoder.EncodeToRawBytes(ToRgba32(src), src.Width, src.Height, PixelFormat.Rgba32)[0];
                Marshal.Copy(blocks, 0, result.images[i].Pixels, (int) Math.Min(blocks.Length, result.images[i].SlicePitch));
            }
            return result;
        }

        /// <summary>The GPU (DirectCompute) variant; no device is used here, the blocks are encoded on the CPU.</summary>
        public ScratchImage Compress(IntPtr pDevice, DXGI_FORMAT format, TEX_COMPRESS_FLAGS compress, float alphaWeight)
        {
            // alphaWeight is ignored and a threshold of 0 is passed, so BC1 is always encoded
            // without alpha. DirectXTex's GPU path uses alphaWeight to weight alpha error in BC7.
            return Compress(format, compress, 0);
        }

        /// <summary>The pixels of an image as R8G8B8A8 bytes, decoding block compression.</summary>
        internal static unsafe byte[] ToRgba32(Image image)
        {
            var info = FormatInfo.Get(image.Format);
            if (info.IsCompressed)
            {
                var compressionFormat = FormatInfo.GetCompressionFormat(image.Format);
                if (compressionFormat == CompressionFormat.Unknown)
                    throw new NotSupportedException("Decoding " + image.Format + " is not supported.");
                var blocks = new byte[image.SlicePitch];
                Marshal.Copy(image.Pixels, blocks, 0, blocks.Length);
                var colors = new BCnEncoder.Decoder.BcDecoder().DecodeRaw(blocks, image.Width, image.Height, compressionFormat);
                return MemoryMarshal.AsBytes(colors.AsSpan()).ToArray();
            }

            var rgba = FormatInfo.Get(DXGI_FORMAT.R8G8B8A8_UNORM);
            var result = new byte[image.Width * image.Height * 4];
            fixed (byte* d = result)
            {
                for (var y = 0; y < image.Height; y++)
                {
                    var s = (byte*) image.Pixels + y * image.RowPitch;
                    for (var x = 0; x < image.Width; x++)
                        rgba.Store(d + (y * image.Width + x) * 4, info.Load(s + x * info.BitsPerPixel / 8));
                }
            }
            return result;
        }

        private TexMetadata WithFormat(DXGI_FORMAT format)
        {
            var result = GetMetadata();
            result.Format = format;
            return result;
        }

        public void SaveToDDSFile(DDS_FLAGS flags, string szFile)
        {
            // flags is not read and a DX10 header is always written. DirectXTex writes the legacy
            // header where the format and layout allow it, unless DDS_FLAGS_FORCE_DX10_EXT is
            // given.
            File.WriteAllBytes(szFile, DdsCodec.Write(metadata, images));
        }

        public UnmanagedMemoryStream SaveToDDSMemory(DDS_FLAGS flags)
        {
            return ToStream(DdsCodec.Write(metadata, images));
        }

        public void SaveToTGAFile(int imageIndex, string szFile)
        {
            File.WriteAllBytes(szFile, ImageCodec.WriteTga(images[imageIndex]));
        }

        public UnmanagedMemoryStream SaveToTGAMemory(int imageIndex)
        {
            return ToStream(ImageCodec.WriteTga(images[imageIndex]));
        }

        public void SaveToHDRFile(int imageIndex, string szFile)
        {
            File.WriteAllBytes(szFile, ImageCodec.WriteHdr(images[imageIndex]));
        }

        public UnmanagedMemoryStream SaveToHDRMemory(int imageIndex)
        {
            return ToStream(ImageCodec.WriteHdr(images[imageIndex]));
        }

        public void SaveToJPGFile(int imageIndex, float quality, string szFile)
        {
            File.WriteAllBytes(szFile, ImageCodec.WriteJpg(images[imageIndex], quality));
        }

        public UnmanagedMemoryStream SaveToJPGMemory(int imageIndex, float quality)
        {
            return ToStream(ImageCodec.WriteJpg(images[imageIndex], quality));
        }

        public void SaveToWICFile(int imageIndex, WIC_FLAGS flags, Guid guidContainerFormat, string szFile)
        {
            File.WriteAllBytes(szFile, ImageCodec.WriteWic(images[imageIndex], guidContainerFormat));
        }

        public UnmanagedMemoryStream SaveToWICMemory(int imageIndex, WIC_FLAGS flags, Guid guidContainerFormat)
        {
            return ToStream(ImageCodec.WriteWic(images[imageIndex], guidContainerFormat));
        }

        private static unsafe UnmanagedMemoryStream ToStream(byte[] bytes)
        {
            var pointer = (byte*) NativeMemory.Alloc((nuint) Math.Max(1, bytes.Length));
            bytes.CopyTo(new Span<byte>(pointer, bytes.Length));
            return new OwningStream(pointer, bytes.Length);
        }

        /// <summary>
        /// Creates a Direct3D 11 texture (1D, 2D or 3D as the metadata says) on the device with all
        /// images as its initial data; the caller owns the returned texture pointer.
        /// </summary>
        public IntPtr CreateTextureEx(IntPtr pDevice, D3D11_USAGE usage, D3D11_BIND_FLAG bindFlags, D3D11_CPU_ACCESS_FLAG cpuAccessFlags, TEX_MISC_FLAG miscFlags, CREATETEX_FLAGS flags)
        {
            Marshal.AddRef(pDevice);
            using var device = new Vortice.Direct3D11.ID3D11Device(pDevice);
            var format = (Vortice.DXGI.Format) ((flags & CREATETEX_FLAGS.CREATETEX_FORCE_SRGB) == 0 ? metadata.Format : metadata.Format switch
            {
                DXGI_FORMAT.R8G8B8A8_UNORM => DXGI_FORMAT.R8G8B8A8_UNORM_SRGB,
                DXGI_FORMAT.B8G8R8A8_UNORM => DXGI_FORMAT.B8G8R8A8_UNORM_SRGB,
                DXGI_FORMAT.B8G8R8X8_UNORM => DXGI_FORMAT.B8G8R8X8_UNORM_SRGB,
                DXGI_FORMAT.BC1_UNORM => DXGI_FORMAT.BC1_UNORM_SRGB,
                DXGI_FORMAT.BC2_UNORM => DXGI_FORMAT.BC2_UNORM_SRGB,
                DXGI_FORMAT.BC3_UNORM => DXGI_FORMAT.BC3_UNORM_SRGB,
                DXGI_FORMAT.BC7_UNORM => DXGI_FORMAT.BC7_UNORM_SRGB,
                var other => other
            });
            var resourceUsage = (Vortice.Direct3D11.ResourceUsage) usage;
            var bind = (Vortice.Direct3D11.BindFlags) bindFlags;
            var cpuAccess = (Vortice.Direct3D11.CpuAccessFlags) cpuAccessFlags;
            // miscFlags is passed on as given, so a cube map only gets TEXTURECUBE if the caller
            // sets it. DirectXTex adds or removes that flag to match the metadata.
            var options = (Vortice.Direct3D11.ResourceOptionFlags) miscFlags;
            bool is3D = metadata.Dimension == TEX_DIMENSION.TEXTURE3D;
            var data = new Vortice.Direct3D11.SubresourceData[is3D ? metadata.MipLevels : metadata.MipLevels * metadata.ArraySize];
            for (var item = 0; item < (is3D ? 1 : metadata.ArraySize); item++)
            {
                for (var mip = 0; mip < metadata.MipLevels; mip++)
                {
                    var image = GetImage(mip, item, 0);
                    data[item * metadata.MipLevels + mip] = new Vortice.Direct3D11.SubresourceData(image.Pixels, (uint) image.RowPitch, (uint) image.SlicePitch);
                }
            }
            switch (metadata.Dimension)
            {
                case TEX_DIMENSION.TEXTURE1D:
                    return handOver(device.CreateTexture1D(new Vortice.Direct3D11.Texture1DDescription
                    {
                        Width = (uint) metadata.Width, MipLevels = (uint) metadata.MipLevels, ArraySize = (uint) metadata.ArraySize, Format = format,
                        Usage = resourceUsage, BindFlags = bind, CPUAccessFlags = cpuAccess, MiscFlags = options
                    }, data));
                case TEX_DIMENSION.TEXTURE3D:
                    return handOver(device.CreateTexture3D(new Vortice.Direct3D11.Texture3DDescription
                    {
                        Width = (uint) metadata.Width, Height = (uint) metadata.Height, Depth = (uint) metadata.Depth, MipLevels = (uint) metadata.MipLevels, Format = format,
                        Usage = resourceUsage, BindFlags = bind, CPUAccessFlags = cpuAccess, MiscFlags = options
                    }, data));
                default:
                    return handOver(device.CreateTexture2D(new Vortice.Direct3D11.Texture2DDescription
                    {
                        Width = (uint) metadata.Width, Height = (uint) metadata.Height, MipLevels = (uint) metadata.MipLevels, ArraySize = (uint) metadata.ArraySize, Format = format,
                        SampleDescription = new Vortice.DXGI.SampleDescription(1, 0), Usage = resourceUsage, BindFlags = bind, CPUAccessFlags = cpuAccess, MiscFlags = options
                    }, data));
            }
        }

        /// <summary>The texture's pointer with a reference of its own for the caller; the wrapper is released here, so
        /// its finalizer does not release the texture a second time.</summary>
        private static IntPtr handOver(Vortice.Direct3D11.ID3D11Resource texture)
        {
            var pointer = texture.NativePointer;
            Marshal.AddRef(pointer);
            texture.Dispose();
            return pointer;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (memory != IntPtr.Zero)
            {
                NativeMemory.AlignedFree((void*) memory);
                memory = IntPtr.Zero;
            }
            if (disposing && owned != null)
                foreach (var disposable in owned)
                    disposable?.Dispose();
        }

        ~ScratchImage()
        {
            Dispose(false);
        }

        /// <summary>A stream over native memory that it frees when disposed.</summary>
        private sealed unsafe class OwningStream : UnmanagedMemoryStream
        {
            private byte* pointer;

            public OwningStream(byte* pointer, long length)
                : base(pointer, length)
            {
                this.pointer = pointer;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (pointer != null)
                {
                    NativeMemory.Free(pointer);
                    pointer = null;
                }
            }
        }
    }
}
