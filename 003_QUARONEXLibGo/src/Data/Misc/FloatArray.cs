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
