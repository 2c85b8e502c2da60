namespace QUARONEX.LibGo.Helpers;

public static partial class StreamExtensions
{
	/// <summary>
	/// Reads from the current position to the end of the stream.
	/// </summary>
	public static byte[] ReadRestOfStream(this Stream stream)
	{
		byte[]? data = null;
		int length = 0;
		ReadRestOfStream(stream, ref data, ref length);
		if (data.Length != length)
			Array.Resize(ref data, length);
		return data;
	}

	/// <summary>
	/// Reads from the current position to the end of the stream into data, which is reused when
	/// large enough and grown otherwise; length is the number of bytes read. data may end up longer
	/// than length.
	/// </summary>
	public static void ReadRestOfStream(this Stream stream, ref byte[]? data, ref int length)
	{
		length = 0;
		if (data == null || data.Length == 0)
		{
			long rest = stream.CanSeek ? stream.Length - stream.Position : 0;
			data = new byte[rest > 0 ? rest : 81920];
		}
		int read;
		while ((read = stream.Read(data, length, data.Length - length)) > 0)
		{
			length += read;
			if (length == data.Length)
				Array.Resize(ref data, data.Length * 2);
		}
	}

	/// <summary>
	/// The written part of the stream's buffer without copying; a stream whose buffer is not
	/// exposed gives a copy of its content.
	/// </summary>
	public static ArraySegment<byte> GetBufferForced(this MemoryStream stream)
	{
		if (stream.TryGetBuffer(out var buffer))
			return buffer;
		return new ArraySegment<byte>(stream.ToArray());
	}
}
