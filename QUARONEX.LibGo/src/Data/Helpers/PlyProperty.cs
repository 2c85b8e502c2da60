/*
 * Each property owns a read and write delegate pair that PlyFile picks for the file's format.
 * ReadValue pulls the next value, or a count and then that many values, into Current or Buffer.
 * WriteValue emits them in the same layout, and AddHeader renders the matching header line.
 */
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Helpers;

public abstract class PlyBaseProperty
{
    public readonly string Name;
    internal abstract void ReadValue();
    internal abstract void WriteValue();
    internal abstract void AddHeader(List<string> headerLines);

    protected PlyBaseProperty(string name)
    {
        this.Name = name;
    }
}

public sealed class PlyProperty<T> : PlyBaseProperty
{
    public readonly string ValueType;
    public T Current;
    private readonly Func<T> readValueFunc;
    private readonly Action<T> writeValueAction;

    /// <summary>
    /// Has no delegates and no type name, so it only carries Current, for example as input to
    /// PlyAccumulateProperties; it must not be read or written.
    /// </summary>
    public static PlyProperty<T> CreateDummy(string name, T val = default)
    {
        return new PlyProperty<T>(name, null, null, null) { Current = val };
    }

    internal PlyProperty(string name, string valueType, Func<T> readValueFunc, Action<T> writeValueAction) : base(name)
    {
        this.ValueType = valueType;
        this.readValueFunc = readValueFunc;
        this.writeValueAction = writeValueAction;
    }

    internal override void ReadValue()
    {
        Current = readValueFunc.Invoke();
    }

    internal override void WriteValue()
    {
        writeValueAction.Invoke(Current);
    }

    internal override void AddHeader(List<string> headerLines)
    {
        headerLines.Add($"property {ValueType} {Name}");
    }
}

public sealed class PlyListProperty<T> : PlyBaseProperty
{
    public readonly string CountType;
    public readonly string ValueType;
    /// <summary>
    /// Number of valid entries in Buffer. Buffer may be longer and keeps stale values from earlier
    /// items past Count.
    /// </summary>
    public int Count;
    public T[] Buffer = [];

    private readonly Func<int> readCountFunc;
    private readonly Func<T> readValueFunc;
    private readonly Action<int> writeCountAction;
    private readonly Action<T> writeValueAction;

    public static PlyListProperty<T> CreateDummy(string name)
    {
        return new PlyListProperty<T>(name, null, null, null, null, null, null);
    }

    internal PlyListProperty(string name, string countType, string valueType, Func<int> readCountFunc, Func<T> readValueFunc, Action<int> writeCountAction, Action<T> writeValueAction) : base(name)
    {
        this.CountType = countType;
        this.ValueType = valueType;
        this.readCountFunc = readCountFunc;
        this.readValueFunc = readValueFunc;
        this.writeCountAction = writeCountAction;
        this.writeValueAction = writeValueAction;
    }

    internal override void ReadValue()
    {
        Count = readCountFunc.Invoke();
        if (Count < 0)
        {
            throw new Exception("Invalid list count: " + Count);
        }
        // For example, a count of 40 with an empty Buffer resizes to 16 at i = 0, to 32 at i = 16
        // and to 40 at i = 32. The grown Buffer is kept for later items.
        for (var i = 0; i < Count; i++)
        {
            if (i >= Buffer.Length)
            {
                // Grow with the values actually read instead of trusting the declared count up front.
                Array.Resize(ref Buffer, (int)Math.Min(Count, Math.Max(16L, 2L * Buffer.Length)));
            }
            Buffer[i] = readValueFunc.Invoke();
        }
    }

    internal override void WriteValue()
    {
        writeCountAction.Invoke(Count);
        // Writes exactly Count values, so the caller must first make Buffer hold at least Count
        // entries.
        for (var i = 0; i < Count; i++)
        {
            writeValueAction.Invoke(Buffer[i]);
        }
    }

    internal override void AddHeader(List<string> headerLines)
    {
        headerLines.Add($"property list {CountType} {ValueType} {Name}");
    }
}
