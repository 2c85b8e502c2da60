using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public sealed partial class SingleBlob
{
    /// <summary>
    /// A copy of source's data in storage, recompressed when useCompression is given.
    /// </summary>
    public SingleBlob(BinaryStorage storage, string name, SingleBlob source, CompressionType? useCompression)
        : base(storage, name, source.UsedCompression, false)
    {
        source.CopyData(this, useCompression, null);
    }

    /// <summary>
    /// Reads the data into buffer (replaced when too short; taken from <see cref="TempBufferManager"/>
    /// when tempBuffer is set, and then to be returned there) and gives its length.
    /// </summary>
    public void Read(bool tempBuffer, ref byte[]? buffer, out int length)
    {
        using var data = BufferHandler.CreateTemp<byte>();
        Read(data);
        length = data.Length;

        if (buffer == null || buffer.Length < length)
            buffer = tempBuffer ? TempBufferManager.AcquireBuffer(length) : new byte[length];

        data.GetSpan().CopyTo(buffer);
    }
}
