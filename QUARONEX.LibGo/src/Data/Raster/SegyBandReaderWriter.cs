/*
 * Reads rectangular blocks of samples from a file of fixed-length traces into a 2D span, one trace
 * per column. BaseBandReader finds each trace's offset, reads the needed run of samples into one
 * reusable buffer, and passes each sample to the subclass's GetSample. The subclasses decode IBM
 * float, native or byte-swapped float, int or short, or signed bytes. The stream position and the
 * buffer are shared, so one instance can read only one block at a time.
 */
using System;
using System.IO;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Raster;

public static class SegyBandReaderWriter
{
	public abstract class BaseBandReader<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
	{
		protected readonly FileStream fs;

		protected readonly int bytesPerSample;

		protected readonly int bytesPerTrace;

		protected readonly byte[] buffer;

		protected abstract unsafe TPixelType GetSample(byte* inPtr, int i);

		protected BaseBandReader(FileStream fs, SegyRasterReaderWriter<TPixelType> rasterReader)
		{
			this.fs = fs;
			bytesPerSample = NumericConverters.NumericConverter<TPixelType>.BytesPerPixel;
			// Each trace is a 240-byte prefix followed by its samples, so 1000 float samples give
			// 240 + 4*1000 = 4240 bytes per trace.
			bytesPerTrace = 240 + bytesPerSample * rasterReader.SamplesPerTrace;
			// Holds one trace's samples, so a block can be at most SamplesPerTrace samples tall.
			buffer = new byte[bytesPerSample * rasterReader.SamplesPerTrace];
		}

		/// <summary>
		/// start.X is the first trace and start.Y the first sample within it. span.Size gives the
		/// count of traces and of samples, and sample j of trace i lands at span (i, j).
		/// </summary>
		public unsafe void readBlock(Index2 start, in PinnedSpan2D<TPixelType> span)
		{
			int x1 = start.X;
			int y1 = start.Y;
			int x2 = span.Size.X;
			int y2 = span.Size.Y;
			fixed (byte* ptr = buffer)
			{
				for (int i = 0; i < x2; i++)
				{
					// Skips the leading 3600 bytes, the earlier traces, the 240-byte prefix and y1
					// samples. With 4240-byte float traces and start (2, 10), the offset is 3600 +
					// 8480 + 240 + 40 = 12360.
					fs.Seek(3600L + (long)(x1 + i) * bytesPerTrace + 240 + (long)y1 * bytesPerSample, SeekOrigin.Begin);
					fs.ForceRead(buffer, 0, y2 * bytesPerSample);
					for (int j = 0; j < y2; j++)
					{
						span.SetValueUnsafe(i, j, GetSample(ptr, j));
					}
				}
			}
		}

		/// <summary>
		/// Reverses the four bytes of the local copy, turning 0x11223344 into 0x44332211.
		/// </summary>
		protected unsafe int swapi4(int x)
		{
			byte* ptr = (byte*)(&x);
			byte b = *ptr;
			*ptr = ptr[3];
			ptr[3] = b;
			b = ptr[2];
			ptr[2] = ptr[1];
			ptr[1] = b;
			return x;
		}

		protected unsafe short swapi2(short x)
		{
			byte* ptr = (byte*)(&x);
			byte b = *ptr;
			*ptr = ptr[1];
			ptr[1] = b;
			return x;
		}
	}

