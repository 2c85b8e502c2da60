namespace QUARONEX.LibGo.Helpers;

using System;
using System.Buffers.Binary;
using System.Collections.Immutable;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Writes binary values one after the other, either into a fixed block of memory (which must stay
/// pinned while writing) or to a stream through a buffer that Dispose flushes. Multi-byte values
/// are encoded in the byte order set by IsLittleEndian. The stream is not closed by Dispose.
/// </summary>
public sealed unsafe class WriteBuffer : IDisposable
{
	private readonly byte* pointer;
	private readonly int length;

	private readonly Stream? stream;
	private readonly byte[]? buffer;
	private readonly Encoding encoding;

	/// <summary>
	/// Position in the memory block, or number of pending bytes in buffer for a stream.
	/// </summary>
	private int position;

	public WriteBuffer(byte* pointer, int length)
	{
		this.pointer = pointer;
		this.length = length;
		this.encoding = Encoding.UTF8;
	}

	public WriteBuffer(Stream? stream, int bufferSize, Encoding encoding)
	{
		this.stream = stream;
		this.buffer = new byte[Math.Max(bufferSize, 8)];
		this.encoding = encoding;
	}

	public bool IsLittleEndian { get; set; } = BitConverter.IsLittleEndian;

	/// <summary>
	/// True when the target byte order is the machine's, so memory can be copied as it is.
	/// </summary>
	public bool KeepByteOrder => IsLittleEndian == BitConverter.IsLittleEndian;

	private void write(ReadOnlySpan<byte> data)
	{
		if (buffer == null)
		{
			if (position + data.Length > length)
				throw new EndOfStreamException("The write buffer is full.");
			data.CopyTo(new Span<byte>(pointer + position, data.Length));
			position += data.Length;
			return;
		}

		if (stream == null)
			throw new InvalidOperationException("This buffer has no stream to write to.");

		while (data.Length > 0)
		{
			if (position == buffer.Length)
				flush();
			var n = Math.Min(data.Length, buffer.Length - position);
			data.Slice(0, n).CopyTo(buffer.AsSpan(position));
			position += n;
			data = data.Slice(n);
		}
	}

	private void flush()
	{
		if (buffer != null && stream != null && position > 0)
		{
			stream.Write(buffer, 0, position);
			position = 0;
		}
	}

	public void WriteByte(byte value) => write([value]);

	public void WriteSByte(sbyte value) => write([(byte)value]);

	public void WriteInt16(short value)
	{
		Span<byte> b = stackalloc byte[2];
		if (IsLittleEndian) BinaryPrimitives.WriteInt16LittleEndian(b, value); else BinaryPrimitives.WriteInt16BigEndian(b, value);
		write(b);
	}

	public void WriteUInt16(ushort value)
	{
		Span<byte> b = stackalloc byte[2];
		if (IsLittleEndian) BinaryPrimitives.WriteUInt16LittleEndian(b, value); else BinaryPrimitives.WriteUInt16BigEndian(b, value);
		write(b);
	}

	public void WriteInt32(int value)
	{
		Span<byte> b = stackalloc byte[4];
		if (IsLittleEndian) BinaryPrimitives.WriteInt32LittleEndian(b, value); else BinaryPrimitives.WriteInt32BigEndian(b, value);
		write(b);
	}

	public void WriteUInt32(uint value)
	{
		Span<byte> b = stackalloc byte[4];
		if (IsLittleEndian) BinaryPrimitives.WriteUInt32LittleEndian(b, value); else BinaryPrimitives.WriteUInt32BigEndian(b, value);
		write(b);
	}

	public void WriteFloat(float value)
	{
		Span<byte> b = stackalloc byte[4];
		if (IsLittleEndian) BinaryPrimitives.WriteSingleLittleEndian(b, value); else BinaryPrimitives.WriteSingleBigEndian(b, value);
		write(b);
	}

	public void WriteDouble(double value)
	{
		Span<byte> b = stackalloc byte[8];
		if (IsLittleEndian) BinaryPrimitives.WriteDoubleLittleEndian(b, value); else BinaryPrimitives.WriteDoubleBigEndian(b, value);
		write(b);
	}

	/// <summary>
	/// Writes the encoded characters only, with no length and no terminator.
	/// </summary>
	public void WriteString(string value) => write(encoding.GetBytes(value));

	/// <summary>
	/// Writes the values' memory as it is, in the machine's byte order (see KeepByteOrder).
	/// </summary>
	public void WriteData<T>(ImmutableArray<T> data) where T : unmanaged
		=> write(MemoryMarshal.AsBytes(data.AsSpan()));

	public void Dispose()
	{
		flush();
		stream?.Flush();
	}
}
