using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// The pixels of one band in one block, addressed by band pixel indices (Start is the block's first
/// pixel). Holds a reference to the block until disposed; pixels set through it mark the block
/// edited, and RequestWriteOnDispose asks the band data to write the block once it is released.
/// </summary>
public sealed class BlockPixels<TPixelType> : IBlockPixels, IPixels<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    readonly RasterBlock<TPixelType> block;
    readonly PinnedSpan2D<TPixelType> span;
    public readonly Index2 Start;
    public RasterInformation Info { get; }
    public NoDataInfo<TPixelType> NoDataInfo { get; }

    public bool HasNoData => NoDataInfo.HasNoDataValue;
    RasterBlockFlags addFlags;
    bool disposed;

    public BlockPixels(RasterBlock<TPixelType> block, int dataBandIndex, Index2 start, RasterInformation info, NoDataInfo<TPixelType> noDataInfo)
    {
        this.block = block;
        span = block.GetBlockSpan(dataBandIndex);
        Start = start;
        Info = info;
        NoDataInfo = noDataInfo;
    }

    public void Dispose()
    {
        if (disposed)
            return;
        disposed = true;
        block.FinishedWithSpan(addFlags);
    }

    public IndexExtent GetIndexExtent() => new IndexExtent(Start.X, Start.Y, Start.X + span.Size.X - 1, Start.Y + span.Size.Y - 1);

    IndexExtent toBlock(in IndexExtent indexExtent) =>
        new IndexExtent(indexExtent.Start.X - Start.X, indexExtent.Start.Y - Start.Y, indexExtent.End.X - Start.X, indexExtent.End.Y - Start.Y);

    public void RequestWriteOnDispose(bool request)
    {
        if (request)
            addFlags |= RasterBlockFlags.WriteRequest;
        else
            addFlags &= ~RasterBlockFlags.WriteRequest;
    }

    public void RequestWriteOnDispose() => RequestWriteOnDispose(true);

    /// <summary>
    /// The block's pixels, indexed from the block's first pixel; forWriting marks the block edited.
    /// </summary>
    public PinnedSpan2D<TPixelType> GetSpan(bool forWriting = false)
    {
        if (forWriting)
            addFlags |= RasterBlockFlags.PixelSet;
        return span;
    }

    public void ComputeStats(in IndexExtent indexExtent, out SimpleStats stats)
    {
        var rel = toBlock(in indexExtent);
        span.ComputeStats(in rel, NoDataInfo, out stats);
    }

    // indices

    public Index2 GetSize() => span.Size;
    public bool IsValidIndex(int x, int y) => span.IsValidIndex(x - Start.X, y - Start.Y);
    public bool IsValidIndex(Index2 index) => IsValidIndex(index.X, index.Y);
    public void CheckIndex(int x, int y) => span.CheckIndex(x - Start.X, y - Start.Y);
    public void CheckIndex(Index2 index) => CheckIndex(index.X, index.Y);
    public void CheckIndexRange(in IndexExtent indexExtent) => span.CheckIndexRange(toBlock(in indexExtent));

    // values

    public TPixelType this[int x, int y] {
        get => GetValue(x, y);
        set => SetValue(x, y, value);
    }

    public TPixelType this[Index2 index] {
        get => GetValue(index);
        set => SetValue(index, value);
    }

    public TPixelType GetValue(int x, int y) => span.GetValue(x - Start.X, y - Start.Y);
    public TPixelType GetValue(Index2 index) => GetValue(index.X, index.Y);
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public TPixelType GetValueUnsafe(int x, int y) => span.GetValueUnsafe(x - Start.X, y - Start.Y);
    public TPixelType GetValueUnsafe(Index2 index) => GetValueUnsafe(index.X, index.Y);

    public ref TPixelType GetRefValue(int x, int y)
    {
        addFlags |= RasterBlockFlags.PixelSet;
        return ref span.GetRefValue(x - Start.X, y - Start.Y);
    }

    public ref TPixelType GetRefValue(Index2 index) => ref GetRefValue(index.X, index.Y);

    public ref TPixelType GetRefValueUnsafe(int x, int y)
    {
        addFlags |= RasterBlockFlags.PixelSet;
        return ref span.GetRefValueUnsafe(x - Start.X, y - Start.Y);
    }

    public ref TPixelType GetRefValueUnsafe(Index2 index) => ref GetRefValueUnsafe(index.X, index.Y);

    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValue(int x, int y) => ref GetRefValue(x, y);
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValue(Index2 index) => ref GetRefValue(index);
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValueUnsafe(int x, int y) => ref GetRefValueUnsafe(x, y);
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValueUnsafe(Index2 index) => ref GetRefValueUnsafe(index);

    public bool TryGetValue(int x, int y, out TPixelType value) => span.TryGetValue(x - Start.X, y - Start.Y, out value);
    public bool TryGetValue(Index2 index, out TPixelType value) => TryGetValue(index.X, index.Y, out value);

    public void SetValue(int x, int y, TPixelType value)
    {
        span.SetValue(x - Start.X, y - Start.Y, value);
        addFlags |= RasterBlockFlags.PixelSet;
    }

    public void SetValue(Index2 index, TPixelType value) => SetValue(index.X, index.Y, value);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetValueUnsafe(int x, int y, TPixelType value)
    {
        span.SetValueUnsafe(x - Start.X, y - Start.Y, value);
        addFlags |= RasterBlockFlags.PixelSet;
    }

    public void SetValueUnsafe(Index2 index, TPixelType value) => SetValueUnsafe(index.X, index.Y, value);

    public void SetRange(in IndexExtent indexExtent, TPixelType value)
    {
        span.SetRange(toBlock(in indexExtent), value);
        addFlags |= RasterBlockFlags.PixelSet;
    }

    public void SetRangeUnsafe(in IndexExtent indexExtent, TPixelType value)
    {
        span.SetRangeUnsafe(toBlock(in indexExtent), value);
        addFlags |= RasterBlockFlags.PixelSet;
    }

    public void SetRangeDouble(in IndexExtent indexExtent, double val) => SetRange(in indexExtent, Generic.FromDouble<TPixelType>(val));
    public void SetRangeDoubleUnsafe(in IndexExtent indexExtent, double val) => SetRangeUnsafe(in indexExtent, Generic.FromDouble<TPixelType>(val));

    // typed getters and setters

    public byte GetByte(int x, int y) => Generic.ToByte(GetValue(x, y));
    public byte GetByte(Index2 index) => Generic.ToByte(GetValue(index));
    public int GetInt(int x, int y) => Generic.ToInt(GetValue(x, y));
    public int GetInt(Index2 index) => Generic.ToInt(GetValue(index));
    public float GetFloat(int x, int y) => Generic.ToFloat(GetValue(x, y));
    public float GetFloat(Index2 index) => Generic.ToFloat(GetValue(index));
    public double GetDouble(int x, int y) => Generic.ToDouble(GetValue(x, y));
    public double GetDouble(Index2 index) => Generic.ToDouble(GetValue(index));

    public byte GetByteUnsafe(int x, int y) => Generic.ToByte(GetValueUnsafe(x, y));
    public byte GetByteUnsafe(Index2 index) => Generic.ToByte(GetValueUnsafe(index));
    public int GetIntUnsafe(int x, int y) => Generic.ToInt(GetValueUnsafe(x, y));
    public int GetIntUnsafe(Index2 index) => Generic.ToInt(GetValueUnsafe(index));
    public float GetFloatUnsafe(int x, int y) => Generic.ToFloat(GetValueUnsafe(x, y));
    public float GetFloatUnsafe(Index2 index) => Generic.ToFloat(GetValueUnsafe(index));
    public double GetDoubleUnsafe(int x, int y) => Generic.ToDouble(GetValueUnsafe(x, y));
    public double GetDoubleUnsafe(Index2 index) => Generic.ToDouble(GetValueUnsafe(index));

    public void SetByte(int x, int y, byte val) => SetValue(x, y, Generic.FromByte<TPixelType>(val));
    public void SetByte(Index2 index, byte val) => SetValue(index, Generic.FromByte<TPixelType>(val));
    public void SetInt(int x, int y, int val) => SetValue(x, y, Generic.FromInt<TPixelType>(val));
    public void SetInt(Index2 index, int val) => SetValue(index, Generic.FromInt<TPixelType>(val));
    public void SetFloat(int x, int y, float val) => SetValue(x, y, Generic.FromFloat<TPixelType>(val));
    public void SetFloat(Index2 index, float val) => SetValue(index, Generic.FromFloat<TPixelType>(val));
    public void SetDouble(int x, int y, double val) => SetValue(x, y, Generic.FromDouble<TPixelType>(val));
    public void SetDouble(Index2 index, double val) => SetValue(index, Generic.FromDouble<TPixelType>(val));

    public void SetByteUnsafe(int x, int y, byte val) => SetValueUnsafe(x, y, Generic.FromByte<TPixelType>(val));
    public void SetByteUnsafe(Index2 index, byte val) => SetValueUnsafe(index, Generic.FromByte<TPixelType>(val));
    public void SetIntUnsafe(int x, int y, int val) => SetValueUnsafe(x, y, Generic.FromInt<TPixelType>(val));
    public void SetIntUnsafe(Index2 index, int val) => SetValueUnsafe(index, Generic.FromInt<TPixelType>(val));
    public void SetFloatUnsafe(int x, int y, float val) => SetValueUnsafe(x, y, Generic.FromFloat<TPixelType>(val));
    public void SetFloatUnsafe(Index2 index, float val) => SetValueUnsafe(index, Generic.FromFloat<TPixelType>(val));
    public void SetDoubleUnsafe(int x, int y, double val) => SetValueUnsafe(x, y, Generic.FromDouble<TPixelType>(val));
    public void SetDoubleUnsafe(Index2 index, double val) => SetValueUnsafe(index, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Clamps val to the pixel type's range before writing.
    /// </summary>
    public void SetDoubleClamped(int x, int y, double val) => SetValue(x, y, Generic.FromDoubleClamped(val, NoDataInfo));
    public void SetDoubleClamped(Index2 index, double val) => SetDoubleClamped(index.X, index.Y, val);

    public bool TryGetByte(int x, int y, out byte value) { var ok = TryGetValue(x, y, out var v); value = Generic.ToByte(v); return ok; }
    public bool TryGetByte(Index2 index, out byte value) => TryGetByte(index.X, index.Y, out value);
    public bool TryGetInt(int x, int y, out int value) { var ok = TryGetValue(x, y, out var v); value = Generic.ToInt(v); return ok; }
    public bool TryGetInt(Index2 index, out int value) => TryGetInt(index.X, index.Y, out value);
    public bool TryGetFloat(int x, int y, out float value) { var ok = TryGetValue(x, y, out var v); value = Generic.ToFloat(v); return ok; }
    public bool TryGetFloat(Index2 index, out float value) => TryGetFloat(index.X, index.Y, out value);
    public bool TryGetDouble(int x, int y, out double value) { var ok = TryGetValue(x, y, out var v); value = Generic.ToDouble(v); return ok; }
    public bool TryGetDouble(Index2 index, out double value) => TryGetDouble(index.X, index.Y, out value);

    // no-data

    public bool IsValidValue(int x, int y) => Generic.IsValid(GetValue(x, y), NoDataInfo);
    public bool IsValidValue(Index2 index) => IsValidValue(index.X, index.Y);
    public bool IsValidValueUnsafe(int x, int y) => Generic.IsValid(GetValueUnsafe(x, y), NoDataInfo);
    public bool IsValidValueUnsafe(Index2 index) => IsValidValueUnsafe(index.X, index.Y);

    public void SetToNoData(int x, int y) => SetValue(x, y, NoDataInfo.NoDataValue);
    public void SetToNoData(Index2 index) => SetValue(index, NoDataInfo.NoDataValue);
    public void SetToNoDataUnsafe(int x, int y) => SetValueUnsafe(x, y, NoDataInfo.NoDataValue);
    public void SetToNoDataUnsafe(Index2 index) => SetValueUnsafe(index, NoDataInfo.NoDataValue);

    public bool TryGetValidValue(int x, int y, out TPixelType val)
    {
        val = GetValue(x, y);
        return Generic.IsValid(val, NoDataInfo);
    }

    public bool TryGetValidValue(Index2 index, out TPixelType val) => TryGetValidValue(index.X, index.Y, out val);

    public bool TryGetValidValueUnsafe(int x, int y, out TPixelType val)
    {
        val = GetValueUnsafe(x, y);
        return Generic.IsValid(val, NoDataInfo);
    }

    public bool TryGetValidValueUnsafe(Index2 index, out TPixelType val) => TryGetValidValueUnsafe(index.X, index.Y, out val);

    public bool TryGetValidByte(int x, int y, out byte val) { var ok = TryGetValidValue(x, y, out var v); val = Generic.ToByte(v); return ok; }
    public bool TryGetValidByte(Index2 index, out byte val) => TryGetValidByte(index.X, index.Y, out val);
    public bool TryGetValidInt(int x, int y, out int val) { var ok = TryGetValidValue(x, y, out var v); val = Generic.ToInt(v); return ok; }
    public bool TryGetValidInt(Index2 index, out int val) => TryGetValidInt(index.X, index.Y, out val);
    public bool TryGetValidFloat(int x, int y, out float val) { var ok = TryGetValidValue(x, y, out var v); val = Generic.ToFloat(v); return ok; }
    public bool TryGetValidFloat(Index2 index, out float val) => TryGetValidFloat(index.X, index.Y, out val);
    public bool TryGetValidDouble(int x, int y, out double val) { var ok = TryGetValidValue(x, y, out var v); val = Generic.ToDouble(v); return ok; }
    public bool TryGetValidDouble(Index2 index, out double val) => TryGetValidDouble(index.X, index.Y, out val);

    public bool TryGetValidByteUnsafe(int x, int y, out byte val) { var ok = TryGetValidValueUnsafe(x, y, out var v); val = Generic.ToByte(v); return ok; }
    public bool TryGetValidByteUnsafe(Index2 index, out byte val) => TryGetValidByteUnsafe(index.X, index.Y, out val);
    public bool TryGetValidIntUnsafe(int x, int y, out int val) { var ok = TryGetValidValueUnsafe(x, y, out var v); val = Generic.ToInt(v); return ok; }
    public bool TryGetValidIntUnsafe(Index2 index, out int val) => TryGetValidIntUnsafe(index.X, index.Y, out val);
    public bool TryGetValidFloatUnsafe(int x, int y, out float val) { var ok = TryGetValidValueUnsafe(x, y, out var v); val = Generic.ToFloat(v); return ok; }
    public bool TryGetValidFloatUnsafe(Index2 index, out float val) => TryGetValidFloatUnsafe(index.X, index.Y, out val);
    public bool TryGetValidDoubleUnsafe(int x, int y, out double val) { var ok = TryGetValidValueUnsafe(x, y, out var v); val = Generic.ToDouble(v); return ok; }
    public bool TryGetValidDoubleUnsafe(Index2 index, out double val) => TryGetValidDoubleUnsafe(index.X, index.Y, out val);
}