	/// <summary>
	/// Decodes each 4-byte sample as an IBM hexadecimal float whose bytes are reversed relative to
	/// the host order.
	/// </summary>
	public sealed class IBMFloatBandReader : BaseBandReader<float>
	{
		public IBMFloatBandReader(FileStream fs, SegyRasterReaderWriter<float> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe float GetSample(byte* inPtr, int i)
		{
			// Converts a local copy, so the shared buffer is left unchanged.
			float input = ((float*)inPtr)[i];
			ibm2ieee(&input);
			return input;
		}

		private unsafe void ibm2ieee(float* input)
		{
			byte* bytes = (byte*)(nint)input;
			uint* word = (uint*)(nint)input;
			int* signedWord = (int*)(nint)input;

			byte swap = *bytes;
			*bytes = bytes[3];
			bytes[3] = swap;

			swap = bytes[2];
			bytes[2] = bytes[1];
			bytes[1] = swap;

			// The exponent is base 16 with an excess of 64. The 24-bit fraction is shifted left
			// until its top bit is set, and shiftCount counts those shifts.
			byte exponentByte = (byte)(*signedWord >> 24);
			*signedWord = *signedWord << 8;
			int shiftCount = 1;
			while (*signedWord > 0 && shiftCount < 23)
			{
				*signedWord = *signedWord << 1;
				shiftCount++;
			}

			*signedWord = *signedWord << 1;

			byte sign = (byte)(exponentByte & 0x80u);
			exponentByte = (byte)(exponentByte & 0x7F);

			// IBM 1.0 is 0x41100000. Its fraction needs three shifts to set the top bit, so
			// shiftCount is 4, and the final shift drops that leading bit. The exponent is 127 +
			// 4*1 - 4 = 127, which gives IEEE 0x3F800000.
			if (exponentByte != 0)
			{
				// For IBM exponents below 64 this byte subtraction wraps. The shift by 23 keeps
				// only the low 9 bits of the sum, and those equal the bits of the signed
				// calculation.
				exponentByte = (byte)(exponentByte - 64);
				*word = *word >> 9;
				// Multiplying by 4 turns the base-16 exponent into a base-2 one. Subtracting shiftCount
				// undoes the normalising shifts.
				uint ieeeExponent = 127u + (exponentByte * 4u - (uint)shiftCount);
				ieeeExponent <<= 23;

				if (sign != 0)
				{
					*word = ieeeExponent | (uint)*signedWord | 0x80000000u;
				}
				else
				{
					*word = ieeeExponent | (uint)*signedWord;
				}
			}
		}
	}

	public sealed class FloatBandReader : BaseBandReader<float>
	{
		public FloatBandReader(FileStream fs, SegyRasterReaderWriter<float> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe float GetSample(byte* inPtr, int i)
		{
			return ((float*)inPtr)[i];
		}
	}

	public sealed class RevFloatBandReader : BaseBandReader<float>
	{
		public RevFloatBandReader(FileStream fs, SegyRasterReaderWriter<float> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe float GetSample(byte* inPtr, int i)
		{
			// The int's bytes are swapped and the raw bits reinterpreted as a float, so no numeric
			// conversion takes place.
			float x = default(float);
			*(int*)(&x) = swapi4(((int*)inPtr)[i]);
			return x;
		}
	}

	public sealed class IntBandReader : BaseBandReader<int>
	{
		public IntBandReader(FileStream fs, SegyRasterReaderWriter<int> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe int GetSample(byte* inPtr, int i)
		{
			return ((int*)inPtr)[i];
		}
	}

	public sealed class RevIntBandReader : BaseBandReader<int>
	{
		public RevIntBandReader(FileStream fs, SegyRasterReaderWriter<int> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe int GetSample(byte* inPtr, int i)
		{
			return swapi4(((int*)inPtr)[i]);
		}
	}

	public sealed class ShortBandReader : BaseBandReader<short>
	{
		public ShortBandReader(FileStream fs, SegyRasterReaderWriter<short> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe short GetSample(byte* inPtr, int i)
		{
			return ((short*)inPtr)[i];
		}
	}

	public sealed class RevShortBandReader : BaseBandReader<short>
	{
		public RevShortBandReader(FileStream fs, SegyRasterReaderWriter<short> rasterReader)
			: base(fs, rasterReader)
		{
		}

		protected override unsafe short GetSample(byte* inPtr, int i)
		{
			return swapi2(((short*)inPtr)[i]);
		}
	}

	public sealed class SByteBandReader : BaseBandReader<sbyte>
	{
		public SByteBandReader(FileStream fs, SegyRasterReaderWriter<sbyte> rasterReader)
			: base(fs, rasterReader)
		{
		}

		/// <summary>
		/// Single bytes need no swapping, which is why this is the only sample type without a
		/// reversed reader.
		/// </summary>
		protected override unsafe sbyte GetSample(byte* inPtr, int i)
		{
			return ((sbyte*)inPtr)[i];
		}
	}
}
