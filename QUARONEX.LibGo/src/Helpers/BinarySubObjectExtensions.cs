using System;
using System.IO;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Tagged sub-objects in a binary stream: an id byte, the length of the data (Int32), then the
/// data. A list of them ends with an end id byte. Readers skip ids they do not know.
/// </summary>
public static class BinarySubObjectExtensions
{
    /// <summary>
    /// Writes obj as sub-object id; a null obj writes nothing.
    /// </summary>
    public static void WriteSubObject(this BinaryWriter writer, byte id, IBinaryExportable? obj)
    {
        if (obj != null)
            writer.WriteSubObject(id, obj.ExportTo);
    }

    public static void WriteSubObject(this BinaryWriter writer, byte id, Action<BinaryWriter> write)
    {
        using var ms = new MemoryStream();
        using (var bw = new BinaryWriter(ms, System.Text.Encoding.UTF8, true))
            write(bw);
        writer.Write(id);
        writer.Write((int)ms.Length);
        writer.Write(ms.GetBuffer(), 0, (int)ms.Length);
    }

    /// <summary>
    /// Reads sub-objects up to and including endId, calling read with the reader placed at each
    /// one's data; the reader goes on after the data however much read took.
    /// </summary>
    public static void ReadSubObjects(this BinaryReader reader, byte endId, Action<BinaryReader, byte> read)
    {
        var stream = reader.BaseStream;
        while (true)
        {
            var id = reader.ReadByte();
            if (id == endId)
                return;
            var length = reader.ReadInt32();
            var start = stream.Position;
            read(reader, id);
            stream.Position = start + length;
        }
    }
}
