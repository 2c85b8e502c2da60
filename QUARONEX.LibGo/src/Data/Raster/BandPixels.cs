using System;
using System.Diagnostics;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed unsafe partial class BandPixels<TPixelType, TBandData>
    : IBandPixels<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    /// <summary>
    /// The band this view reads and writes. Every pixel access goes through its band data and the
    /// single cached block held here.
    /// </summary>
    public readonly Band<TPixelType, TBandData> Band;
    /// <summary>
    /// Kept as a mutable field, not readonly, because the block-cache calls take it and the cached
    /// block by ref and may update state inside this struct.
    /// </summary>
    TBandData bandData;
    public readonly RasterInformation Info;
    public readonly NoDataInfo<TPixelType> NoDataInfo;
    public readonly Index2 Size;
    /// <summary>
    /// Holds the current block and a few extra blocks. Every accessor first calls CheckCachedBlock,
    /// which can swap the block and rewrite the index into block-local coordinates.
    /// </summary>
    CachedBlock<TPixelType> cachedBlock;

    /// <summary>
    /// Compiled in only when ENABLE_DEBUG_CHECKS is defined. Without that symbol the call and its
    /// arguments disappear entirely.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    void trackInstance()
    {
        // The stack trace is captured only when CollectStackTrace is set, because
        // Environment.StackTrace is expensive to build for every instance.
        UndisposedObjectTracker.TrackObject(this, CollectStackTrace ? Environment.StackTrace : null);
    }

    [Conditional("ENABLE_DEBUG_CHECKS")]
    void stopTracking()
    {
        UndisposedObjectTracker.StopTracking(this);
    }

    /// <param name="band">The band to create the span for</param>
    public BandPixels(Band<TPixelType, TBandData> band)
    {
        // Order matters here. bandData must be copied before InitCachedBlock, which fills
        // cachedBlock from that copy for this band's data index.
        Band = band;
        bandData = band.BandData;
        // After this call cachedBlock refers to blocks owned by bandData. They have to be released
        // through Dispose or written out through Flush.
        bandData.InitCachedBlock(band.DataBandIndex, out cachedBlock);
        Info = band.Info;
        NoDataInfo = band.Raster.NoDataInfo;
        Size = Info.Size;
    }

    IBand<TPixelType> IBandPixels<TPixelType>.Band => Band;

    IBand IBandPixels.Band => Band;

    RasterInformation IPixels.Info => Info;

    NoDataInfo<TPixelType> IPixels<TPixelType>.NoDataInfo => NoDataInfo;

    bool IPixels.HasNoData => NoDataInfo.HasNoDataValue;

    /// <summary>
    /// The name Band.cs gives TryGetValidDoubleUnsafe.
    /// </summary>
    public bool IsValidValueUnsafe(int x, int y, out double val) => TryGetValidDoubleUnsafe(x, y, out val);

    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValue(int x, int y) => ref ((ISpan2D<TPixelType>)this).GetDangerousRefValue(new Index2(x, y));
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValue(Index2 index)
    {
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        // The caller may write through the reference, so the block is written back on release.
        cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
        return ref cachedBlock.span.GetRefValue(index);
    }
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValueUnsafe(int x, int y) => ref ((ISpan2D<TPixelType>)this).GetDangerousRefValue(new Index2(x, y));
    ref TPixelType ISpan2D<TPixelType>.GetDangerousRefValueUnsafe(Index2 index) => ref ((ISpan2D<TPixelType>)this).GetDangerousRefValue(index);

    Index2 ISpan2D.GetSize() => Size;

    /// <summary>
    /// A static setting shared by all generic instantiations with the same type arguments. It only
    /// has an effect in debug-check builds.
    /// </summary>
    public static bool CollectStackTrace = true;

    /// <inheritdoc cref="IDisposable.Dispose()"/>
    ~BandPixels()
    {
        // The finalizer calls Dispose, so blocks left cached by a caller who never disposed are
        // still released. It runs on the finalizer thread, at a time that cannot be predicted.
        Dispose();
    }

    /// <summary>
    /// Writes back the edited cached block without releasing it. Later accesses can keep using the
    /// same block.
    /// </summary>
    public void Flush()
    {
        bandData.FlushCachedBlock(ref cachedBlock);
    }

    /// <summary>
    /// Gets or sets the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="x" />, <paramref name="y" /> is out of bounds.
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <returns>the Value </returns>
    public TPixelType this[int x, int y]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get
        {
            Index2 index = new(x, y);
            // CheckCachedBlock takes index by ref: it loads the block that holds the pixel and
            // turns index into a position inside that block. This means index is no longer a
            // raster coordinate after this line.
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            return cachedBlock.span[index];
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set
        {
            Index2 index = new(x, y);
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            cachedBlock.span[index] = value;
            // Marking the block as edited is what makes the release or flush write the block back.
            // Without it, the new value could be dropped.
            cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
        }
    }

    /// <summary>An array of 2 elements that represent the index (0: x, 1: y) of the pixel to get or set</summary>
    /// <value>index [x,y]</value>
    /// <remarks>No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="index" /> is out of bounds.</remarks>
    /// <returns>The Value at index [x,y]</returns>
    public TPixelType this[Index2 index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get
        {
            // Here the parameter index itself is rewritten to block-local coordinates. The
            // caller's copy is untouched, because Index2 is passed by value.
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            return cachedBlock.span[index];
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set
        {
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            cachedBlock.span[index] = value;
            cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
        }
    }

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="x" />, <paramref name="y" /> is out of bounds.
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <returns>the Value </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValue(int x, int y)
    {
        Index2 index = new(x, y);
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        // The span's GetValue does the bounds check, and it checks against the block-local index,
        // not the raster size.
        return cachedBlock.span.GetValue(index);
    }

    /// <summary>An array of 2 elements that represent the index (0: x, 1: y) of the pixel to get</summary>
    /// <remarks>No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="index" /> is out of bounds.</remarks>
    /// <returns>The Value at index [x,y]</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValue(Index2 index)
    {
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        return cachedBlock.span.GetValue(index);
    }

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="x" />, <paramref name="y" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <returns>the Value </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValueUnsafe(int x, int y)
    {
        Index2 index = new(x, y);
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        // Only the last step skips the bounds check. The block lookup still runs, so the cost
        // saved is small.
        return cachedBlock.span.GetValueUnsafe(index);
    }

    /// <summary>An array of 2 elements that represent the index (0: x, 1: y) of the pixel to get</summary>
    /// <remarks>No index check is done! No validity or no data check is done!/></remarks>
    /// <remarks>Undefined behaviour when <paramref name="index" /> is out of bounds.</remarks>
    /// <returns>The Value at index [x,y]</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public TPixelType GetValueUnsafe(Index2 index)
    {
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        return cachedBlock.span.GetValueUnsafe(index);
    }

    /// <summary>
    /// Tries to get the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="value">The read value</param>
    /// <returns>true if coordinates were valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(int x, int y, out TPixelType value)
    {
        // The raster bounds are tested first, so the unchecked span read below is only reached
        // with an index inside the raster.
        if (IsValidIndex(x, y))
        {
            Index2 index = new(x, y);
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            value = cachedBlock.span.GetValueUnsafe(index);
            return true;
        }
        // On failure the out value is default, which is zero for numeric pixel types. It is not
        // the no-data value.
        value = default;
        return false;
    }

    /// <summary>
    /// Tries to get the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="value">The read value</param>
    /// <returns>true if index is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(Index2 index, out TPixelType value)
    {
        if (IsValidIndex(index))
        {
            bandData.CheckCachedBlock(ref cachedBlock, ref index);
            value = cachedBlock.span.GetValueUnsafe(index);
            return true;
        }
        value = default;
        return false;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="x" />, <paramref name="y" /> is out of bounds.
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="value">The value to be set</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(int x, int y, TPixelType value)
    {
        Index2 index = new(x, y);
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        cachedBlock.span.SetValue(index, value);
        // The flag is set on every write, even when the value stored equals the old one.
        cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) value.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="index" /> is out of bounds.
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="value">The value to be set</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(Index2 index, TPixelType value)
    {
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        cachedBlock.span.SetValue(index, value);
        cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) value, without performing index check.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="x" />, <paramref name="y" /> is out of bounds.
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="value">The value to be set</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(int x, int y, TPixelType value)
    {
        Index2 index = new(x, y);
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        cachedBlock.span.SetValueUnsafe(index, value);
        cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) value, without performing index check.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when <paramref name="index" /> is out of bounds.
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="value">The value to be set</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(Index2 index, TPixelType value)
    {
        bandData.CheckCachedBlock(ref cachedBlock, ref index);
        cachedBlock.span.SetValueUnsafe(index, value);
        cachedBlock.editedFlag = RasterBlockFlags.PixelSet;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) values in range to the given <paramref name="value"/>.
    /// No validity or no data check is done!
    /// Throws an <see cref="IndexOutOfRangeException" /> when the range is out of bounds.
    /// </summary>
    /// <param name="indexExtent">The range to set</param>
    /// <param name="value">The value to be set</param>
    public void SetRange(in IndexExtent indexExtent, TPixelType value)
    {
        // The whole extent is validated up front, so SetRangeUnsafe never receives an extent that
        // extends past the raster.
        CheckIndexRange(in indexExtent);
        SetRangeUnsafe(in indexExtent, value);
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) values in range to the given value, without performing index check.
    /// No index check is done!
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Unsafe for speed, may not check bounds.</remarks>
    /// <remarks>Undefined behaviour when <paramref name="indexExtent" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="indexExtent">The range to set</param>
    /// <param name="value">The value to be set</param>
    public void SetRangeUnsafe(in IndexExtent indexExtent, TPixelType value)
    {
        // The fill is handed to the band with no progress dialog. It skips this view's cached
        // block, so pending edits in that block may overlap the range being filled.
        Band.SetTo(ProcessInfo.NoDialog, in indexExtent, value, false);
    }

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="byte"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public byte GetByte(int x, int y) => Generic.ToByte<TPixelType>(GetValue(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="byte"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public byte GetByte(Index2 index) => Generic.ToByte<TPixelType>(GetValue(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="int"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public int GetInt(int x, int y) => Generic.ToInt<TPixelType>(GetValue(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="int"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public int GetInt(Index2 index) => Generic.ToInt<TPixelType>(GetValue(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="float"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloat(int x, int y) => Generic.ToFloat<TPixelType>(GetValue(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="float"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloat(Index2 index) => Generic.ToFloat<TPixelType>(GetValue(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="double"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDouble(int x, int y) => Generic.ToDouble<TPixelType>(GetValue(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="double"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDouble(Index2 index) => Generic.ToDouble<TPixelType>(GetValue(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="byte"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public byte GetByteUnsafe(int x, int y) => Generic.ToByte<TPixelType>(GetValueUnsafe(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="byte"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public byte GetByteUnsafe(Index2 index) => Generic.ToByte<TPixelType>(GetValueUnsafe(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="int"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public int GetIntUnsafe(int x, int y) => Generic.ToInt<TPixelType>(GetValueUnsafe(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="int"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public int GetIntUnsafe(Index2 index) => Generic.ToInt<TPixelType>(GetValueUnsafe(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="float"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloatUnsafe(int x, int y) => Generic.ToFloat<TPixelType>(GetValueUnsafe(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="float"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloatUnsafe(Index2 index) => Generic.ToFloat<TPixelType>(GetValueUnsafe(index));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <remarks>No  validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="double"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDoubleUnsafe(int x, int y) => Generic.ToDouble<TPixelType>(GetValueUnsafe(x, y));

    /// <summary>
    /// Gets the actual Raster (Pixel) value.
    /// No index and validity/ no data check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <remarks>No validity or no data check will be done </remarks>
    /// <returns>The actual pixel value casted to <see cref="double"/></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDoubleUnsafe(Index2 index) => Generic.ToDouble<TPixelType>(GetValueUnsafe(index));

    /// <summary>
    /// Similar to <see cref="GetValue(int, int)"/> but checks if the indexes are valid and if the value read is valid
    /// </summary>
    /// <returns>True if the value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidValue(int x, int y)
        => TryGetValue(x, y, out TPixelType val) && Generic.IsValid<TPixelType>(val, NoDataInfo);

    /// <summary>
    /// Similar to <see cref="GetValue(Index2)"/> but checks if the indexes are valid and if the value read is valid
    /// </summary>
    /// <returns>True if the value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidValue(Index2 index)
         => TryGetValue(index, out TPixelType val) && Generic.IsValid<TPixelType>(val, NoDataInfo);

    /// <summary>
    /// Similar to <see cref="GetValueUnsafe(int, int)"/> but checks if the value read is valid
    /// </summary>
    /// <returns>True if the value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidValueUnsafe(int x, int y) => Generic.IsValid<TPixelType>(GetValueUnsafe(x, y), NoDataInfo);

    /// <summary>
    /// Similar to <see cref="GetValueUnsafe(Index2)"/> but checks if the value read is valid
    /// </summary>
    /// <returns>True if the value is valid</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidValueUnsafe(Index2 index) => Generic.IsValid<TPixelType>(GetValueUnsafe(index), NoDataInfo);

    /// <summary>
    /// Sets the actual (unsafe) Raster (Pixel) value to NoDataValue.
    /// No index and validity check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetToNoData(int x, int y) => SetValue(x, y, NoDataInfo.NoDataValue);

    /// <summary>
    /// Sets the actual (unsafe) Raster (Pixel) value to NoDataValue.
    /// No index and validity check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetToNoData(Index2 index) => SetValue(index, NoDataInfo.NoDataValue);

    /// <summary>
    /// Sets the actual (unsafe) Raster (Pixel) value to NoDataValue.
    /// No index and validity check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetToNoDataUnsafe(int x, int y) => SetValueUnsafe(x, y, NoDataInfo.NoDataValue);

    /// <summary>
    /// Sets the actual (unsafe) Raster (Pixel) value to NoDataValue.
    /// No index and validity check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetToNoDataUnsafe(Index2 index) => SetValueUnsafe(index, NoDataInfo.NoDataValue);

    /// <summary>
    /// Tries to read a valid value.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValue(int x, int y, out TPixelType val)
        => TryGetValue(x, y, out val) && Generic.IsValid<TPixelType>(val, NoDataInfo);

    /// <summary>
    /// Tries to read a valid value.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValue(Index2 index, out TPixelType val)
          => TryGetValue(index, out val) && Generic.IsValid<TPixelType>(val, NoDataInfo);

    /// <summary>
    /// Tries to read a valid value.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValueUnsafe(int x, int y, out TPixelType val) => TryGetValidValueUnsafe(new Index2(x, y), out val);

    /// <summary>
    /// Tries to read a valid value.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidValueUnsafe(Index2 index, out TPixelType val)
    {
        // There is no bounds check on the raster, so an index outside it is undefined behaviour.
        val = GetValueUnsafe(index);
        return Generic.IsValid<TPixelType>(val, NoDataInfo);
    }

    /// <summary>
    /// Both overloads give 0 and false for an index out of bounds as well as for a pixel that is no
    /// data.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidByte(int x, int y, out byte val) => TryGetValidByte(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidByte(Index2 index, out byte val)
    {
        if (TryGetValidValue(index, out TPixelType value))
        {
            val = Generic.ToByte<TPixelType>(value);
            return true;
        }
        // The value 0 on failure cannot be told apart from a real zero pixel. Callers must use the
        // return value to know which it is.
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidInt(int x, int y, out int val) => TryGetValidInt(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidInt(Index2 index, out int val)
    {
        if (TryGetValidValue(index, out TPixelType value))
        {
            val = Generic.ToInt<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloat(int x, int y, out float val) => TryGetValidFloat(new Index2(x, y), out val);

    /// <summary>
    /// Also returns false when pixel is indeed nodata, not just when outside of raster bounds
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloat(Index2 index, out float val)
    {
        // This is the same as TryGetValidValue written inline. The result is false both outside
        // the raster and on no-data pixels.
        if (TryGetValue(index, out TPixelType value) && Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToFloat<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDouble(int x, int y, out double val) => TryGetValidDouble(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDouble(Index2 index, out double val)
    {
        if (TryGetValue(index, out TPixelType value) && Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToDouble<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidByteUnsafe(int x, int y, out byte val) => TryGetValidByteUnsafe(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidByteUnsafe(Index2 index, out byte val)
    {
        // Nothing is bounds-checked on the raster here. Only the no-data test decides the result.
        var value = GetValueUnsafe(index);
        if (Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToByte<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidIntUnsafe(int x, int y, out int val) => TryGetValidIntUnsafe(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidIntUnsafe(Index2 index, out int val)
    {
        var value = GetValueUnsafe(index);
        if (Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToInt<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloatUnsafe(int x, int y, out float val) => TryGetValidFloatUnsafe(new Index2(x, y), out val);

    /// <summary>
    /// Also returns false when pixel is nodata
    /// </summary>
    /// <param name="index"></param>
    /// <param name="val"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidFloatUnsafe(Index2 index, out float val)
    {
        var value = GetValueUnsafe(index);
        if (Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToFloat<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDoubleUnsafe(int x, int y, out double val) => TryGetValidDoubleUnsafe(new Index2(x, y), out val);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValidDoubleUnsafe(Index2 index, out double val)
    {
        var value = GetValueUnsafe(index);
        if (Generic.IsValid<TPixelType>(value, NoDataInfo))
        {
            val = Generic.ToDouble<TPixelType>(value);
            return true;
        }
        val = 0;
        return false;
    }

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from byte.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetByte(int x, int y, byte val) => SetValue(x, y, Generic.FromByte<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from byte.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetByte(Index2 index, byte val) => SetValue(index, Generic.FromByte<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from int.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetInt(int x, int y, int val) => SetValue(x, y, Generic.FromInt<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from int.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetInt(Index2 index, int val) => SetValue(index, Generic.FromInt<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from float.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloat(int x, int y, float val) => SetValue(x, y, Generic.FromFloat<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from float.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloat(Index2 index, float val) => SetValue(index, Generic.FromFloat<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from double.
    /// No index check is done!
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDouble(int x, int y, double val) => SetValue(x, y, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from double.
    /// No index check is done!
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDouble(Index2 index, double val) => SetValue(index, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value in range, casted from double.
    /// </summary>
    /// <param name="indexExtent">The range</param>
    /// <param name="val">The value</param>
    public void SetRangeDouble(in IndexExtent indexExtent, double val) => SetRange(in indexExtent, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from byte, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="x" />, <paramref name="y" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetByteUnsafe(int x, int y, byte val) => SetValueUnsafe(x, y, Generic.FromByte<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from byte, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="index" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetByteUnsafe(Index2 index, byte val) => SetValueUnsafe(index, Generic.FromByte<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from int, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="x" />, <paramref name="y" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetIntUnsafe(int x, int y, int val) => SetValueUnsafe(x, y, Generic.FromInt<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from int, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="index" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetIntUnsafe(Index2 index, int val) => SetValueUnsafe(index, Generic.FromInt<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from float, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="x" />, <paramref name="y" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloatUnsafe(int x, int y, float val) => SetValueUnsafe(x, y, Generic.FromFloat<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from float, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="index" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetFloatUnsafe(Index2 index, float val) => SetValueUnsafe(index, Generic.FromFloat<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from double, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="x" />, <paramref name="y" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleUnsafe(int x, int y, double val) => SetValueUnsafe(x, y, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from double, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="index" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleUnsafe(Index2 index, double val) => SetValueUnsafe(index, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Sets the actual Raster (Pixel) value, casted from double, unsafe.
    /// No index check is done! Unsafe for speed, may not check bounds or perform checks
    /// <remarks>No validity or no data check will be done </remarks>
    /// <remarks>Undefined behaviour when <paramref name="indexExtent" /> is out of bounds.</remarks>
    /// </summary>
    /// <param name="indexExtent">The range</param>
    /// <param name="val">the value</param>
    public void SetRangeDoubleUnsafe(in IndexExtent indexExtent, double val)
        => SetRangeUnsafe(in indexExtent, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Clamps and sets the actual Raster (Pixel) value, casted from double.
    /// No index check is done!
    /// <remarks>No validity or no data check will be done </remarks>
    /// </summary>
    /// <param name="x">X coordinate of this pixel</param>
    /// <param name="y">Y coordinate of this pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleClamped(int x, int y, double val) => SetValue(x, y, Generic.FromDoubleClamped<TPixelType>(val, NoDataInfo));

    /// <summary>
    /// Clamps and sets the actual Raster (Pixel) value, casted from double.
    /// No index check is done!
    /// <remarks>No validity or no data check will be done </remarks>
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel</param>
    /// <param name="val">the value</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetDoubleClamped(Index2 index, double val) => SetValue(index, Generic.FromDoubleClamped<TPixelType>(val, NoDataInfo));
}

/// <summary>
/// Helpers the band algorithms call on BandPixels without pixel type.
/// </summary>
public static class BandPixels
{
    public static double min(double a, double b, double c) => Math.Min(a, Math.Min(b, c));
}
