/*
 * Gives typed read and write access to the pixels of one raster band whose storage is held by a
 * struct of type TBandData, and adds conversions and small resampling routines on top. Every pixel
 * access first passes a reference to the shared cachedBlock field, together with the index, to
 * bandData.CheckCachedBlock, then reads or writes through cache.span using the index as that call
 * left it. Writes also set the cache's editedFlag. The float, double and valid-value helpers all
 * go through those core accessors, and the bilinear, bicubic, nearest-neighbour and neighbourhood
 * min/max routines read through GetDoubleUnsafe after their own bounds tests. Dispose hands the
 * current block and any cached blocks back to bandData.ReleaseBlock, each with its edit flag.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// TBandData is constrained to a struct and stored in a field, so calls on it go to that field
/// directly rather than through a boxed interface reference.
/// </summary>
public sealed class RasterBandPixels<TPixelType, TBandData>
    : IRasterBandPixels<TPixelType>,
    ISpan2D<TPixelType>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
    where TBandData : struct, IRasterBandData<TPixelType>
{
    /// <summary>
    /// bandData is a mutable struct whose methods are called on the field. If the field were
    /// readonly, each call would run on a defensive copy, and any state the struct changed during
    /// CheckCachedBlock or ReleaseBlock would be lost when the call returned.
    /// </summary>
    private TBandData bandData; // Must not be readonly
    /// <summary>
    /// Holds the block currently mapped for pixel access, set up by InitCachedBlock in the
    /// constructor. Every accessor takes a ref to this field so CheckCachedBlock can update it in
    /// place, and Dispose clears it.
    /// </summary>
    private CachedBlock<TPixelType> cachedBlock;

    /// <summary>
    /// Band metadata. It supplies the nodata value used in validity tests and resampling, the width
    /// and height limits of the resampling methods, and the bounds used by the clamped conversion
    /// and GetBicubic.
    /// </summary>
    public readonly RasterDataInfo<TPixelType> Info;
    /// <summary>
    /// Copied once from info.Size; IsValidIndex, CheckIndex and CheckIndexRange compare coordinates
    /// against this field.
    /// </summary>
    public readonly Index2 Size;

    public RasterBandPixels(TBandData bandData,
        int dataBandIndex, RasterDataInfo<TPixelType> info)
    {
        this.bandData = bandData;
        // dataBandIndex is used only here, to pick the band the cache is initialised for; it is
        // not kept afterwards.
        cachedBlock = bandData.InitCachedBlock(dataBandIndex);
        Info = info;
        Size = info.Size;
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    /// <inheritdoc cref="SetValue(int, int, TPixelType)"/>
    public unsafe TPixelType this[int x, int y]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get
        {
            // The coordinates are packed into an Index2 local because CheckCachedBlock takes the
            // index by ref.
            Index2 index = new(x, y);

            // A ref local points at the field itself, not a copy, so whatever CheckCachedBlock
            // changes in the cache is still there on the next access.
            ref CachedBlock<TPixelType> cache = ref cachedBlock;
            // The index is passed by ref and the span is then indexed with whatever value the call
            // leaves in it, so the index used on the span can differ from the (x, y) the caller
            // gave.
            bandData.CheckCachedBlock(ref cache, ref index);
            return cache.span[index];
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set
        {
            Index2 index = new(x, y);

            ref CachedBlock<TPixelType> cache = ref cachedBlock;
            bandData.CheckCachedBlock(ref cache, ref index);
            cache.span[index] = value;
            // The flag is set after CheckCachedBlock and the write, so it is recorded on the cache
            // as that call left it; Dispose passes this flag on to ReleaseBlock.
            cache.editedFlag = RasterBlockFlags.PixelSet;
        }
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    /// <inheritdoc cref="SetValue(int, int, TPixelType)"/>
    public TPixelType this[Index2 index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get
        {
            // Here index is the accessor's own copy of the argument, so a rewrite by
            // CheckCachedBlock never reaches the caller's value.
            ref CachedBlock<TPixelType> cache = ref cachedBlock;
            bandData.CheckCachedBlock(ref cache, ref index);
            return cache.span[index];
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set
        {
            ref CachedBlock<TPixelType> cache = ref cachedBlock;
            bandData.CheckCachedBlock(ref cache, ref index);
            cache.span[index] = value;
            // Every setter in this class ends this way, so any write path, checked or unchecked,
            // marks the cached block as edited.
            cache.editedFlag = RasterBlockFlags.PixelSet;
        }
    }

    /// <summary>Reads the value of specific data pixel</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <returns>Value of specific pixel</returns>
    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValue(int x, int y)
    {
        // Does the same cache lookup as the indexer, but reads through span.GetValue instead of
        // the span indexer.
        Index2 index = new(x, y);

        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.GetValue(index);
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValue(Index2 index)
    {
        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.GetValue(index);
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValueUnsafe(int x, int y)
    {
        // Differs from GetValue only in calling span.GetValueUnsafe; CheckCachedBlock still runs
        // first with the same index handling.
        Index2 index = new(x, y);

        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.GetValueUnsafe(index);
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValueUnsafe(Index2 index)
    {
        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.GetValueUnsafe(index);
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(int x, int y, out TPixelType value)
    {
        // The result comes from span.TryGetValue after the cache lookup, and value is whatever
        // that call writes out.
        Index2 index = new(x, y);

        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.TryGetValue(index, out value);
    }

    /// <inheritdoc cref="GetValue(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(Index2 index, out TPixelType value)
    {
        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        return cache.span.TryGetValue(index, out value);
    }

    /// <summary>Sets value of specific data pixel</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="value">Data pixel value to set</param>
    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(int x, int y, TPixelType value)
    {
        // The order matters: the cache lookup, then the write through span.SetValue, then the
        // edited flag.
        Index2 index = new(x, y);

        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        cache.span.SetValue(index, value);
        cache.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <inheritdoc cref="SetValue(int, int, TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(Index2 index, TPixelType value)
    {
        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        cache.span.SetValue(index, value);
        cache.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <inheritdoc cref="SetValue(int, int, TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(int x, int y, TPixelType value)
    {
        // Differs from SetValue only in writing through span.SetValueUnsafe; the flag is still
        // set.
        Index2 index = new(x, y);

        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        cache.span.SetValueUnsafe(index, value);
        cache.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <inheritdoc cref="SetValue(int, int, TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(Index2 index, TPixelType value)
    {
        ref CachedBlock<TPixelType> cache = ref cachedBlock;
        bandData.CheckCachedBlock(ref cache, ref index);
        cache.span.SetValueUnsafe(index, value);
        cache.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <summary>Gets float value from data pixel</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <returns>Float value of specific pixel</returns>
    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloat(int x, int y)
        => Generic.ToFloat(GetValue(x, y));

    /// <inheritdoc cref="GetFloat(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloat(Index2 index)
        => Generic.ToFloat(GetValue(index));

    /// <summary>Gets double value from data pixel</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <returns>Double value of specific pixel</returns>
    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDouble(int x, int y)
        => Generic.ToDouble(GetValue(x, y));

    /// <inheritdoc cref="GetDouble(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDouble(Index2 index)
        => Generic.ToDouble(GetValue(index));

    /// <inheritdoc cref="GetFloat(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloatUnsafe(int x, int y)
        => Generic.ToFloat(GetValueUnsafe(x, y));

    /// <inheritdoc cref="GetFloat(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloatUnsafe(Index2 index)
        => Generic.ToFloat(GetValueUnsafe(index));

    /// <inheritdoc cref="GetDouble(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDoubleUnsafe(int x, int y)
        => Generic.ToDouble(GetValueUnsafe(x, y));

    /// <inheritdoc cref="GetDouble(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDoubleUnsafe(Index2 index)
        => Generic.ToDouble(GetValueUnsafe(index));

    /// <summary>Tries to get valid (not equal to NoDataValue) data pixel value</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="val">Valid returned value</param>
    /// <returns>If value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValue(int x, int y, out TPixelType val)
        => TryGetValidValue(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidValue(int, int, out TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValue(Index2 index, out TPixelType val)
        => TryGetValue(index, out val) && Generic.IsValid(val, Info);

    /// <inheritdoc cref="TryGetValidValue(int, int, out TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValueUnsafe(int x, int y, out TPixelType val)
        => TryGetValidValueUnsafe(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidValue(int, int, out TPixelType)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValueUnsafe(Index2 index, out TPixelType val)
    {
        // val is assigned before the validity test, so on a false return it still holds the raw
        // pixel. The float and double variants zero it instead.
        val = GetValueUnsafe(index);
        return Generic.IsValid(val, Info);
    }

    /// <summary>Tries to get valid (not equal to NoDataValue) data pixel value as float</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="val">Valid returned value</param>
    /// <returns>If value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloat(int x, int y, out float val)
        => TryGetValidFloat(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidFloat(int, int, out float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloat(Index2 index, out float val)
    {
        // Because of the &&, IsValid runs only when TryGetValue succeeded, so it is never
        // evaluated on a value that failed the lookup.
        if (TryGetValue(index, out var value) && Generic.IsValid(value, Info))
        {
            val = Generic.ToFloat(value);
            return true;
        }
        // On failure val is 0f, which is also an ordinary pixel value, so callers must test the
        // returned bool rather than the value.
        val = 0f;
        return false;
    }

    /// <summary>Tries to get valid (not equal to NoDataValue) data pixel value as double</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="val">Valid returned value</param>
    /// <returns>If value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDouble(int x, int y, out double val)
        => TryGetValidDouble(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidDouble(int, int, out double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDouble(Index2 index, out double val)
    {
        if (TryGetValue(index, out var value) && Generic.IsValid(value, Info))
        {
            val = Generic.ToDouble(value);
            return true;
        }
        // Same convention as the float version: 0d on failure, and only the bool tells it apart
        // from a real zero.
        val = 0d;
        return false;
    }

    /// <inheritdoc cref="TryGetValidFloat(int, int, out float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloatUnsafe(int x, int y, out float val)
        => TryGetValidFloatUnsafe(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidFloat(int, int, out float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloatUnsafe(Index2 index, out float val)
    {
        // Skips TryGetValue and reads through GetValueUnsafe, so the nodata test alone decides the
        // result.
        var value = GetValueUnsafe(index);
        if (Generic.IsValid(value, Info))
        {
            val = Generic.ToFloat(value);
            return true;
        }
        val = 0f;
        return false;
    }

    /// <inheritdoc cref="TryGetValidDouble(int, int, out double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDoubleUnsafe(int x, int y, out double val)
        => TryGetValidDoubleUnsafe(new Index2(x, y), out val);

    /// <inheritdoc cref="TryGetValidDouble(int, int, out double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDoubleUnsafe(Index2 index, out double val)
    {
        // Mirrors TryGetValidFloatUnsafe, with a double conversion and a 0d fallback.
        var value = GetValueUnsafe(index);
        if (Generic.IsValid(value, Info))
        {
            val = Generic.ToDouble(value);
            return true;
        }
        val = 0d;
        return false;
    }

    /// <summary>Sets specific data pixel's value as float</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <param name="val">Data pixel value to set</param>
    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloat(int x, int y, float val)
        => SetValue(x, y, Generic.FromFloat<TPixelType>(val));

    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloat(Index2 index, float val)
        => SetValue(index, Generic.FromFloat<TPixelType>(val));

    /// <exception cref="IndexOutOfRangeException">Iindex out of range of band data</exception>
    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDouble(int x, int y, double val)
        => SetValue(x, y, Generic.FromDouble<TPixelType>(val));

    /// <inheritdoc cref="SetDouble(int, int, double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDouble(Index2 index, double val)
        => SetValue(index, Generic.FromDouble<TPixelType>(val));

    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloatUnsafe(int x, int y, float val)
        => SetValueUnsafe(x, y, Generic.FromFloat<TPixelType>(val));

    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloatUnsafe(Index2 index, float val)
        => SetValueUnsafe(index, Generic.FromFloat<TPixelType>(val));

    /// <inheritdoc cref="SetDouble(int, int, double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleUnsafe(int x, int y, double val)
        => SetValueUnsafe(x, y, Generic.FromDouble<TPixelType>(val));

    /// <inheritdoc cref="SetDouble(int, int, double)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleUnsafe(Index2 index, double val)
        => SetValueUnsafe(index, Generic.FromDouble<TPixelType>(val));

    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleClamped(int x, int y, double val)
        => SetValue(x, y, Generic.FromDoubleClamped<TPixelType>(val, Info));

    /// <inheritdoc cref="SetFloat(int, int, float)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleClamped(Index2 index, double val)
        => SetValue(index, Generic.FromDoubleClamped<TPixelType>(val, Info));

    /// <summary>Checks if the index is valid</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <returns>If the index is valid to index these pixels</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(int x, int y)
        => (uint)x < (uint)Size.X && (uint)y < (uint)Size.Y;

    /// <summary>
    /// Casting to uint turns any negative coordinate into a value of at least 2^31, so a single
    /// comparison per axis rejects both negative and too-large indexes. For example, X = -1 becomes
    /// 4294967295, which fails against any Size.X.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(Index2 index)
        => (uint)index.X < (uint)Size.X && (uint)index.Y < (uint)Size.Y;

    /// <summary>Checks if the index is valid and throws an <see cref="IndexOutOfRangeException"/> if it's not</summary>
    /// <param name="x">X coordinate</param>
    /// <param name="y">Y coordinate</param>
    /// <exception cref="IndexOutOfRangeException"></exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(int x, int y)
    {
        // Uses the same uint trick inverted, so a negative coordinate also lands in the throwing
        // branch.
        if ((uint)x >= (uint)Size.X || (uint)y >= (uint)Size.Y)
            ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <inheritdoc cref="CheckIndex(int, int)"/>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(Index2 index)
    {
        if ((uint)index.X >= (uint)Size.X || (uint)index.Y >= (uint)Size.Y)
            ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// Treats End as inclusive: with Size.X = 100, End.X = 99 passes and End.X = 100 throws. Only
    /// the lower bounds of Start and the upper bounds of End are tested; Start is not compared with
    /// End.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(in IndexExtent indexExtent)
    {
        if (indexExtent.Start.X < 0
            || indexExtent.End.X >= Size.X
            || indexExtent.Start.Y < 0
            || indexExtent.End.Y >= Size.Y)
            ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// Returns DoubleNoDataValue for out-of-range coordinates instead of throwing, so callers
    /// cannot tell an off-image read from a stored nodata pixel.
    /// </summary>
    public double GetDoubleSafe(int x, int y)
    {
        if (IsValidIndex(x, y))
            return GetDoubleUnsafe(x, y);
        return Info.DoubleNoDataValue;
    }

    /// <summary>Bilinear resampling</summary>
    /// <param name="X">X coordinate</param>
    /// <param name="Y">Y coordinate</param>
    public double GetBilinear(double X, double Y)
    {
        var thisDataInfo = Info;

        // Adding 1 before the int cast makes x_0 equal to floor(X) + 1 for any X above -1, since
        // the cast truncates toward zero. For X = 2.3, x_0 = 3, and the 2x2 window covers columns
        // x_0 - 1 = 2 and x_0 = 3.
        int x_0 = (int)(X + 1);
        int y_0 = (int)(Y + 1);
        // x_1 is the weight of column x_0 - 1 and x0 the weight of column x_0. For X = 2.3, x_1 =
        // 0.7 and x0 = 0.3, so the nearer column 2 counts more. At an integer X = 2.0, column 2
        // gets weight 1 and column 3 gets 0.
        double x_1 = x_0 - X;
        double y_1 = y_0 - Y;
        double x0 = 1 - x_1;
        double y0 = 1 - y_1;
        double newVal = 0;
        double divider = 0;
        double data, temp;
        double noDataVal = thisDataInfo.DoubleNoDataValue;

        // The window may hang one pixel off the image; x_0 == 0 or x_0 == Width is still accepted,
        // and the per-pixel tests below drop the missing neighbours.
        if (x_0 > thisDataInfo.Width || y_0 > thisDataInfo.Height || x_0 < 0 || y_0 < 0)
            return noDataVal;
        // Upper-left neighbour (x_0 - 1, y_0 - 1), weighted x_1 * y_1. For X = 2.3 and Y = 4.6 the
        // four weights are 0.28, 0.12, 0.42 and 0.18, summing to 1.
        if (x_0 > 0 && y_0 > 0)
        {
            data = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
            // Nodata neighbours add neither value nor weight, so the result is a weighted average
            // over the valid neighbours only, renormalised by divider at the end.
            if (data != noDataVal)
            {
                temp = x_1 * y_1;
                newVal += temp * data;
                divider += temp;
            }
        }
        // Upper-right neighbour, skipped when x_0 == Width, that is when the window sticks out
        // past the right edge.
        if (x_0 < thisDataInfo.Width && y_0 > 0)
        {
            data = GetDoubleUnsafe(x_0, y_0 - 1);
            if (data != noDataVal)
            {
                temp = x0 * y_1;
                newVal += temp * data;
                divider += temp;
            }
        }
        // Lower-left neighbour, skipped when x_0 == 0 or y_0 == Height.
        if (x_0 > 0 && y_0 < thisDataInfo.Height)
        {
            data = GetDoubleUnsafe(x_0 - 1, y_0);
            if (data != noDataVal)
            {
                temp = x_1 * y0;
                newVal += temp * data;
                divider += temp;
            }
        }
        // Lower-right neighbour, present only when the window lies fully inside the image on the
        // right and bottom.
        if (x_0 < thisDataInfo.Width && y_0 < thisDataInfo.Height)
        {
            data = GetDoubleUnsafe(x_0, y_0);
            if (data != noDataVal)
            {
                temp = x0 * y0;
                newVal += temp * data;
                divider += temp;
            }
        }

        // divider is the sum of the weights that were actually used. Past the right edge, with X =
        // Width - 0.7, only the left column remains with weight 0.7, so its value is returned;
        // with X = Width - 0.4 the weight is 0.4, which is at most 0.49, so nodata is returned.
        if (divider <= 0.49)
            return noDataVal;
        else
            return newVal / divider;
    }

    /// <summary>
    /// Same computation as the other GetBilinear overload, with the caller choosing the minimum
    /// weight sum. GetBicubic passes 0, so any valid neighbour with positive weight yields a value.
    /// </summary>
    public double GetBilinear(double X, double Y, double thresh)
    {
        var thisDataInfo = Info;

        int x_0 = (int)(X + 1);
        int y_0 = (int)(Y + 1);
        double x_1 = x_0 - X;
        double y_1 = y_0 - Y;
        double x0 = 1 - x_1;
        double y0 = 1 - y_1;
        double newVal = 0;
        double divider = 0;
        double data, temp;
        double noDataVal = thisDataInfo.DoubleNoDataValue;

        if (x_0 > thisDataInfo.Width || y_0 > thisDataInfo.Height || x_0 < 0 || y_0 < 0)
            return noDataVal;
        if (x_0 > 0 && y_0 > 0)
        {
            data = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
            if (data != noDataVal)
            {
                temp = x_1 * y_1;
                newVal += temp * data;
                divider += temp;
            }
        }
        if (x_0 < thisDataInfo.Width && y_0 > 0)
        {
            data = GetDoubleUnsafe(x_0, y_0 - 1);
            if (data != noDataVal)
            {
                temp = x0 * y_1;
                newVal += temp * data;
                divider += temp;
            }
        }
        if (x_0 > 0 && y_0 < thisDataInfo.Height)
        {
            data = GetDoubleUnsafe(x_0 - 1, y_0);
            if (data != noDataVal)
            {
                temp = x_1 * y0;
                newVal += temp * data;
                divider += temp;
            }
        }
        if (x_0 < thisDataInfo.Width && y_0 < thisDataInfo.Height)
        {
            data = GetDoubleUnsafe(x_0, y_0);
            if (data != noDataVal)
            {
                temp = x0 * y0;
                newVal += temp * data;
                divider += temp;
            }
        }

        // A weight sum equal to thresh still gives nodata, because the comparison includes
        // equality.
        if (divider <= thresh)
            return noDataVal;
        else
            return newVal / divider;
    }

    /// <summary>
    /// Scans the same 2x2 window as GetBilinear, using the same x_0 and y_0 derivation. Off-image
    /// neighbours are skipped, but a nodata neighbour inside the image makes the whole result
    /// nodata rather than being ignored.
    /// </summary>
    public double GetMaxInNeigh(double X, double Y)
    {
        var thisDataInfo = Info;

        int x_0 = (int)(X + 1), y_0 = (int)(Y + 1);
        if (x_0 > thisDataInfo.Width || y_0 > thisDataInfo.Height || x_0 < 0 || y_0 < 0)
            return thisDataInfo.DoubleNoDataValue;

        // Starting from the most negative finite double means the first valid neighbour always
        // replaces it.
        double maxVal = double.MinValue, temp;
        if (x_0 > 0 && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
            // Returns as soon as a nodata neighbour is read, so neighbours later in the window are
            // not visited.
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp > maxVal) maxVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 < thisDataInfo.Width && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0, y_0 - 1);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp > maxVal) maxVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 > 0 && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp > maxVal) maxVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 < thisDataInfo.Width && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0, y_0);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp > maxVal) maxVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        return maxVal;
    }

    /// <summary>
    /// Mirror of GetMaxInNeigh: same window, same skipping of off-image neighbours, and the same
    /// all-or-nothing nodata rule, but tracking the minimum, starting from double.MaxValue.
    /// </summary>
    public double GetMinInNeigh(double X, double Y)
    {
        var thisDataInfo = Info;

        int x_0 = (int)(X + 1), y_0 = (int)(Y + 1);
        if (x_0 > thisDataInfo.Width || y_0 > thisDataInfo.Height || x_0 < 0 || y_0 < 0)
            return thisDataInfo.DoubleNoDataValue;

        double minVal = double.MaxValue, temp;
        if (x_0 > 0 && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp < minVal) minVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 < thisDataInfo.Width && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0, y_0 - 1);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp < minVal) minVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 > 0 && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp < minVal) minVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        if (x_0 < thisDataInfo.Width && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0, y_0);
            if (temp != thisDataInfo.DoubleNoDataValue)
            {
                if (temp < minVal) minVal = temp;
            }
            else
                return thisDataInfo.DoubleNoDataValue;
        }
        return minVal;
    }

    /// <summary>
    /// Cubic interpolation over a 4x4 window. It first interpolates each of the four rows along X
    /// at fraction x, then runs the same cubic along Y through the four row results at fraction y.
    /// Whenever the window does not fit, or nodata is involved, it falls back to GetBilinear with
    /// threshold 0.
    /// </summary>
    public double GetBicubic(double X, double Y)
    {
        var thisDataInfo = Info;

        int x_0, y_0;
        double noDataVal = thisDataInfo.DoubleNoDataValue;

        // Unlike the bilinear methods there is no +1 here; x_0 is the truncated X, and x = X - x_0
        // is its fraction.
        x_0 = (int)(X);
        y_0 = (int)(Y);
        // The window spans columns x_0 - 1 to x_0 + 2, so x_0 must lie in 1..Width - 3. With Width
        // = 10, x_0 may be 1..7, which reads columns 0..9. The same holds for rows.
        if (x_0 < 1 || x_0 > thisDataInfo.Width - 3
            || y_0 < 1 || y_0 > thisDataInfo.Height - 3)
        {
            // The fallback is given the original fractional coordinates, so it interpolates at
            // the requested position.
            return GetBilinear(X, Y, 0);
        }
        double p00, p01, p02;
        double x = X - x_0, y = Y - y_0, a, b, c, d, temp1, temp2, temp3, p11, p12, p13;
        bool hasNoDataValue = false;
        // Only this first centre pixel returns early on nodata; every other sample is just flagged
        // and the decision is made at the end.
        p11 = GetDoubleUnsafe(x_0, y_0 - 1);
        if (p11 == noDataVal)
            return GetBilinear(X, Y, 0);
        p00 = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
        hasNoDataValue |= p00 == noDataVal;
        // Row samples are taken as differences from the centre column x_0: temp1 for x_0 - 1,
        // temp2 for x_0 + 1 and temp3 for x_0 + 2.
        temp1 = p00 - p11;
        p00 = GetDoubleUnsafe(x_0 + 1, y_0 - 1);
        hasNoDataValue |= p00 == noDataVal;
        temp2 = p00 - p11;
        p00 = GetDoubleUnsafe(x_0 + 2, y_0 - 1);
        hasNoDataValue |= p00 == noDataVal;
        temp3 = p00 - p11;
        // These coefficients give the cubic through all four samples at offsets -1, 0, 1 and 2: a
        // + b + c = temp2, -a + b - c = temp1 and 2a + 4b + 8c = temp3. For the samples 10, 20,
        // 30, 40, they come out as a = 10, b = 0, c = 0, giving 20 + 10x.
        a = -(1.0 / 3.0) * temp1 + temp2 - (1.0 / 6.0) * temp3;
        b = 0.5 * temp1 + 0.5 * temp2;
        c = -(1.0 / 6.0) * temp1 - 0.5 * temp2 + (1.0 / 6.0) * temp3;
        // Evaluates that row's cubic at fraction x and keeps it as the interpolated value for row
        // y_0 - 1; p01, p02 and p12 are built the same way for the next three rows.
        p00 = p11 + a * x + b * x * x + c * x * x * x;
        p11 = GetDoubleUnsafe(x_0, y_0);
        hasNoDataValue |= p11 == noDataVal;
        p01 = GetDoubleUnsafe(x_0 - 1, y_0);
        hasNoDataValue |= p01 == noDataVal;
        temp1 = p01 - p11;
        p01 = GetDoubleUnsafe(x_0 + 1, y_0);
        hasNoDataValue |= p01 == noDataVal;
        temp2 = p01 - p11;
        p01 = GetDoubleUnsafe(x_0 + 2, y_0);
        hasNoDataValue |= p01 == noDataVal;
        temp3 = p01 - p11;
        a = -(1.0 / 3.0) * temp1 + temp2 - (1.0 / 6.0) * temp3;
        b = 0.5 * temp1 + 0.5 * temp2;
        c = -(1.0 / 6.0) * temp1 - 0.5 * temp2 + (1.0 / 6.0) * temp3;
        p01 = p11 + a * x + b * x * x + c * x * x * x;
        p11 = GetDoubleUnsafe(x_0, y_0 + 1);
        hasNoDataValue |= p11 == noDataVal;
        p02 = GetDoubleUnsafe(x_0 - 1, y_0 + 1);
        hasNoDataValue |= p02 == noDataVal;
        temp1 = p02 - p11;
        p02 = GetDoubleUnsafe(x_0 + 1, y_0 + 1);
        hasNoDataValue |= p02 == noDataVal;
        temp2 = p02 - p11;
        p02 = GetDoubleUnsafe(x_0 + 2, y_0 + 1);
        hasNoDataValue |= p02 == noDataVal;
        temp3 = p02 - p11;
        a = -(1.0 / 3.0) * temp1 + temp2 - (1.0 / 6.0) * temp3;
        b = 0.5 * temp1 + 0.5 * temp2;
        c = -(1.0 / 6.0) * temp1 - 0.5 * temp2 + (1.0 / 6.0) * temp3;
        p02 = p11 + a * x + b * x * x + c * x * x * x;
        p11 = GetDoubleUnsafe(x_0, y_0 + 2);
        hasNoDataValue |= p11 == noDataVal;
        p12 = GetDoubleUnsafe(x_0 - 1, y_0 + 2);
        hasNoDataValue |= p12 == noDataVal;
        temp1 = p12 - p11;
        p12 = GetDoubleUnsafe(x_0 + 1, y_0 + 2);
        hasNoDataValue |= p12 == noDataVal;
        temp2 = p12 - p11;
        p12 = GetDoubleUnsafe(x_0 + 2, y_0 + 2);
        hasNoDataValue |= p12 == noDataVal;
        temp3 = p12 - p11;
        a = -(1.0 / 3.0) * temp1 + temp2 - (1.0 / 6.0) * temp3;
        b = 0.5 * temp1 + 0.5 * temp2;
        c = -(1.0 / 6.0) * temp1 - 0.5 * temp2 + (1.0 / 6.0) * temp3;
        p12 = p11 + a * x + b * x * x + c * x * x * x;

        // The vertical pass reuses the same formula with p01, the row y_0 result, as the centre,
        // and p00, p02 and p12 as the samples at -1, +1 and +2.
        p11 = p01;
        temp1 = p00 - p11;
        temp2 = p02 - p11;
        temp3 = p12 - p11;
        a = -(1.0 / 3.0) * temp1 + temp2 - (1.0 / 6.0) * temp3;
        b = 0.5 * temp1 + 0.5 * temp2;
        c = -(1.0 / 6.0) * temp1 - 0.5 * temp2 + (1.0 / 6.0) * temp3;

        // A cubic can overshoot its samples, so the clamp below limits d to the band's
        // PossibleMinValue to PossibleMaxValue range.
        d = p11 + a * y + b * y * y + c * y * y * y;
        if (d < thisDataInfo.PossibleMinValue) d = thisDataInfo.PossibleMinValue;
        else if (d > thisDataInfo.PossibleMaxValue) d = thisDataInfo.PossibleMaxValue;

        // A result that equals the nodata value after clamping is treated like a nodata input, so
        // the method never returns a computed value that reads as nodata.
        hasNoDataValue |= d == noDataVal;

        // Nodata samples have already taken part in the arithmetic above; this check discards that
        // result in favour of bilinear.
        if (hasNoDataValue)
            return GetBilinear(X, Y, 0);

        return d;
    }

    /// <summary>
    /// Picks the pixel nearest to (X, Y) by rounding, and returns nodata for any point whose
    /// rounded position falls outside the image.
    /// </summary>
    public double GetNearestNeighbor(double X, double Y)
    {
        var thisDataInfo = Info;
        // Checked before rounding because the int cast truncates toward zero: X = -0.8 would give
        // (int)(-0.3) = 0 and wrongly land on column 0.
        if (X < -0.5 || Y < -0.5)
            return thisDataInfo.DoubleNoDataValue;

        // Rounds half up: X = 2.5 gives 3 and X = 2.49 gives 2.
        int nX = (int)(X + 0.5);
        int nY = (int)(Y + 0.5);

        // Only the upper bounds need checking here, since the earlier test already keeps nX and nY
        // at 0 or above.
        if (nX >= thisDataInfo.Width || nY >= thisDataInfo.Height)
            return thisDataInfo.DoubleNoDataValue;

        return GetDoubleUnsafe(nX, nY);
    }

    /// <summary>
    /// Rounds the same way as GetNearestNeighbor but has no bounds test of its own; out-of-range
    /// handling and the nodata test are left to TryGetValidValue.
    /// </summary>
    public bool TryGetNearestValidValue(double X, double Y, out TPixelType val)
    {
        int x = (int)(X + 0.5);
        int y = (int)(Y + 0.5);
        return TryGetValidValue(x, y, out val);
    }

    /// <summary>
    /// Combines GetMinInNeigh and GetMaxInNeigh in a single pass over the same 2x2 window, with the
    /// same skipping of off-image neighbours. Any nodata neighbour makes both members of the pair
    /// nodata.
    /// </summary>
    public MinMax GetMinMax(double X, double Y)
    {
        var thisDataInfo = Info;

        int x_0 = (int)(X + 1), y_0 = (int)(Y + 1);
        double noDataVal = thisDataInfo.DoubleNoDataValue;
        if (x_0 > thisDataInfo.Width || y_0 > thisDataInfo.Height || x_0 < 0 || y_0 < 0)
            return new MinMax(noDataVal, noDataVal);

        // Each valid neighbour updates both bounds, so with a single valid neighbour min and max
        // are equal.
        double minVal = double.MaxValue, maxVal = double.MinValue, temp;
        if (x_0 > 0 && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0 - 1);
            if (temp != noDataVal)
            {
                if (minVal > temp) minVal = temp;
                if (maxVal < temp) maxVal = temp;
            }
            else
                return new MinMax(noDataVal, noDataVal);
        }
        if (x_0 < thisDataInfo.Width && y_0 > 0)
        {
            temp = GetDoubleUnsafe(x_0, y_0 - 1);
            if (temp != noDataVal)
            {
                if (minVal > temp) minVal = temp;
                if (maxVal < temp) maxVal = temp;
            }
            else
                return new MinMax(noDataVal, noDataVal);
        }
        if (x_0 > 0 && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0 - 1, y_0);
            if (temp != noDataVal)
            {
                if (minVal > temp) minVal = temp;
                if (maxVal < temp) maxVal = temp;
            }
            else
                return new MinMax(noDataVal, noDataVal);
        }
        if (x_0 < thisDataInfo.Width && y_0 < thisDataInfo.Height)
        {
            temp = GetDoubleUnsafe(x_0, y_0);
            if (temp != noDataVal)
            {
                if (minVal > temp) minVal = temp;
                if (maxVal < temp) maxVal = temp;
            }
            else
                return new MinMax(noDataVal, noDataVal);
        }
        // Reached only when no neighbour inside the image was nodata.
        return new MinMax(minVal, maxVal);
    }

    /// <summary>
    /// Hands every block the cache holds back to bandData, each with its edit flag, then resets the
    /// cache. Because currentBlock is nulled at the end, a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        // The cached-block array is only visited when a current block exists; with no current
        // block nothing is released.
        if (cachedBlock.currentBlock is not null)
        {
            // The current block goes back with the flag the setters maintain, which is PixelSet if
            // any write went through this object.
            bandData.ReleaseBlock(cachedBlock.currentBlock, cachedBlock.editedFlag);
            if (cachedBlock.cachedBlocks is not null)
            {
                for (int i = 0; i < cachedBlock.cachedBlocks.Length; i++)
                {
                    var block = cachedBlock.cachedBlocks[i];
                    // Stops at the first empty entry, so the array is expected to hold its used
                    // entries contiguously from index 0.
                    if (block.Item1 is null)
                        break;
                    bandData.ReleaseBlock(block.Item1, block.Item2);
                    // Clearing each released entry keeps a block from being released twice if the
                    // array is used again.
                    cachedBlock.cachedBlocks[i] = default;
                }
            }

            cachedBlock.currentBlock = null;
            // (-1, -1) is the index stored when no block is held.
            cachedBlock.currentBlockIndex = new(-1, -1);
            cachedBlock.span = default;
            cachedBlock.editedFlag = default;
        }
    }

    /// <summary>
    /// Explicit implementation of the interface member, forwarding to the public CheckIndexRange so
    /// both paths apply the same inclusive-End rule.
    /// </summary>
    void ISpan2D.CheckIndexRange(in IndexExtent indexExtent)
        => CheckIndexRange(in indexExtent);
}
