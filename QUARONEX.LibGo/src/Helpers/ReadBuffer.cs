namespace QUARONEX.LibGo.Helpers;

using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

/// <summary>
/// Reads binary values one after the other, either from a fixed block of memory (which must stay
/// pinned while reading) or from a stream through a read-ahead buffer. Multi-byte values are
/// decoded in the byte order set by IsLittleEndian. The stream is not closed by Dispose.
/// </summary>
public sealed unsafe class ReadBuffer : IDisposable
{
	private readonly byte* pointer;
	private readonly int length;

	private readonly Stream? stream;
	private readonly byte[]? buffer;
	private readonly Encoding encoding;

	/// <summary>
	/// Position in the memory block, or in buffer for a stream.
	/// </summary>
	private int position;
	/// <summary>
	/// Number of valid bytes in buffer (stream mode only).
	/// </summary>
	private int filled;

	public ReadBuffer(byte* pointer, int length)
	{
		this.pointer = pointer;
		this.length = length;
		this.encoding = Encoding.UTF8;
	}

	public ReadBuffer(Stream? stream, int bufferSize, Encoding encoding)
	{
		this.stream = stream;
		this.buffer = new byte[Math.Max(bufferSize, 8)];
		this.encoding = encoding;
	}

	public bool IsLittleEndian { get; set; } = BitConverter.IsLittleEndian;

	private void read(Span<byte> target)
	{
		if (buffer == null)
		{
			if (position + target.Length > length)
				throw new EndOfStreamException();
			new ReadOnlySpan<byte>(pointer + position, target.Length).CopyTo(target);
			position += target.Length;
			return;
		}

		var done = 0;
		while (done < target.Length)
		{
			if (position == filled)
			{
				filled = stream?.Read(buffer, 0, buffer.Length) ?? 0;
				position = 0;
				if (filled <= 0)
				{
					filled = 0;
					throw new EndOfStreamException();
				}
			}

			var n = Math.Min(target.Length - done, filled - position);
			buffer.AsSpan(position, n).CopyTo(target.Slice(done));
			position += n;
			done += n;
		}
	}

	public byte ReadByte()
	{
		Span<byte> b = stackalloc byte[1];
		read(b);
		return b[0];
	}

	public sbyte ReadSByte() => (sbyte)ReadByte();

	public short ReadInt16()
	{
		Span<byte> b = stackalloc byte[2];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadInt16LittleEndian(b) : BinaryPrimitives.ReadInt16BigEndian(b);
	}

	public ushort ReadUInt16()
	{
		Span<byte> b = stackalloc byte[2];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadUInt16LittleEndian(b) : BinaryPrimitives.ReadUInt16BigEndian(b);
	}

	public int ReadInt32()
	{
		Span<byte> b = stackalloc byte[4];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadInt32LittleEndian(b) : BinaryPrimitives.ReadInt32BigEndian(b);
	}

	public uint ReadUInt32()
	{
		Span<byte> b = stackalloc byte[4];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadUInt32LittleEndian(b) : BinaryPrimitives.ReadUInt32BigEndian(b);
	}

	public float ReadFloat()
	{
		Span<byte> b = stackalloc byte[4];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadSingleLittleEndian(b) : BinaryPrimitives.ReadSingleBigEndian(b);
	}

	public double ReadDouble()
	{
		Span<byte> b = stackalloc byte[8];
		read(b);
		return IsLittleEndian ? BinaryPrimitives.ReadDoubleLittleEndian(b) : BinaryPrimitives.ReadDoubleBigEndian(b);
	}

	/// <summary>
	/// Reads up to the next line feed (0x0A), which is consumed but not returned; a carriage return
	/// before it is dropped too. At the end of the data the text read so far is returned, or null
	/// if there was none.
	/// </summary>
	public string? ReadLine()
	{
		var bytes = new List<byte>();
		while (true)
		{
			byte b;
			try
			{
				b = ReadByte();
			}
			catch (EndOfStreamException)
			{
				if (bytes.Count == 0)
					return null;
				break;
			}

			if (b == 0x0A)
				break;
			bytes.Add(b);
		}

		if (bytes.Count > 0 && bytes[^1] == 0x0D)
			bytes.RemoveAt(bytes.Count - 1);
		return encoding.GetString(bytes.ToArray());
	}

	/// <summary>
	/// Compares the count bytes at the current position with the count bytes that start offset
	/// bytes further on, without moving the position (memory blocks only).
	/// </summary>
	public bool CompareBytes(uint offset, uint count)
	{
		if (buffer != null)
			throw new NotSupportedException("Only a memory block can be compared ahead.");
		if (position + offset + count > length)
			throw new EndOfStreamException();

		var first = new ReadOnlySpan<byte>(pointer + position, (int)count);
		var second = new ReadOnlySpan<byte>(pointer + position + offset, (int)count);
		return first.SequenceEqual(second);
	}

	public void Dispose()
	{
	}
}
