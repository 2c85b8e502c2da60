namespace QUARONEX.LibGo.Helpers;

public static partial class StreamExtensions
{
	/// <summary>
	/// Reads count bytes into buffer at offset, calling Read again after short reads until the
	/// count is filled or the stream ends. Returns the number of bytes read (less than count only
	/// at the end of the stream).
	/// </summary>
	public static int ForceRead(this Stream stream, byte[] buffer, int offset, int count)
	{
		return stream.ReadAtLeast(buffer.AsSpan(offset, count), count, false);
	}

	/// <summary>
	/// Fills buffer from the stream, calling Read again after short reads until it is full or the
	/// stream ends. Returns the number of bytes read.
	/// </summary>
	public static int ForceRead(this Stream stream, Span<byte> buffer)
	{
		return stream.ReadAtLeast(buffer, buffer.Length, false);
	}

	/// <summary>
	/// Fills buffer from the reader's stream until it is full or the stream ends. Returns the
	/// number of bytes read.
	/// </summary>
	public static int ForceRead(this BinaryReader reader, Span<byte> buffer)
	{
		int total = 0;
		int read;
		while (total < buffer.Length && (read = reader.Read(buffer.Slice(total))) > 0)
			total += read;
		return total;
	}
}
