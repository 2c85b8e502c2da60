using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

public static partial class StreamExtensions
{
	/// <summary>
	/// Reads from the current position to the end of the stream, appending to what the buffer holds.
	/// </summary>
	public static void ReadRestOfStream(this Stream stream, BufferHandler<byte> buffer)
	{
		long rest = stream.CanSeek ? stream.Length - stream.Position : 0;
		int chunk = rest > 0 ? (int)Math.Min(rest, int.MaxValue - buffer.Length) : 81920;
		while (true)
		{
			int start = buffer.Length;
			buffer.SetLength(start + Math.Max(chunk, 1), true, out var span);
			int read = stream.Read(span.Slice(start));
			buffer.SetLength(start + read, true, out _);
			if (read == 0)
				return;
			chunk = 81920;
		}
	}

	/// <summary>
	/// Reads from the current position to the end into memory taken from allocator, cut to the
	/// bytes read; the caller disposes it.
	/// </summary>
	public static IMemoryOwner<byte> ReadRestOfStream(this Stream stream, IBufferAllocator<byte> allocator)
	{
		using var buffer = BufferHandler.Create(allocator);
		stream.ReadRestOfStream(buffer);
		return buffer.ReleaseMemoryOwner();
	}
}
