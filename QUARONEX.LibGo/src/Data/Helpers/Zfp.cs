/*
 * Wraps the native zfp library to compress and decompress 2D and 3D arrays of integers or floats
 * held in caller-owned unmanaged memory, in zfp's expert parameter mode. Each operation builds a
 * zfp_field that describes the uncompressed array and opens a bit stream over the compressed
 * buffer. It wraps that bit stream in a zfp_stream, applies the Parameters, runs the codec and
 * releases every native object in a finally block. Callers size the compressed buffer with
 * GetMaxCompressedSize2D, using the same type, dimensions and parameters. Parameters round-trips
 * through binary streams as four 32-bit values and can be derived from an absolute tolerance.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Data.Helpers
{
    public class Zfp
    {
        /// <summary>
        /// These four limits are the defaults the tolerance constructor of Parameters uses for
        /// everything except the minimum exponent.
        /// </summary>
        public const uint ZFP_MIN_BITS = 1;
        public const uint ZFP_MAX_BITS = 16657;
        public const uint ZFP_MAX_PREC = 64;
        /// <summary>
        /// Equals the exponent of the smallest positive subnormal double, 2^-1074.
        /// </summary>
        public const int ZFP_MIN_EXP = -1074;

        /// <summary>
        /// Every import uses Cdecl against the library named "zfp". The handle structs below hold
        /// one pointer each, so they pass as bare native pointers.
        /// </summary>
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern bitstream_ptr stream_open(nint buffer, size_t bytes);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void stream_close(bitstream_ptr stream);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern zfp_field zfp_field_2d(nint pointer, zfp_type type, uint nx, uint ny);
        
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern zfp_field zfp_field_3d(nint pointer, zfp_type type, uint nx, uint ny, uint nz);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern zfp_stream zfp_stream_open(bitstream_ptr stream);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double zfp_stream_set_rate(zfp_stream stream, double rate, zfp_type type, uint dims, int wra);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern zfp_type zfp_field_type(zfp_field field);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint zfp_field_dimensionality(zfp_field field);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern size_t zfp_stream_maximum_size(zfp_stream stream, zfp_field field);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int zfp_stream_set_params(zfp_stream stream, uint minbits, uint maxbits, uint maxprec, int minexp);
        
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void zfp_stream_set_reversible(zfp_stream stream);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern double zfp_stream_set_accuracy(zfp_stream stream, double tolerance);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void zfp_stream_set_bit_stream(zfp_stream stream, bitstream_ptr bs);
        
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void zfp_stream_rewind(zfp_stream stream);
        
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern size_t zfp_decompress(zfp_stream stream, zfp_field field);
        
        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern size_t zfp_compress(zfp_stream stream, zfp_field field);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void zfp_field_free(zfp_field field);

        [DllImport("zfp", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void zfp_stream_close(zfp_stream stream);

        public static unsafe ulong GetMaxCompressedSize2D(zfp_type type, uint nx, uint ny, in Parameters parameters)
        {
            // A null data pointer is enough here, because the size bound needs only the element
            // type and the dimensions. Likewise no real bit stream is attached to the zfp_stream.
            zfp_field field = zfp_field_2d(0, type, nx, ny);
            zfp_stream stream = zfp_stream_open(new bitstream_ptr() { Ptr = 0 });
            try
            {
                // Must come before the size query, since the worst-case bound depends on the bit
                // and precision limits.
                zfp_stream_set_params(stream, parameters.MinBits, parameters.MaxBits, parameters.MaxPrec, parameters.MinExp);
                size_t max = zfp_stream_maximum_size(stream, field);
                return max.ToUInt64();
            }
            finally 
            {
                // Runs even if the query throws, so the native field and stream are never leaked.
                zfp_field_free(field);
                zfp_stream_close(stream);
            }
        }
        
        public static unsafe void Compress2D(zfp_type type, uint nx, uint ny, nint uncompressedData, in Parameters parameters, nint compressedData, ulong maxCompressedSize, out ulong compressedSize)
        {            
            zfp_field field = zfp_field_2d(uncompressedData, type, nx, ny);
            // The bit stream writes into the caller's buffer and may use at most maxCompressedSize
            // bytes of it. The caller keeps ownership of that buffer.
            bitstream_ptr stream = stream_open(compressedData, new size_t(maxCompressedSize));
            zfp_stream zfp = zfp_stream_open(stream);
            try
            {
                zfp_stream_set_params(zfp, parameters.MinBits, parameters.MaxBits, parameters.MaxPrec, parameters.MinExp);

                compressedSize = zfp_compress(zfp, field).ToUInt64();
                // A byte count of zero is treated as failure. Otherwise compressedSize tells the
                // caller how much of the buffer holds compressed data.
                if (compressedSize == 0)
                    throw new Exception("compression failed");
            }
            finally
            {
                // Closes the zfp stream before the bit stream it wraps, then frees the field; the
                // caller's buffers are left untouched.
                zfp_stream_close(zfp);
                stream_close(stream);
                zfp_field_free(field);
            }
        }
        
        public static unsafe void Compress3D(zfp_type type, uint nx, uint ny, uint nz, nint uncompressedData, in Parameters parameters, nint compressedData, ulong maxCompressedSize, out ulong compressedSize)
        {
            // Same sequence as Compress2D, but with a third dimension nz in the field.
            zfp_field field = zfp_field_3d(uncompressedData, type, nx, ny, nz);
            bitstream_ptr stream = stream_open(compressedData, new size_t(maxCompressedSize));
            zfp_stream zfp = zfp_stream_open(stream);
            try
            {
                zfp_stream_set_params(zfp, parameters.MinBits, parameters.MaxBits, parameters.MaxPrec, parameters.MinExp);

                compressedSize = zfp_compress(zfp, field).ToUInt64();
                if (compressedSize == 0)
                    throw new Exception("compression failed");
            }
            finally
            {
                zfp_stream_close(zfp);
                stream_close(stream);
                zfp_field_free(field);
            }
        }
        
        public static unsafe void Decompress2D(zfp_type type, uint nx, uint ny, nint compressedData, ulong compressedSize, in Parameters parameters, nint uncompressedData)
        {
            // The field points at the destination, which must hold nx*ny elements of the given
            // type to receive the decoded values.
            zfp_field field = zfp_field_2d(uncompressedData, type, nx, ny);
            // The bit stream reads exactly compressedSize bytes from the caller's buffer.
            bitstream_ptr stream = stream_open(compressedData, new size_t(compressedSize));
            zfp_stream zfp = zfp_stream_open(stream);
            try
            {
                // No header is written by these compress methods, so decoding relies entirely on
                // these values, which must match those used for compression.
                zfp_stream_set_params(zfp, parameters.MinBits, parameters.MaxBits, parameters.MaxPrec, parameters.MinExp);
                
                ulong compressedSizeCheck = zfp_decompress(zfp, field).ToUInt64();
                // The byte count the decoder consumed must equal the stored size. For example, if
                // 4096 bytes were stored but the decoder reports 4000, or zero, the call throws.
                if (compressedSizeCheck != compressedSize)
                    throw new Exception("decompression failed");
            }
            finally
            {
                zfp_field_free(field);
                zfp_stream_close(zfp);
                stream_close(stream);
            }
        }
        
        public static unsafe void Decompress3D(zfp_type type, uint nx, uint ny, uint nz, nint compressedData, ulong compressedSize, in Parameters parameters, nint uncompressedData)
        {
            // Same sequence as Decompress2D for a three-dimensional field.
            zfp_field field = zfp_field_3d(uncompressedData, type, nx, ny, nz);
            bitstream_ptr stream = stream_open(compressedData, new size_t(compressedSize));
            zfp_stream zfp = zfp_stream_open(stream);
            try
            {
                zfp_stream_set_params(zfp, parameters.MinBits, parameters.MaxBits, parameters.MaxPrec, parameters.MinExp);
                
                ulong compressedSizeCheck = zfp_decompress(zfp, field).ToUInt64();
                if (compressedSizeCheck != compressedSize)
                    throw new Exception("decompression failed");
            }
            finally
            {
                zfp_field_free(field);
                zfp_stream_close(zfp);
                stream_close(stream);
            }
        }

        /// <summary>
        /// Numbering matches zfp's native scalar type codes, so values pass straight to the
        /// library.
        /// </summary>
        public enum zfp_type
        {
            None = 0,
            Int32 = 1, 
            Int64 = 2, 
            Float = 3, 
            Double = 4
        }

        /// <summary>
        /// These structs are opaque handles. Their pointers are owned by the native library and
        /// released only through the matching close or free call.
        /// </summary>
        public struct bitstream_ptr
        {
            public nint Ptr;  /* pointer to bit stream */
        }

        public struct zfp_stream
        {
            public nint Ptr; /* pointer to compressed zfp_stream structure */
        }

        public struct zfp_field
        {
            public nint Ptr; /* pointer to external buffer */
        }

        /// <summary>
        /// Mirrors native size_t via nuint. On a 32-bit process the UIntPtr constructor throws
        /// OverflowException for sizes that do not fit in 32 bits.
        /// </summary>
        public struct size_t
        {
            public nuint Size;

            public size_t(ulong size)
            {
                Size = new UIntPtr(size);
            }
            
            public readonly ulong ToUInt64()
            {
                return Size.ToUInt64();
            }
        }

        /// <summary>
        /// Immutable set of zfp expert-mode limits. ExportTo and the BinaryReader constructor use
        /// the same order (MinBits, MaxBits, MaxPrec, MinExp), 16 bytes in total.
        /// </summary>
        public readonly struct Parameters : QUARONEX.LibGo.Helpers.IBinaryExportable
        {
            public readonly uint MinBits;
            public readonly uint MaxBits;
            public readonly uint MaxPrec;
            public readonly int MinExp;

            /// <summary>
            /// Shows the error scale 2^MinExp as an invariant-culture string; MinExp -10 gives
            /// "0.0009765625".
            /// </summary>
            public string Description => Math.Pow(2, MinExp).ToString(System.Globalization.CultureInfo.InvariantCulture);

            public Parameters(uint minBits, uint maxBits, uint maxPrec, int minExp)
            {
                MinBits = minBits;
                MaxBits = maxBits;
                MaxPrec = maxPrec;
                MinExp = minExp;
            }

            /// <summary>
            /// Keeps full bit budget and precision and limits only the smallest encoded bit plane.
            /// For tolerance 0.001, log2 is about -9.97, so MinExp is -10 and 2^-10 ≈ 0.000977
            /// stays below the tolerance. The tolerance must be positive, because Math.Log of zero
            /// or a negative number gives -Infinity or NaN.
            /// </summary>
            public Parameters(double desiredTolerance)
            {
                MinBits = ZFP_MIN_BITS;
                MaxBits = ZFP_MAX_BITS;
                MaxPrec = ZFP_MAX_PREC;
                MinExp = (int)Math.Floor(Math.Log(desiredTolerance, 2));
            }

            public Parameters(BinaryReader reader)
            {
                MinBits = reader.ReadUInt32();
                MaxBits = reader.ReadUInt32();
                MaxPrec = reader.ReadUInt32();
                MinExp = reader.ReadInt32();
            }

            public void ExportTo(BinaryWriter bw)
            {
                bw.Write(MinBits);
                bw.Write(MaxBits);
                bw.Write(MaxPrec);
                bw.Write(MinExp);
            }

            /// <summary>
            /// True when other allows at least as many bits and as much precision and reaches an
            /// equal or lower minimum exponent. Example: this MinExp -10, other MinExp -12 with
            /// equal other limits gives true; other MinExp -8 gives false.
            /// </summary>
            public bool IsSameOrBetter(in Parameters other)
            {
                return other.MinBits >= MinBits && other.MaxBits >= MaxBits && other.MaxPrec >= MaxPrec && other.MinExp <= MinExp;
            }
        }
    }
}
