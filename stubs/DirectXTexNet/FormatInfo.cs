// Part of the DirectXTexNet stand-in, written from its callers: sizes of the formats the callers name, and reading and
// writing their pixels as float RGBA (UNORM/SNORM scaled to [0, 1]/[-1, 1], integers as their values), as DirectXTex does.
using System.Numerics;
using BCnEncoder.Shared;

namespace DirectXTexNet
{
    internal readonly struct FormatInfo
    {
        public enum ChannelKind { UNorm, SNorm, UInt, SInt, Float }

        public enum Order { RGBA, BGRA, BGRX, Alpha }

        public readonly int Channels;
        public readonly int ChannelBytes;
        public readonly ChannelKind Kind;
        public readonly Order Layout;

        /// <summary>Bytes of one 4x4 block for block-compressed formats, 0 otherwise.</summary>
        public readonly int BlockBytes;

        private FormatInfo(int channels, int channelBytes, ChannelKind kind, Order layout = Order.RGBA, int blockBytes = 0)
        {
            Channels = channels;
            ChannelBytes = channelBytes;
            Kind = kind;
            Layout = layout;
            BlockBytes = blockBytes;
        }

        public bool IsCompressed => BlockBytes != 0;

        public int BitsPerPixel => IsCompressed ? BlockBytes / 2 : Channels * ChannelBytes * 8;

        public static FormatInfo Get(DXGI_FORMAT format)
        {
            switch (format)
            {
                case DXGI_FORMAT.R32G32B32A32_FLOAT: return new(4, 4, ChannelKind.Float);
                case DXGI_FORMAT.R32G32B32A32_UINT: return new(4, 4, ChannelKind.UInt);
                case DXGI_FORMAT.R32G32B32A32_SINT: return new(4, 4, ChannelKind.SInt);
                case DXGI_FORMAT.R32G32B32_FLOAT: return new(3, 4, ChannelKind.Float);
                case DXGI_FORMAT.R32G32B32_UINT: return new(3, 4, ChannelKind.UInt);
                case DXGI_FORMAT.R32G32B32_SINT: return new(3, 4, ChannelKind.SInt);
                case DXGI_FORMAT.R16G16B16A16_UNORM: return new(4, 2, ChannelKind.UNorm);
                case DXGI_FORMAT.R16G16B16A16_SINT: return new(4, 2, ChannelKind.SInt);
                case DXGI_FORMAT.R32G32_FLOAT: return new(2, 4, ChannelKind.Float);
                case DXGI_FORMAT.R32G32_UINT: return new(2, 4, ChannelKind.UInt);
                case DXGI_FORMAT.R32G32_SINT: return new(2, 4, ChannelKind.SInt);
                case DXGI_FORMAT.R8G8B8A8_UNORM:
                // The _SRGB formats share the plain UNORM entry, so Load and Store do no gamma
                // conversion. DirectXTex's Convert changes values between sRGB and linear when
                // only one side is sRGB.
                case DXGI_FORMAT.R8G8B8A8_UNORM_SRGB: return new(4, 1, ChannelKind.UNorm);
                case DXGI_FORMAT.R8G8B8A8_UINT: return new(4, 1, ChannelKind.UInt);
                case DXGI_FORMAT.R8G8B8A8_SNORM: return new(4, 1, ChannelKind.SNorm);
                case DXGI_FORMAT.R8G8B8A8_SINT: return new(4, 1, ChannelKind.SInt);
                case DXGI_FORMAT.R16G16_UNORM: return new(2, 2, ChannelKind.UNorm);
                case DXGI_FORMAT.R16G16_SINT: return new(2, 2, ChannelKind.SInt);
                case DXGI_FORMAT.D32_FLOAT:
                case DXGI_FORMAT.R32_FLOAT: return new(1, 4, ChannelKind.Float);
                case DXGI_FORMAT.R32_UINT: return new(1, 4, ChannelKind.UInt);
                case DXGI_FORMAT.R32_SINT: return new(1, 4, ChannelKind.SInt);
                case DXGI_FORMAT.R8G8_UNORM: return new(2, 1, ChannelKind.UNorm);
                case DXGI_FORMAT.R8G8_UINT: return new(2, 1, ChannelKind.UInt);
                case DXGI_FORMAT.R8G8_SNORM: return new(2, 1, ChannelKind.SNorm);
                case DXGI_FORMAT.R8G8_SINT: return new(2, 1, ChannelKind.SInt);
                case DXGI_FORMAT.D16_UNORM:
                case DXGI_FORMAT.R16_UNORM: return new(1, 2, ChannelKind.UNorm);
                case DXGI_FORMAT.R16_UINT: return new(1, 2, ChannelKind.UInt);
                case DXGI_FORMAT.R16_SINT: return new(1, 2, ChannelKind.SInt);
                case DXGI_FORMAT.R8_UNORM: return new(1, 1, ChannelKind.UNorm);
                case DXGI_FORMAT.R8_UINT: return new(1, 1, ChannelKind.UInt);
                case DXGI_FORMAT.R8_SNORM: return new(1, 1, ChannelKind.SNorm);
                case DXGI_FORMAT.R8_SINT: return new(1, 1, ChannelKind.SInt);
                case DXGI_FORMAT.A8_UNORM: return new(1, 1, ChannelKind.UNorm, Order.Alpha);
                case DXGI_FORMAT.B8G8R8A8_UNORM:
                case DXGI_FORMAT.B8G8R8A8_UNORM_SRGB: return new(4, 1, ChannelKind.UNorm, Order.BGRA);
                case DXGI_FORMAT.B8G8R8X8_UNORM:
                case DXGI_FORMAT.B8G8R8X8_UNORM_SRGB: return new(4, 1, ChannelKind.UNorm, Order.BGRX);
                case DXGI_FORMAT.BC1_UNORM:
                case DXGI_FORMAT.BC1_UNORM_SRGB:
                case DXGI_FORMAT.BC4_UNORM:
                case DXGI_FORMAT.BC4_SNORM: return new(4, 1, ChannelKind.UNorm, Order.RGBA, 8);
                case DXGI_FORMAT.BC2_UNORM:
                case DXGI_FORMAT.BC2_UNORM_SRGB:
                case DXGI_FORMAT.BC3_UNORM:
                case DXGI_FORMAT.BC3_UNORM_SRGB:
                case DXGI_FORMAT.BC5_UNORM:
                case DXGI_FORMAT.BC5_SNORM:
                case DXGI_FORMAT.BC7_UNORM:
                case DXGI_FORMAT.BC7_UNORM_SRGB: return new(4, 1, ChannelKind.UNorm, Order.RGBA, 16);
                // Formats not listed throw here, so every ScratchImage operation on them fails.
                // DirectXTex also handles formats such as R10G10B10A2_UNORM, R11G11B10_FLOAT,
                // B5G6R5_UNORM and BC6H.
                default: throw new NotSupportedException("DXGI format " + format + " is not supported.");
            }
        }

        /// <summary>The BCnEncoder format of a block-compressed DXGI format; Unknown for signed ones, which it cannot handle.</summary>
        public static CompressionFormat GetCompressionFormat(DXGI_FORMAT format)
        {
            switch (format)
            {
                case DXGI_FORMAT.BC1_UNORM:
                case DXGI_FORMAT.BC1_UNORM_SRGB: return CompressionFormat.Bc1WithAlpha;
                case DXGI_FORMAT.BC2_UNORM:
                case DXGI_FORMAT.BC2_UNORM_SRGB: return CompressionFormat.Bc2;
                case DXGI_FORMAT.BC3_UNORM:
                case DXGI_FORMAT.BC3_UNORM_SRGB: return CompressionFormat.Bc3;
                case DXGI_FORMAT.BC4_UNORM: return CompressionFormat.Bc4;
                case DXGI_FORMAT.BC5_UNORM: return CompressionFormat.Bc5;
                case DXGI_FORMAT.BC7_UNORM:
                case DXGI_FORMAT.BC7_UNORM_SRGB: return CompressionFormat.Bc7;
                default: return CompressionFormat.Unknown;
            }
        }

        public void ComputePitch(int width, int height, out long rowPitch, out long slicePitch)
        {
            if (IsCompressed)
            {
                rowPitch = (long) Math.Max(1, (width + 3) / 4) * BlockBytes;
                slicePitch = rowPitch * Math.Max(1, (height + 3) / 4);
            }
            else
            {
                rowPitch = (long) width * Channels * ChannelBytes;
                slicePitch = rowPitch * height;
            }
        }

        public unsafe Vector4 Load(byte* pixel)
        {
            Span<float> c = stackalloc float[4];
            for (var i = 0; i < Channels; i++)
                c[i] = LoadChannel(pixel + i * ChannelBytes);
            switch (Layout)
            {
                case Order.Alpha: return new Vector4(0, 0, 0, c[0]);
                case Order.BGRA: return new Vector4(c[2], c[1], c[0], c[3]);
                case Order.BGRX: return new Vector4(c[2], c[1], c[0], 1);
            }
            return new Vector4(c[0], Channels > 1 ? c[1] : 0, Channels > 2 ? c[2] : 0, Channels > 3 ? c[3] : 1);
        }

        public unsafe void Store(byte* pixel, Vector4 v)
        {
            switch (Layout)
            {
                case Order.Alpha: v = new Vector4(v.W, 0, 0, 0); break;
                case Order.BGRA: v = new Vector4(v.Z, v.Y, v.X, v.W); break;
                case Order.BGRX: v = new Vector4(v.Z, v.Y, v.X, 1); break;
            }
            for (var i = 0; i < Channels; i++)
                StoreChannel(pixel + i * ChannelBytes, v[i]);
        }

        private unsafe float LoadChannel(byte* p)
        {
            switch (Kind)
            {
                case ChannelKind.Float: return *(float*) p;
                case ChannelKind.UNorm: return ChannelBytes == 1 ? *p / 255f : ChannelBytes == 2 ? *(ushort*) p / 65535f : (float) (*(uint*) p / 4294967295.0);
                case ChannelKind.SNorm: return Math.Max(-1f, ChannelBytes == 1 ? *(sbyte*) p / 127f : *(short*) p / 32767f);
                case ChannelKind.UInt: return ChannelBytes == 1 ? *p : ChannelBytes == 2 ? *(ushort*) p : *(uint*) p;
                default: return ChannelBytes == 1 ? *(sbyte*) p : ChannelBytes == 2 ? *(short*) p : *(int*) p;
            }
        }

        private unsafe void StoreChannel(byte* p, float value)
        {
            switch (Kind)
            {
                case ChannelKind.Float:
                    *(float*) p = value;
                    return;
                case ChannelKind.UNorm:
                    value = Math.Clamp(value, 0f, 1f) * (ChannelBytes == 1 ? 255f : ChannelBytes == 2 ? 65535f : 4294967295f);
                    break;
                case ChannelKind.SNorm:
                    value = Math.Clamp(value, -1f, 1f) * (ChannelBytes == 1 ? 127f : 32767f);
                    break;
            }
            var rounded = Math.Round((double) value, MidpointRounding.AwayFromZero);
            var signed = Kind == ChannelKind.SNorm || Kind == ChannelKind.SInt;
            switch (ChannelBytes)
            {
                case 1:
                    if (signed) *(sbyte*) p = (sbyte) Math.Clamp(rounded, sbyte.MinValue, sbyte.MaxValue);
                    else *p = (byte) Math.Clamp(rounded, byte.MinValue, byte.MaxValue);
                    break;
                case 2:
                    if (signed) *(short*) p = (short) Math.Clamp(rounded, short.MinValue, short.MaxValue);
                    else *(ushort*) p = (ushort) Math.Clamp(rounded, ushort.MinValue, ushort.MaxValue);
                    break;
                default:
                    if (signed) *(int*) p = (int) Math.Clamp(rounded, int.MinValue, int.MaxValue);
                    else *(uint*) p = (uint) Math.Clamp(rounded, uint.MinValue, uint.MaxValue);
                    break;
            }
        }
    }
}
