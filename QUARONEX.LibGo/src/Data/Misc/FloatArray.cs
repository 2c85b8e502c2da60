/*
 * Holds an owned buffer of raw float bytes and returns the samples as floats, or stretched to
 * bytes or ushorts using the min and max given at construction. Every accessor reads the buffer,
 * so none may be called after Dispose releases it.
 */
using System.Buffers;
using System.Threading;

namespace QUARONEX.LibGo.Data.Misc
{
	public class FloatArray : IGenericArray, System.IDisposable
	{
		public FloatArray(IMemoryOwner<byte> rawData, float min, float max)
		{
			this.rawData = rawData;

			this.min = min;
			this.max = max;
		}

		public System.Memory<byte> GetRawBytes()
		{
			return rawData.Memory;
		}

		/// <summary>
		/// min..max stretched to 0..255.
		/// </summary>
		public byte[] GetAsBytes()
		{
			var values = GetAsFloats();
			var asBytes = new byte[values.Length];
			// A flat range gives scale 0, so every value becomes 0. For example, min 0 and max 10
			// turn 5 into 127.5, which the cast truncates to 127.
			double scale = max > min ? 255.0 / (max - min) : 0;
			for (int i = 0; i < values.Length; i++)
				asBytes[i] = (byte)System.Math.Clamp((values[i] - min) * scale, 0, 255);
			return asBytes;
		}

		/// <summary>
		/// min..max stretched to 0..65535.
		/// </summary>
		public ushort[] GetAsUShorts()
		{
			var values = GetAsFloats();
			var asUShorts = new ushort[values.Length];
			double scale = max > min ? 65535.0 / (max - min) : 0;
			for (int i = 0; i < values.Length; i++)
				asUShorts[i] = (ushort)System.Math.Clamp((values[i] - min) * scale, 0, 65535);
			return asUShorts;
		}

		/// <summary>
		/// Reinterprets the bytes as native-endian floats and copies them out. Trailing bytes that
		/// don't fill a whole float are dropped.
		/// </summary>
		public float[] GetAsFloats() => System.Runtime.InteropServices.MemoryMarshal.Cast<byte, float>(rawData!.Memory.Span).ToArray();

		private readonly float min;
		private readonly float max;

		private IMemoryOwner<byte>? rawData;

		public void Dispose()
		{
			// Exchange takes the owner exactly once, so repeated or racing Dispose calls release
			// the buffer only once.
			Interlocked.Exchange(ref rawData, null)?.Dispose();
		}
	}
}
