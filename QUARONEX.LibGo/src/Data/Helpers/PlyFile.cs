/*
 * Reads and writes PLY files through one PlyFile per stream. Open parses the header into elements
 * whose properties get read and write delegates picked for the declared format, either binary in
 * one byte order or space-separated text. Create starts an empty description: the caller adds
 * elements and properties, calls WriteHeader once, then writes items. ReadItem and WriteItem walk
 * an element's properties in declaration order. For text, the shared line, parts and partIndex
 * fields carry the current line's tokens from one property read to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

/// <summary>
/// One element section of the header, with its declared item count and the ordered properties that
/// make up each item.
/// </summary>
public sealed class PlyElement
{
    public readonly PlyFile PlyFile;
    public readonly string Name;
    public readonly long ElementCount;

    /// <summary>
    /// Built with an invariant ignore-case comparer. Enumeration order must match the header order,
    /// because items are read and written by walking this collection.
    /// </summary>
    private OrderedListDictionary<string, PlyBaseProperty> properties;

    /// <summary>
    /// Returns null instead of throwing when no property has this name; cast the result to
    /// PlyProperty&lt;T&gt; or PlyListProperty&lt;T&gt; to reach the values.
    /// </summary>
    public PlyBaseProperty this[string name]
    {
        get
        {
            return properties.TryGetValue(name, out var property) ? property : null;
        }
    }

    internal PlyElement(PlyFile plyFile, string name, long elementCount)
    {
        this.PlyFile = plyFile;
        this.Name = name;
        this.ElementCount = elementCount;
        this.properties = new OrderedListDictionary<string, PlyBaseProperty>(1, StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Only allowed before the header is fixed. The header type name comes from getTypeString, so T
    /// must be one of the eight PLY scalar types or this throws.
    /// </summary>
    public PlyProperty<T> AddProperty<T>(string name)
    {
        if (PlyFile.HeaderFixed)
        {
            throw new Exception("PLY File is readonly");
        }
        var property = PlyFile.createProperty<T>(name, PlyFile.getTypeString<T>());
        AddProperty(property);
        return property;
    }

    /// <summary>
    /// TC sets the count's encoding and TV the entries' type. For example, byte and int produce the
    /// header line property list uchar int followed by the name.
    /// </summary>
    public PlyListProperty<TV> AddListProperty<TC, TV>(string name)
    {
        if (PlyFile.HeaderFixed)
        {
            throw new Exception("PLY File is readonly");
        }
        var property = PlyFile.createListProperty<TC, TV>(name, PlyFile.getTypeString<TC>(), PlyFile.getTypeString<TV>());
        AddProperty(property);
        return property;
    }

    /// <summary>
    /// Also used by the header parser on an opened file, where HeaderFixed is already true, which
    /// is why it skips that check.
    /// </summary>
    internal void AddProperty(PlyBaseProperty property)
    {
        properties.Add(property.Name, property);
    }

    /// <summary>
    /// Overwrites the previous item's values in Current or Buffer. For text files, PrepareRead
    /// first loads the next line so that each property consumes its tokens in order.
    /// </summary>
    public void ReadItem()
    {
        PlyFile.PrepareRead();
        foreach (var property in properties)
        {
            property.ReadValue();
        }
    }

    /// <summary>
    /// Only the last item remains in the properties afterwards. To keep every item, call ReadItem
    /// in a loop and accumulate after each call.
    /// </summary>
    public void ReadAllItems()
    {
        for (long i = 0; i < ElementCount; i++)
        {
            ReadItem();
        }
    }

    /// <summary>
    /// Must follow WriteHeader so the data lands after the header. In text mode each value ends in
    /// a space and WriteItemEnd adds the newline, so x = 1.5 and y = 2 give the line "1.5 2 ".
    /// </summary>
    public void WriteItem()
    {
        foreach (var property in properties)
        {
            property.WriteValue();
        }
        PlyFile.WriteItemEnd();
    }

    /// <summary>
    /// Nothing changes the current values between iterations, so every item written here is
    /// identical. For differing items, set the values and call WriteItem once per item.
    /// </summary>
    public void WriteAllItems()
    {
        for (long i = 0; i < ElementCount; i++)
        {
            WriteItem();
        }
    }

    /// <summary>
    /// Emits the element line first and then one line per property, for example element vertex 8
    /// followed by property float x.
    /// </summary>
    internal void AddHeader(List<string> headerLines)
    {
        headerLines.Add($"element {Name} {ElementCount.ToString(CultureInfo.InvariantCulture)}");

        foreach (var property in properties)
        {
            property.AddHeader(headerLines);
        }
    }
}

/// <summary>
/// Owns the stream buffers and the element list of one PLY file. An instance comes from Open for
/// reading or from Create for writing.
/// </summary>
public sealed class PlyFile : IDisposable
{
    public const string Format_binary_little_endian = "binary_little_endian";
    public const string Format_binary_big_endian = "binary_big_endian";
    public const string Format_ascii = "ascii";
    public const byte LineEndByte = 0x0A;
    public const byte SpaceByte = 32;

    public readonly string Version;
    public readonly bool Binary;
    public readonly bool LittleEndian;
    /// <summary>
    /// Set at the start of Open, and by WriteHeader for created files. Once true, adding elements
    /// or properties throws.
    /// </summary>
    internal bool HeaderFixed;

    private ReadBuffer readBuffer;
    private WriteBuffer writeBuffer;
    /// <summary>
    /// line, parts and partIndex hold the current text line, its tokens and the next token to
    /// parse. The readText methods advance partIndex, and PrepareRead resets it for each item.
    /// </summary>
    private string line;
    private string[] parts;
    private int partIndex;

    public readonly List<string> Comments;
    public readonly List<string> TextureFiles;
    private readonly OrderedListDictionary<string, PlyElement> elements;
    /// <summary>
    /// With RemoveEmptyEntries, a run of spaces counts as one separator; tabs are not separators.
    /// </summary>
    private readonly char[] splitLineChar;

    public static PlyFile Open(Stream stream)
    {
        return new PlyFile(stream);
    }

    public static PlyFile Create(Stream stream, bool binary, bool littleEndian)
    {
        return new PlyFile(stream, binary, littleEndian);
    }

    /// <summary>
    /// The header as read up to end_header, or as built by WriteHeader. Lines are joined with
    /// Environment.NewLine in both cases, whatever the stream itself uses.
    /// </summary>
    public string Header
    {
        get;
        private set;
    }

    public PlyElement this[string name]
    {
        get
        {
            return elements.TryGetValue(name, out var result) ? result : null;
        }
    }

    /// <summary>
    /// Skips elements declared with zero items, so callers get only sections that carry data.
    /// </summary>
    public IEnumerable<PlyElement> EnumerateElements()
    {
        foreach (var element in elements)
        {
            if (element.ElementCount > 0)
            {
                yield return element;
            }
        }
    }

    /// <summary>
    /// Parses the header up to and including end_header, which leaves readBuffer at the first data
    /// byte or line. On any failure the buffers are disposed and the exception is rethrown.
    /// </summary>
    private unsafe PlyFile(Stream stream)
    {
        Comments = new List<string>(0);
        TextureFiles = new List<string>(0);
        this.elements = new OrderedListDictionary<string, PlyElement>();
        this.splitLineChar = [' '];

        this.HeaderFixed = true;

        readBuffer = new ReadBuffer(stream, 2048, Encoding.UTF8);
        // A write buffer without a stream keeps the field non-null, so Dispose and the delegate
        // factories can use it unconditionally.
        writeBuffer = new WriteBuffer(null, 0, Encoding.UTF8);

        try
        {
            // Let's check, if it starts with PLY...
            foreach (var b in Encoding.ASCII.GetBytes("ply"))
            {
                // A mismatch in any of the first three bytes rejects the stream before any line is
                // read.
                if (readBuffer.ReadByte() != b)
                {
                    throw new Exception("Not a valid PLY file.");
                }
            }

            // Romeve the line end...
            line = readBuffer.ReadLine();

            var headerBuilder = new StringBuilder();
            headerBuilder.AppendLine("ply");

            // The element that following property lines attach to; each element line replaces it.
            PlyElement baseElement = null;

            // Each line is appended before it is tested, so end_header itself ends up in Header.
            do
            {
                line = readBuffer.ReadLine();
                headerBuilder.AppendLine(line);

                // Runs of spaces are dropped, so "element  vertex   8" still yields three tokens.
                parts = line.Split(this.splitLineChar, StringSplitOptions.RemoveEmptyEntries);

                // Lines with any other keyword, such as obj_info, are kept in Header but otherwise
                // ignored.
                switch (parts[0].ToLower())
                {
                    case "format":
                        if (Format_binary_little_endian.Equals(parts[1], StringComparison.InvariantCultureIgnoreCase))
                        {
                            Binary = true;
                            LittleEndian = true;
                            // The byte order is applied to readBuffer here. The ascii branch
                            // leaves it as it is, because text values are parsed from tokens.
                            readBuffer.IsLittleEndian = true;
                        }
                        else if (Format_binary_big_endian.Equals(parts[1], StringComparison.InvariantCultureIgnoreCase))
                        {
                            Binary = true;
                            LittleEndian = false;
                            readBuffer.IsLittleEndian = false;
                        }
                        else
                        {
                            Binary = false;
                            LittleEndian = false;
                        }

                        // Version is the third token, for example 1.0 in format ascii 1.0, or
                        // NotSpecified when the line has only two tokens.
                        Version = parts.Length > 2 ? parts[2] : "NotSpecified";
                        break;

                    case "comment":
                        // The TextureFile word is dropped, so comment TextureFile wood.png stores
                        // wood.png. Tokens are rejoined with single spaces, so spacing inside
                        // comments is normalised.
                        if ("TextureFile".Equals(parts[1], StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.TextureFiles.Add(MiscHelpers.GetListString(parts.Skip(2).ToList(), " "));
                        }
                        else
                        {
                            Comments.Add(MiscHelpers.GetListString(parts.Skip(1).ToList(), " "));
                        }
                        break;

                    case "element":
                        // A count that is not a number throws, which aborts the whole open.
                        baseElement = new PlyElement(this, parts[1], long.Parse(parts[2], CultureInfo.InvariantCulture));
                        this.elements.Add(baseElement.Name, baseElement);
                        break;

                    case "property":
                        if ("list".Equals(parts[1], StringComparison.InvariantCultureIgnoreCase))
                        {
                            // List syntax is property list <count type> <value type> <name>.
                            // Generics.Call receives createListProperty with the name and both
                            // type strings, plus the Types that getType maps them to; an unknown
                            // type name throws inside getType.
                            baseElement.AddProperty((PlyBaseProperty)Generics.Call(createListProperty<int, int>, parts[4], parts[2], parts[3], getType(parts[2]), getType(parts[3])));
                        }
                        else
                        {
                            // Scalar syntax is property <type> <name>. Because createProperty
                            // reads Binary, the format line must come before property lines.
                            baseElement.AddProperty((PlyBaseProperty)Generics.Call(createProperty<int>, parts[2], parts[1], getType(parts[1])));
                        }
                        break;
                }

            } while (!"end_header".Equals(line, StringComparison.InvariantCultureIgnoreCase));

            Header = headerBuilder.ToString();
        }
        catch
        {
            // The caller never receives an instance it could dispose, so the buffers are released
            // here before rethrowing.
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// HeaderFixed stays false until WriteHeader. Binary and LittleEndian are set now because every
    /// property created later picks its encoders from them.
    /// </summary>
    private unsafe PlyFile(Stream stream, bool binary, bool littleEndian)
    {
        Comments = new List<string>(0);
        TextureFiles = new List<string>(0);
        this.elements = new OrderedListDictionary<string, PlyElement>();
        this.splitLineChar = [' '];

        writeBuffer = new WriteBuffer(stream, 2048, Encoding.UTF8);
        readBuffer = new ReadBuffer(null, 0, Encoding.UTF8);

        Binary = binary;
        LittleEndian = littleEndian;
        writeBuffer.IsLittleEndian = LittleEndian;
        Version = "1.0";
    }

    /// <summary>
    /// Call exactly once, after all elements, properties and comments are added and before any item
    /// is written; any later addition throws.
    /// </summary>
    public void WriteHeader()
    {
        if (HeaderFixed)
        {
            throw new Exception("Header already fixed");
        }
        HeaderFixed = true;

        var headerLines = new List<string>();
        headerLines.Add("ply");

        // For example, a binary little-endian file gets format binary_little_endian 1.0.
        var format = Binary ? (LittleEndian ? Format_binary_little_endian : Format_binary_big_endian) : Format_ascii;
        headerLines.Add($"format {format} {Version}");

        foreach (var comment in Comments)
        {
            headerLines.Add($"comment {comment}");
        }

        // Texture files come after plain comments, written as comment TextureFile <name>, which
        // Open turns back into TextureFiles entries.
        foreach (var comment in TextureFiles)
        {
            headerLines.Add($"comment TextureFile {comment}");
        }

        foreach (var element in elements)
        {
            element.AddHeader(headerLines);
        }

        headerLines.Add("end_header");
        // Header uses the platform newline, while the bytes written below end each line with
        // LineEndByte alone.
        this.Header = MiscHelpers.GetListString(headerLines, Environment.NewLine);

        foreach (var headerLine in headerLines)
        {
            writeBuffer.WriteString(headerLine);
            writeBuffer.WriteByte(LineEndByte);
        }
    }

    /// <summary>
    /// Both constructors set both buffers, so neither call meets a null field.
    /// </summary>
    public void Dispose()
    {
        readBuffer.Dispose();
        writeBuffer.Dispose();
    }

    /// <summary>
    /// Only allowed before WriteHeader. The call order becomes the element's position in the
    /// header.
    /// </summary>
    public PlyElement AddElement(string name, long count)
    {
        if (HeaderFixed)
        {
            throw new Exception("PLY File is readonly");
        }
        var element = new PlyElement(this, name, count);
        elements.Add(name, element);
        return element;
    }

    /// <summary>
    /// Binary files read straight from the buffer and need nothing here. Text files load one line
    /// per item, and its tokens are then parsed left to right.
    /// </summary>
    internal void PrepareRead()
    {
        if (!Binary)
        {
            line = readBuffer.ReadLine();
            parts = line.Split(splitLineChar, StringSplitOptions.RemoveEmptyEntries);
            partIndex = 0;
        }
    }

    /// <summary>
    /// The newline follows the trailing space left by the last value. Binary items have no
    /// terminator.
    /// </summary>
    internal void WriteItemEnd()
    {
        if (!Binary)
            writeBuffer.WriteByte(LineEndByte);
    }

    /// <summary>
    /// Maps the eight PLY scalar names, ignoring case, to .NET types. Other names, such as int8 or
    /// float32, throw.
    /// </summary>
    internal static Type getType(string typeStr)
    {
        return typeStr.ToLower() switch
        {
            "char" => typeof(sbyte),
            "uchar" => typeof(byte),
            "short" => typeof(short),
            "ushort" => typeof(ushort),
            "int" => typeof(int),
            "uint" => typeof(uint),
            "float" => typeof(float),
            "double" => typeof(double),
            _ => throw new Exception("Unknown Type: " + typeStr),
        };
    }

    /// <summary>
    /// The inverse of getType, used for new files. T is reduced to its TypeCode, so only these
    /// eight types pass.
    /// </summary>
    internal string getTypeString<T>()
    {
        var typeCode = Type.GetTypeCode(typeof(T));
        return typeCode switch
        {
            TypeCode.SByte => "char",
            TypeCode.Byte => "uchar",
            TypeCode.Int16 => "short",
            TypeCode.UInt16 => "ushort",
            TypeCode.Int32 => "int",
            TypeCode.UInt32 => "uint",
            TypeCode.Single => "float",
            TypeCode.Double => "double",
            _ => throw new Exception("Unknown Type: " + typeCode),
        };
    }

    /// <summary>
    /// Each delegate is built for the concrete type, held as Delegate, and then cast to
    /// Func&lt;T&gt; and Action&lt;T&gt;. The cast relies on T being exactly the type whose code
    /// matched.
    /// </summary>
    private void getBinaryReadWrite<T>(out Func<T> readFunc, out Action<T> writeAction)
    {
        var typeCode = Type.GetTypeCode(typeof(T));

        Delegate tmpReadFunc;
        Delegate tmpWriteAction;

        switch (typeCode)
        {
            case TypeCode.SByte:
                tmpReadFunc = new Func<sbyte>(readBuffer.ReadSByte);
                tmpWriteAction = new Action<sbyte>(writeBuffer.WriteSByte);
                break;
            case TypeCode.Byte:
                tmpReadFunc = new Func<byte>(readBuffer.ReadByte);
                tmpWriteAction = new Action<byte>(writeBuffer.WriteByte);
                break;
            case TypeCode.Int16:
                tmpReadFunc = new Func<short>(readBuffer.ReadInt16);
                tmpWriteAction = new Action<short>(writeBuffer.WriteInt16);
                break;
            case TypeCode.UInt16:
                tmpReadFunc = new Func<ushort>(readBuffer.ReadUInt16);
                tmpWriteAction = new Action<ushort>(writeBuffer.WriteUInt16);
                break;
            case TypeCode.Int32:
                tmpReadFunc = new Func<int>(readBuffer.ReadInt32);
                tmpWriteAction = new Action<int>(writeBuffer.WriteInt32);
                break;
            case TypeCode.UInt32:
                tmpReadFunc = new Func<uint>(readBuffer.ReadUInt32);
                tmpWriteAction = new Action<uint>(writeBuffer.WriteUInt32);
                break;
            case TypeCode.Single:
                tmpReadFunc = new Func<float>(readBuffer.ReadFloat);
                tmpWriteAction = new Action<float>(writeBuffer.WriteFloat);
                break;
            case TypeCode.Double:
                tmpReadFunc = new Func<double>(readBuffer.ReadDouble);
                tmpWriteAction = new Action<double>(writeBuffer.WriteDouble);
                break;
            default:
                throw new Exception("Unknown Type: " + typeCode);
        }
        readFunc = (Func<T>)tmpReadFunc;
        writeAction = (Action<T>)tmpWriteAction;
    }

    /// <summary>
    /// Counts are always carried as int: each reader widens to int and each writer narrows back.
    /// For example, a uchar count of 200 reads as 200 and is written back as one byte.
    /// </summary>
    private void getBinaryReadWriteCount<T>(out Func<int> readCountFunc, out Action<int> writeCountAction)
    {
        var typeCode = Type.GetTypeCode(typeof(T));

        switch (typeCode)
        {
            case TypeCode.SByte:
                readCountFunc = () => readBuffer.ReadSByte();
                writeCountAction = c => writeBuffer.WriteSByte((sbyte)c);
                break;
            case TypeCode.Byte:
                readCountFunc = () => readBuffer.ReadByte();
                writeCountAction = c => writeBuffer.WriteByte((byte)c);
                break;
            case TypeCode.Int16:
                readCountFunc = () => readBuffer.ReadInt16();
                writeCountAction = c => writeBuffer.WriteInt16((short)c);
                break;
            case TypeCode.UInt16:
                readCountFunc = () => readBuffer.ReadUInt16();
                writeCountAction = c => writeBuffer.WriteUInt16((ushort)c);
                break;
            case TypeCode.Int32:
            // A uint count shares the Int32 reader and writer, so the same four bytes are read as
            // signed.
            case TypeCode.UInt32:
                readCountFunc = readBuffer.ReadInt32;
                writeCountAction = writeBuffer.WriteInt32;
                break;
            case TypeCode.Single:
                // Floating-point counts are truncated toward zero, so 3.9 reads as 3.
                readCountFunc = () => (int)readBuffer.ReadFloat();
                writeCountAction = c => writeBuffer.WriteFloat(c);
                break;
            case TypeCode.Double:
                readCountFunc = () => (int)readBuffer.ReadDouble();
                writeCountAction = c => writeBuffer.WriteDouble(c);
                break;
            default:
                throw new Exception("Unknown Type: " + typeCode);
        }
    }

    /// <summary>
    /// Same selection as getBinaryReadWrite, but bound to the token parsers and formatters below,
    /// which share the line cursor.
    /// </summary>
    private void getTextReadWrite<T>(out Func<T> readFunc, out Action<T> writeAction)
    {
        var typeCode = Type.GetTypeCode(typeof(T));

        Delegate tmpReadFunc;
        Delegate tmpWriteAction;

        switch (typeCode)
        {
            case TypeCode.SByte:
                tmpReadFunc = new Func<sbyte>(readTextSByte);
                tmpWriteAction = new Action<sbyte>(writeTextSByte);
                break;
            case TypeCode.Byte:
                tmpReadFunc = new Func<byte>(readTextByte);
                tmpWriteAction = new Action<byte>(writeTextByte);
                break;
            case TypeCode.Int16:
                tmpReadFunc = new Func<short>(readTextShort);
                tmpWriteAction = new Action<short>(writeTextShort);
                break;
            case TypeCode.UInt16:
                tmpReadFunc = new Func<ushort>(readTextUShort);
                tmpWriteAction = new Action<ushort>(writeTextUShort);
                break;
            case TypeCode.Int32:
                tmpReadFunc = new Func<int>(readTextInt);
                tmpWriteAction = new Action<int>(writeTextInt);
                break;
            case TypeCode.UInt32:
                tmpReadFunc = new Func<uint>(readTextUInt);
                tmpWriteAction = new Action<uint>(writeTextUInt);
                break;
            case TypeCode.Single:
                tmpReadFunc = new Func<float>(readTextFloat);
                tmpWriteAction = new Action<float>(writeTextFloat);
                break;
            case TypeCode.Double:
                tmpReadFunc = new Func<double>(readTextDouble);
                tmpWriteAction = new Action<double>(writeTextDouble);
                break;
            default:
                throw new Exception("Unknown Type: " + typeCode);
        }
        readFunc = (Func<T>)tmpReadFunc;
        writeAction = (Action<T>)tmpWriteAction;
    }

    /// <summary>
    /// Text carries no width, so every integer count type is parsed and formatted as int.
    /// </summary>
    private void getTextReadWriteCount<T>(out Func<int> readCountFunc, out Action<int> writeCountAction)
    {
        var typeCode = Type.GetTypeCode(typeof(T));
        switch (typeCode)
        {
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
                readCountFunc = readTextInt;
                writeCountAction = writeTextInt;
                break;
            case TypeCode.Single:
                readCountFunc = () => (int)readTextFloat();
                writeCountAction = c => writeTextFloat(c);
                break;
            case TypeCode.Double:
                readCountFunc = () => (int)readTextDouble();
                writeCountAction = c => writeTextDouble(c);
                break;
            default:
                throw new Exception("Unknown Type: " + typeCode);
        }
    }

    /// <summary>
    /// Each readText method parses the token at partIndex and advances it, so calls must follow the
    /// header's property order. A token that does not fit, such as 300 for a uchar, makes Parse
    /// throw, and reading past the line's last token throws IndexOutOfRangeException.
    /// </summary>
    private sbyte readTextSByte()
    {
        return sbyte.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private byte readTextByte()
    {
        return byte.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private short readTextShort()
    {
        return short.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private ushort readTextUShort()
    {
        return ushort.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private int readTextInt()
    {
        return int.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private uint readTextUInt()
    {
        return uint.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private float readTextFloat()
    {
        return float.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    private double readTextDouble()
    {
        return double.Parse(parts[partIndex++], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each writeText method writes the invariant-culture text of the value followed by a space,
    /// which separates it from the next value.
    /// </summary>
    private void writeTextSByte(sbyte val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextByte(byte val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextShort(short val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextUShort(ushort val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextInt(int val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextUInt(uint val)
    {
        writeBuffer.WriteString(val.ToString(CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextFloat(float val)
    {
        // The R format round-trips, so parsing the token back gives the same float.
        writeBuffer.WriteString(val.ToString("R", CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    private void writeTextDouble(double val)
    {
        writeBuffer.WriteString(val.ToString("R", CultureInfo.InvariantCulture));
        writeBuffer.WriteByte(SpaceByte);
    }

    /// <summary>
    /// Binary is read once here, so the returned property keeps the file's encoding.
    /// </summary>
    internal PlyProperty<T> createProperty<T>(string name, string valueType)
    {
        Func<T> readFunc;
        Action<T> writeAction;
        if (Binary)
        {
            getBinaryReadWrite(out readFunc, out writeAction);
        }
        else
        {
            getTextReadWrite(out readFunc, out writeAction);
        }

        return new PlyProperty<T>(name, valueType, readFunc, writeAction);
    }

    /// <summary>
    /// TV sets the entries' encoding and TC only the count's. The count and value type names are
    /// stored for AddHeader.
    /// </summary>
    internal PlyListProperty<TV> createListProperty<TC, TV>(string name, string countType, string valueType)
    {
        Func<TV> readFunc;
        Action<TV> writeAction;
        Func<int> readCountFunc;
        Action<int> writeCountAction;

        if (Binary)
        {
            getBinaryReadWrite(out readFunc, out writeAction);
            getBinaryReadWriteCount<TC>(out readCountFunc, out writeCountAction);
        }
        else
        {
            getTextReadWrite(out readFunc, out writeAction);
            getTextReadWriteCount<TC>(out readCountFunc, out writeCountAction);
        }

        return new PlyListProperty<TV>(name, countType, valueType, readCountFunc, readFunc, writeCountAction, writeAction);
    }
}
