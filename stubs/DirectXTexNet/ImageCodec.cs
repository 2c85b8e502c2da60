// Part of the DirectXTexNet stand-in, written from its callers: the TGA, HDR and WIC (PNG, JPEG, BMP ...) paths, decoded by
// StbImageSharp and encoded by StbImageWriteSharp. DDS data given to the WIC path is decoded to R8G8B8A8 like the WIC DDS codec does.
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace DirectXTexNet
{
    internal static class ImageCodec
    {
        public static ScratchImage LoadWic(byte[] data, WIC_FLAGS flags)
        {
            if (DdsCodec.IsDds(data))
            {
                using var dds = DdsCodec.Read(data);
                var image = dds.GetImage(0);
                var info = FormatInfo.Get(image.Format);
                if (!info.IsCompressed && !(info.Kind == FormatInfo.ChannelKind.UNorm && info.ChannelBytes == 1))
                    throw new NotSupportedException("DDS pixel format " + image.Format + " cannot be decoded as an image.");
                return FromPixels(DXGI_FORMAT.R8G8B8A8_UNORM, image.Width, image.Height, ScratchImage.ToRgba32(image));
            }

            // stb decoding gives 8 bits per channel, so 16-bit PNG data loses precision.
            // DirectXTex's WIC loader keeps such images in 16-bit formats such as
            // R16G16B16A16_UNORM.
            var result = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            if ((flags & WIC_FLAGS.FORCE_RGB) == 0 && result.SourceComp == StbImageSharp.ColorComponents.Grey)
            {
                var grey = new byte[result.Width * result.Height];
                for (var i = 0; i < grey.Length; i++)
                    grey[i] = result.Data[i * 4];
                return FromPixels(DXGI_FORMAT.R8_UNORM, result.Width, result.Height, grey);
            }
            return FromPixels(DXGI_FORMAT.R8G8B8A8_UNORM, result.Width, result.Height, result.Data);
        }

        public static ScratchImage LoadTga(byte[] data)
        {
            var result = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            return FromPixels(DXGI_FORMAT.R8G8B8A8_UNORM, result.Width, result.Height, result.Data);
        }

        public static ScratchImage LoadHdr(byte[] data)
        {
            var result = ImageResultFloat.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            return FromPixels(DXGI_FORMAT.R32G32B32A32_FLOAT, result.Width, result.Height, MemoryMarshal.AsBytes(result.Data.AsSpan()));
        }

        public static byte[] WriteTga(Image image)
        {
            return Write(image, (writer, data, stream) => writer.WriteTga(data, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));
        }

        public static byte[] WriteJpg(Image image, float quality)
        {
            return Write(image, (writer, data, stream) => writer.WriteJpg(data, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, (int) Math.Round(Math.Clamp(quality, 0f, 1f) * 100)));
        }

        public static byte[] WriteWic(Image image, Guid containerFormat)
        {
            // PNG output is always 8-bit RGBA, whatever the image format. DirectXTex saves
            // R16G16B16A16 images to PNG at 16 bits per channel.
            if (containerFormat == TexHelper.Instance.GetWICCodec(WICCodecs.PNG))
                return Write(image, (writer, data, stream) => writer.WritePng(data, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));
            if (containerFormat == TexHelper.Instance.GetWICCodec(WICCodecs.BMP))
                return Write(image, (writer, data, stream) => writer.WriteBmp(data, image.Width, image.Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream));
            if (containerFormat == TexHelper.Instance.GetWICCodec(WICCodecs.JPEG))
                return WriteJpg(image, 0.9f);
            throw new NotSupportedException("Saving to WIC container " + containerFormat + " is not supported.");
        }

        /// <summary>Radiance RGBE, written from the image as float RGB.</summary>
        public static unsafe byte[] WriteHdr(Image image)
        {
            var info = FormatInfo.Get(image.Format);
            if (info.IsCompressed)
                throw new NotSupportedException("Saving " + image.Format + " as HDR is not supported.");
            using var stream = new MemoryStream();
            var header = System.Text.Encoding.ASCII.GetBytes("#?RADIANCE\nFORMAT=32-bit_rle_rgbe\n\n-Y " + image.Height + " +X " + image.Width + "\n");
            stream.Write(header);
            var rgbe = new byte[4];
            for (var y = 0; y < image.Height; y++)
            {
                var row = (byte*) image.Pixels + y * image.RowPitch;
                for (var x = 0; x < image.Width; x++)
                {
                    var v = info.Load(row + x * info.BitsPerPixel / 8);
                    var max = Math.Max(v.X, Math.Max(v.Y, v.Z));
                    Array.Clear(rgbe);
                    if (max >= 1e-32f)
                    {
                        // max = m * 2^exponent with m in [0.5, 1): each channel is stored as channel / 2^exponent * 256.
                        var exponent = MathF.ILogB(max) + 1;
                        var scale = MathF.ScaleB(256f, -exponent);
                        rgbe[0] = (byte) Math.Clamp(v.X * scale, 0, 255);
                        rgbe[1] = (byte) Math.Clamp(v.Y * scale, 0, 255);
                        rgbe[2] = (byte) Math.Clamp(v.Z * scale, 0, 255);
                        rgbe[3] = (byte) (exponent + 128);
                    }
                    stream.Write(rgbe);
                }
            }
            return stream.ToArray();
        }

        private static byte[] Write(Image image, Action<ImageWriter, byte[], Stream> write)
        {
            using var stream = new MemoryStream();
            write(new ImageWriter(), ScratchImage.ToRgba32(image), stream);
            return stream.ToArray();
        }

        private static unsafe ScratchImage FromPixels(DXGI_FORMAT format, int width, int height, ReadOnlySpan<byte> pixels)
        {
            var scratchImage = ScratchImage.Allocate(new TexMetadata(width, height, 1, 1, 1, TEX_MISC_FLAG.NONE, TEX_MISC_FLAG2.NONE, format, TEX_DIMENSION.TEXTURE2D));
            var image = scratchImage.GetImage(0);
            pixels.Slice(0, (int) image.SlicePitch).CopyTo(new Span<byte>((void*) image.Pixels, (int) image.SlicePitch));
            return scratchImage;
        }
    }
}
