/*
 * Builds mask rasters from bands and turns them into polygons, extents or outer rings. Byte masks
 * copy the source grid and spatial reference and are filled by the band's SetMask. Integer masks
 * come from createBorderedIntMask or its threshold variant and go to maskToPolygons, which labels
 * connected regions of value 1 and returns them keyed by label. The polygon methods hand the mask
 * back through an out parameter, so the caller owns it, and they discard it themselves if anything
 * throws. The extent and outer-ring methods instead scan pixels directly, through typed pixel
 * access or a per-pixel predicate.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Silk.NET.Maths;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Vector.Helpers.BorderInfo;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public static partial class DataMasks
{
    /// <summary>
    /// Creates a UCHAR raster with the source size, band count and georeferencing, passing defVal
    /// in its creation info. For each band that has a no-data value it calls SetMask with that
    /// value and voidVal; bands without one are left as created.
    /// </summary>
    public static DataRaster createVoidMask(ProcessInfo processInfo, DataRaster data, string filePath, byte voidVal, byte defVal, RasterCreationOptions creationOptions, ThreadSafeCacheManager? cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster? mData = null;
        try
        {
            int bandWidth = data.Width;
            int bandHeight = data.Height;
            mData = RasterCreator.CreateRaster(filePath, new RasterInformation(bandWidth, bandHeight, RasterPixelType.PT_UCHAR, defVal, data.BandCount, data.Origin, data.CellSize, data.SpatRef), creationOptions, cacheManager, bandDataMode);

            for (int i = 0; i < data.BandCount; i++)
            {
                IBand band = data[i];
                if (band.Info.HasNoDataVal)
                {
                    IBand mBand = mData[i];
                    band.SetMask(processInfo, band.Info.DoubleNoDataValue, mBand, voidVal, 0);
                }
            }
            return mData;
        }
        catch
        {
            // Discarding the partly built raster before rethrowing means a failed call leaves the
            // caller nothing to clean up.
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Builds a single-band temporary UCHAR mask for one band, created with badVal, and lets
    /// SetMask write goodVal for searchVal; the caller owns the returned raster.
    /// </summary>
    public static DataRaster createByteMask(ProcessInfo processInfo, IBand data, double searchVal, byte goodVal, byte badVal, ThreadSafeCacheManager? cacheManager = null, BandDataMode? bandDataMode = null)
    {
        DataRaster? mData = null;
        try
        {
            RasterInformation bandInfo = data.Info;
            int bandWidth = bandInfo.Width;
            int bandHeight = bandInfo.Height;
            mData = RasterCreator.CreateTmpRaster(new RasterInformation(bandWidth, bandHeight, RasterPixelType.PT_UCHAR, badVal, 1, bandInfo.Origin, bandInfo.CellSize, bandInfo.SpatRef), cacheManager, bandDataMode);


            IBand band = data;
            IBand mBand = mData[0];
            band.SetMask(processInfo, searchVal, mBand, goodVal, 0);
            return mData;
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Without a no-data value every pixel counts as data, so the full band extent is returned
    /// without reading any pixels.
    /// </summary>
    public static IndexExtent DetermineDataExtent(IBand data)
    {
        if (data.Info.HasNoDataVal)
        {
            return DetermineDataExtent(data, data.Info.DoubleNoDataValue);
        }
        return data.Info.getFullIndexExtent();
    }

    public static IndexExtent DetermineDataExtent(IBand data, double noDataValue)
    {
        // Generics.Call instantiates the helper for the band's real pixel and band-data types in
        // place of the dummy type arguments, so the scan compares typed pixels.
        return (IndexExtent)Generics.Call(determineDataExtentGenHelper<DummyNumber, DummyBandData<DummyNumber>>, data, noDataValue,
            data.GetPixelType(),
            data.GetBandDataType());
    }

    /// <summary>
    /// Finds the inclusive bounding box of pixels that differ from the no-data value in four
    /// passes: top row, bottom row, then left and right columns searched only within the rows
    /// already found. Example: on a 5 by 4 band whose only data pixels are (1,2) and (3,1), the
    /// result is Start (1,1), End (3,2).
    /// </summary>
    private static IndexExtent determineDataExtentGenHelper<TPixelType, TBandData>(IBand data, double noDataValue)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        var tData = (Band<TPixelType, TBandData>)data;
        using var pixels = tData.GetPixels();

        var noData = Generic.FromDouble<TPixelType>(noDataValue);
        var extent = new IndexExtent(-1, -1, -1, -1);

        // The outer condition ends the row loop as soon as the inner break has recorded a row.
        for (int y = 0; y < tData.Height && extent.Start.Y == -1; y++)
        {
            for (int x = 0; x < tData.Width; x++)
            {
                if (Generic.IsDifferent(pixels[x, y], noData))
                {
                    extent.Start.Y = y;
                    break;
                }
            }
        }

        // No data row means every pixel is no-data; returning Empty here also keeps the column
        // passes from reading row -1.
        if (extent.Start.Y == -1)
        {
            return IndexExtent.Empty;
        }

        // At least one data pixel exists now, so this pass and both column passes each find a
        // value and no -1 remains in the result.
        for (int y = tData.Height - 1; y >= 0 && extent.End.Y == -1; y--)
        {
            for (int x = 0; x < tData.Width; x++)
            {
                if (Generic.IsDifferent(pixels[x, y], noData))
                {
                    extent.End.Y = y;
                    break;
                }
            }
        }

        // Columns are searched only between Start.Y and End.Y, because every data pixel lies in
        // those rows.
        for (int x = 0; x < tData.Width && extent.Start.X == -1; x++)
        {
            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                if (Generic.IsDifferent(pixels[x, y], noData))
                {
                    extent.Start.X = x;
                    break;
                }
            }
        }

        for (int x = tData.Width - 1; x >= 0 && extent.End.X == -1; x--)
        {
            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                if (Generic.IsDifferent(pixels[x, y], noData))
                {
                    extent.End.X = x;
                    break;
                }
            }
        }

        return extent;
    }

    /// <summary>
    /// Only call this method if the band does not have HasNoDataVal == true! (or the stats are already cached and NoDataValCnt==0)
    /// </summary>
    public static IndexExtent DetermineDataExtent(IBand data, Func<double, bool> isNoData)
    {
        // Uses the same four-pass search as the typed helper, but each pixel is read as a double
        // and classified by the caller's predicate, so any pixel type works at the cost of one
        // call per pixel.
        using var pixels = data.GetPixels();
        var info = data.Info;

        var extent = new IndexExtent(-1, -1, -1, -1);

        for (int y = 0; y < info.Height && extent.Start.Y == -1; y++)
        {
            for (int x = 0; x < info.Width; x++)
            {
                if (!isNoData(pixels.GetDouble(x, y)))
                {
                    extent.Start.Y = y;
                    break;
                }
            }
        }

        // If the predicate reports every pixel as no-data, the result is IndexExtent.Empty.
        if (extent.Start.Y == -1)
        {
            return IndexExtent.Empty;
        }

        for (int y = info.Height - 1; y >= 0 && extent.End.Y == -1; y--)
        {
            for (int x = 0; x < info.Width; x++)
            {
                if (!isNoData(pixels.GetDouble(x, y)))
                {
                    extent.End.Y = y;
                    break;
                }
            }
        }

        for (int x = 0; x < info.Width && extent.Start.X == -1; x++)
        {
            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                if (!isNoData(pixels.GetDouble(x, y)))
                {
                    extent.Start.X = x;
                    break;
                }
            }
        }

        for (int x = info.Width - 1; x >= 0 && extent.End.X == -1; x--)
        {
            for (int y = extent.Start.Y; y <= extent.End.Y; y++)
            {
                if (!isNoData(pixels.GetDouble(x, y)))
                {
                    extent.End.X = x;
                    break;
                }
            }
        }

        return extent;
    }

    /// <summary>
    /// Masks band 0 against its no-data value with goodVal 0 and badVal 1, the reverse of
    /// createPolys, then traces the regions of 1. NullableNoDataValue must be set, or the Value
    /// access throws.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> createNotVoidPolys(DataRaster data, bool weed, out DataRaster? mData)
    {
        mData = null;
        try
        {
            // The mask stays in mData after a successful return, and the caller must discard it.
            mData = createBorderedIntMask(data[0], data.NullableNoDataValue!.Value, 0, 1, 0);
            return maskToPolygons(mData[0], null, minArea: 0, minHoleArea: 0, weed: weed, borderInfoMode: BorderInfoMode.None);
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Passes goodVal 1 and badVal 0 for searchVal to createBorderedIntMask, then traces the
    /// regions of 1 with no area filtering.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> createPolys(DataRaster data, double searchVal, bool weed, out DataRaster? mData)
    {
        mData = null;
        try
        {
            mData = createBorderedIntMask(data[0], searchVal, 1, 0, 0);
            return maskToPolygons(mData[0], null, minArea: 0, minHoleArea: 0, weed: weed, borderInfoMode: BorderInfoMode.None);
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Follows the same flow using the threshold mask with greaterOrEqualVal 1. minArea and
    /// minHoleArea are in squared map units, because they are compared with ring areas.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> CreateAboveThresholdPolys(DataRaster data, double threshold, double minArea, double minHoleArea, bool weed, out DataRaster? mData)
    {
        mData = null;
        try
        {
            mData = createThresholdBorderedIntMask(data[0], threshold, 1, 0, 0);
            return maskToPolygons(mData[0], null, minArea: minArea, minHoleArea: minHoleArea, weed: weed, borderInfoMode: BorderInfoMode.None);
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Works like createNotVoidPolys, but on a chosen band and value; mData is only null if mask
    /// creation throws.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> createOtherPolys(DataRaster data, double excludeVal, bool weed, int band, out DataRaster mData)
    {
        mData = null!;
        try
        {
            mData = createBorderedIntMask(data[band], excludeVal, 0, 1, 0);
            return maskToPolygons(mData[0], null, minArea: 0, minHoleArea: 0, weed: weed, borderInfoMode: BorderInfoMode.None);
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Returns null without building a mask when the raster has no no-data value, or when cached
    /// full statistics report an accurate no-data count of zero. Otherwise it traces band 0 for its
    /// no-data value without weeding, passing data so border information can be computed.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo>? createVoidPolys(DataRaster data, BorderInfoMode borderInfoMode, out DataRaster? mData)
    {
        mData = null;
        try
        {
            var noDataCntStats = data[0].TryGetStats(GetStatsMode.Full_Without_Hist);
            if (!data.HasNoDataVal || (noDataCntStats is { noDataValCntIsAccurate: true } && noDataCntStats.noDataValCnt == 0))
            {
                return null;
            }
            mData = createBorderedIntMask(data[0], data[0].Info.NullableNoDataValue!.Value, 1, 0, 0);
            return maskToPolygons(mData[0], data, minArea: 0, minHoleArea: 0, weed: false, borderInfoMode: borderInfoMode);
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <summary>
    /// Extracts void polygons and optionally drops some by border share or size. abortReason
    /// reports why the result may be null, empty or reduced.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo>? createVoidPolys(DataRaster data, double fillBorderVoidsFactor, double maxHoleArea, BorderInfoMode borderInfoMode, out DataRaster? mData, out string? abortReason)
    {
        mData = null;
        try
        {
            var noDataCntStats = data[0].TryGetStats(GetStatsMode.Full_Without_Hist);
            if (!data.HasNoDataVal || (noDataCntStats is { noDataValCntIsAccurate: true } && noDataCntStats.noDataValCnt == 0))
            {
                abortReason = "No void mask created (No NoData Pixels). Aborting...";
                return null;
            }
            // This is the same check that passed above, so the inner call cannot return null here.
            var polys = createVoidPolys(data, borderInfoMode, out mData)!;
            if (polys.Count > 0)
            {
                abortReason = null;
                // maxHoleArea arrives in pixels, so it only filters when it is smaller than the
                // raster's pixel count.
                bool filterByMaxHoleArea = maxHoleArea < data.Width * data.Height;
                bool filterByBorderFactor = fillBorderVoidsFactor < 1;
                if (filterByMaxHoleArea || filterByBorderFactor)
                {
                    var newPolys = new Dictionary<int, DMultiPolygonWithBorderInfo>(polys.Count);
                    // Scaling by cell area lets the limit be compared with polygon areas in map
                    // units: 100 pixels with 2 by 2 cells become 400.
                    maxHoleArea *= data.CellSize.X * data.CellSize.Y;
                    foreach (var poly in polys.Values)
                    {
                        if (filterByBorderFactor)
                        {
                            // Relies on each polygon carrying border info for its outer ring,
                            // which depends on borderInfoMode.
                            var borderInfo = poly.BorderInfo.ExRingInfos[0].ExRingInfo;
                            // This is the share of outer-ring pixels not counted in
                            // borderPixelCount. For example, 30 of 120 gives 0.75, which is
                            // dropped when fillBorderVoidsFactor is 0.5. A ring with
                            // borderPixelCount 0 gives exactly 1 and is dropped whenever this
                            // filter is on.
                            var borderFactor = 1d - (double)borderInfo.borderPixelCount / borderInfo.totalBorderPixelCount;
                            if (borderFactor == 1 || borderFactor > fillBorderVoidsFactor)
                            {
                                // abortReason keeps the last rejection reason even when other
                                // polygons survive, so a non-null value does not mean the result
                                // is empty.
                                abortReason = "Ignored border void polygons. Aborting...";
                                continue;
                            }
                        }
                        if (filterByMaxHoleArea && poly.Polygon.Area > maxHoleArea)
                        {
                            abortReason = "Ignored void polygons that are too big. Aborting...";
                            continue;
                        }
                        newPolys.Add(poly.ID, poly);
                    }
                    polys = newPolys;
                }
            }
            else
            {
                abortReason = "No void polygons extracted. Aborting...";
            }
            return polys;
        }
        catch
        {
            mData?.Discard();
            throw;
        }
    }

    /// <param name="borderVal">
    /// Is used to determine the layer count of the created raster (if &lt;= 0; mRaster will have 1 layer; if &gt; 0; mRaster will have 2 layers)
    /// </param>
    public static DataRaster createBorderedIntMask(IBand data, double searchVal, int goodVal, int badVal, int borderVal, BandDataMode? mode = null)
    {
        // Without an explicit mode, BandDataHelper picks an editing mode from the band info. The
        // call then dispatches to the generic overload for the int band-data type of that mode, so
        // the mask holds 32-bit integers.
        var bandDataMode = mode ?? BandDataHelper.DetermineMode(data.Info, editMode: true);
        return (DataRaster)Generics.Call(
            createBorderedIntMask<DummyBandData<int>>, data, searchVal, goodVal, badVal, borderVal,
            BandDataHelper.GetBandDataType(RasterPixelType.PT_LONG, bandDataMode)
        );
    }

    /// <param name="borderVal">
    /// Is used to determine the layer count of the created raster (if &lt;= 0; mRaster will have 1 layer; if &gt; 0; mRaster will have 2 layers)
    /// </param>
    public static DataRaster createThresholdBorderedIntMask(IBand data, double threshold, int greaterOrEqualVal, int smallerVal, int borderVal, BandDataMode? mode = null)
    {
        // The mode is chosen and dispatched the same way as in createBorderedIntMask.
        var bandDataMode = mode ?? BandDataHelper.DetermineMode(data.Info, editMode: true);
        return (DataRaster)Generics.Call(
            createThresholdBorderedIntMask<DummyBandData<int>>, data, threshold, greaterOrEqualVal, smallerVal, borderVal,
            BandDataHelper.GetBandDataType(RasterPixelType.PT_LONG, bandDataMode)
        );
    }


    /// <summary>
    /// Dispatches on the mask's band-data type, so the mask must hold int pixels for the cast in
    /// the helper to succeed.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> maskToPolygons(IBand mData, DataRaster? rData, double minArea, double minHoleArea, bool weed, BorderInfoMode borderInfoMode) =>
        (Dictionary<int, DMultiPolygonWithBorderInfo>)Generics.Call(maskToPolygonsGenHelper<DummyBandData<int>>, mData, rData,
                minArea, minHoleArea, weed,
                borderInfoMode,
                mData.GetBandDataType()
        );

    private static Dictionary<int, DMultiPolygonWithBorderInfo> maskToPolygonsGenHelper<TBandData>(IBand mData, DataRaster? rData, double minArea, double minHoleArea, bool weed, BorderInfoMode borderInfoMode)
        where TBandData : struct, IBandData<int> =>
        maskToPolygons((Band<int, TBandData>)mData, rData, minArea, minHoleArea, weed, borderInfoMode);

    /// <summary>
    /// Labels and traces regions of a framed int mask in one row-major pass. In the mask, 0 is
    /// background, 1 is untraced foreground, and values above 1 are labels equal to a dPolys index
    /// plus 2. Meeting a 1 after a non-positive pixel traces a new outer ring; leaving a positive
    /// run into a 0 traces a ring that is attached as a hole to the last seen label.
    /// </summary>
    public static Dictionary<int, DMultiPolygonWithBorderInfo> maskToPolygons<TBandData>(Band<int, TBandData> mData, DataRaster? rData, double minArea, double minHoleArea, bool weed, BorderInfoMode borderInfoMode)
        where TBandData : struct, IBandData<int>
    {
        var info = mData.Info;

        // The mask carries a one-pixel frame, so only the interior from 1 to Width-2 and Height-2
        // is scanned, and every neighbour of a scanned pixel is in range.
        int width = mData.Width - 2;
        int height = mData.Height - 2;

        using var mPixels = mData.GetPixels();


        var dPolys = new List<DSinglePolygonWithBorderInfoComposer>();

        for (int y = 1; y <= height; y++)
        {
            // Both trackers reset for each row: currentRegion holds the previous pixel's value,
            // and currentIndexOfPolygons holds the label of the region the scan is inside.
            int currentRegion = 0;
            int currentIndexOfPolygons = 0;

            for (int x = 1; x <= width; x++)
            {
                var mVal = mPixels[x, y];

                if (mVal == 0)
                {
                    if (currentRegion > 0)
                    {
                        //Region is done
                        int ringInx = dPolys.Count + 2;

                        // Tracing starts at the pixel above and to the left, heading Down, and
                        // gets the enclosing label plus the negated new label. For example, with
                        // three entries in dPolys the hole uses label 5.
                        var outterRing = computeRing(mData, rData, weed, borderInfoMode, x - 1, y - 1, currentIndexOfPolygons, -ringInx, Step.Down, out var borderInfoDOutterRing, out _, out _);

                        // Rings with three or fewer points are not kept as holes.
                        if (outterRing.Count > 3)
                        {
                            var ring = new DRing(outterRing.ToImmutableArray(), info.SpatRef);


                            var poly = dPolys[currentIndexOfPolygons - 2];
                            // The check negates the ring area, treating holes as having negative
                            // signed area; a minHoleArea of 0 or less keeps all holes.
                            if (minHoleArea <= 0 || -ring.Area >= minHoleArea)
                            {
                                poly.AddInRing(ring, borderInfoDOutterRing);
                            }
                        }
                        // The placeholder keeps dPolys indexed by label minus 2 even when no hole
                        // was kept; nulls are skipped when the result is built.
                        dPolys.Add(null!);

                    }
                    // A background pixel ends any enclosing region.
                    currentIndexOfPolygons = 0;
                }
                else if (mVal == 1)
                {
                    // A previous value of zero or below counts as outside, so a 1 there starts a
                    // new region; within a run, the existing label is kept.
                    if (currentRegion <= 0)
                    {
                        int ringInx = dPolys.Count + 2;

                        var outterRing = computeRing(mData, rData, weed, borderInfoMode, x - 1, y, ringInx, -ringInx, Step.Up, out var borderInfoDOutterRing, out _, out _);

                        var ring = new DRing(outterRing.ToImmutableArray(), info.SpatRef);
                        dPolys.Add(new DSinglePolygonWithBorderInfoComposer(ring, borderInfoDOutterRing));
                        currentIndexOfPolygons = ringInx;
                        // Storing the label in mVal makes the following 1 pixels of this run
                        // continue the region instead of starting new ones.
                        mVal = ringInx;
                    }
                }
                else if (mVal > 1)
                {
                    // Entering an already labelled pixel selects the polygon that gets the hole
                    // traced at the next 0.
                    currentIndexOfPolygons = mVal;
                }

                currentRegion = mVal;
            }
        }

        Dictionary<int, DMultiPolygonWithBorderInfo> binPolys = new();

        for (int i = 0; i < dPolys.Count; i++)
        {
            var poly = dPolys[i];
            if (poly is not null)
            {
                // minArea filters by the outer ring's area only; a value of 0 or less keeps all
                // polygons.
                if (minArea <= 0 || poly.Ring.Area >= minArea)
                {
                    var singlePoly = poly.BuildExteringRing(out var outBorderInfo);

                    DMultiPolygonBorderInfo? multipolyBorderInfo = null;
                    if (outBorderInfo is not null)
                    {
                        multipolyBorderInfo = new(new[] { outBorderInfo });
                    }

                    // The key and the ID are both the mask label, so mask pixels can be matched
                    // back to their polygons.
                    binPolys.Add(i + 2, new DMultiPolygonWithBorderInfo(new DMultiPolygon(singlePoly), i + 2, multipolyBorderInfo));
                }
            }
        }
        return binPolys;

    }

    /// <summary>
    /// Looks for one large ring by probing the middle row from the left and from the right, then
    /// the middle column from the top and from the bottom, tracing from the first pixel the checker
    /// reports. A later probe runs only while the best extent covers less than a quarter of the
    /// raster's pixels. A new ring replaces the best only if its extent is not smaller. Each probe
    /// stops at its first hit, and with no hit anywhere the result is null.
    /// </summary>
    public static List<DVector2> ComputeOuterDataRing(IBand band, bool weed, double? overrideNoDataValue)
    {
        using var pixels = band.GetPixels();

        var isNoData = pixels.GetSafeNoDataPixelChecker(overrideNoDataValue);

        var width = band.Info.Width;
        var height = band.Info.Height;

        Index2 start;
        Index2 end;
        var foundExtent = new IndexExtent(0, 0, 0, 0);
        List<DVector2> foundRing = null!;

        // The long multiplication keeps large rasters from overflowing int, since 50000 by 50000
        // pixels is 2.5 billion. A 1000 by 800 raster gives a limit of 200000 pixels.
        var minDefinedExtent = (long)width * height / 4;


        var y = height / 2;
        for (int x = 0; x < width; x++)
        {
            if (isNoData(x, y))
            {
                // Each probe passes its own start corner and Step; start and end come back as the
                // index extent used to compare candidates.
                var ring = ComputeRing(band.Info, isNoData, weed, x - 1, y, Step.Up, out start, out end);
                var extent = new IndexExtent(start, end);

                if (extent.TotalNumber < foundExtent.TotalNumber)
                {
                    break;
                }

                foundRing = ring;
                foundExtent = extent;

                break;
            }
        }

        if (foundExtent.TotalNumber < minDefinedExtent)
        {
            y = height / 2;
            for (int x = width - 1; x >= 0; x--)
            {
                if (isNoData(x, y))
                {
                    var ring = ComputeRing(band.Info, isNoData, weed, x, y - 1, Step.Down, out start, out end);
                    var extent = new IndexExtent(start, end);

                    if (extent.TotalNumber < foundExtent.TotalNumber)
                    {
                        break;
                    }

                    foundRing = ring;
                    foundExtent = extent;

                    break;
                }
            }
        }
        if (foundExtent.TotalNumber < minDefinedExtent)
        {
            var x = width / 2;
            for (y = 0; y < height; y++)
            {
                if (isNoData(x, y))
                {
                    var ring = ComputeRing(band.Info, isNoData, weed, x - 1, y - 1, Step.Right, out start, out end);
                    var extent = new IndexExtent(start, end);

                    if (extent.TotalNumber < foundExtent.TotalNumber)
                    {
                        break;
                    }

                    foundRing = ring;
                    foundExtent = extent;

                    break;
                }
            }
        }
        if (foundExtent.TotalNumber < minDefinedExtent)
        {
            var x = width / 2;
            for (y = height - 1; y >= 0; y--)
            {
                if (isNoData(x, y))
                {
                    var ring = ComputeRing(band.Info, isNoData, weed, x, y, Step.Left, out start, out end);
                    var extent = new IndexExtent(start, end);

                    if (extent.TotalNumber < foundExtent.TotalNumber)
                    {
                        break;
                    }

                    foundRing = ring;
                    foundExtent = extent;

                    break;
                }
            }
        }

        return foundRing;
    }

    /// <param name="breakThresh">In percent of total area. Set to 1 or above to disable.</param>
    public static DMultiPolygon? ComputeOuterDataRings(IBand band, double? overrideNoDataValue, double breakThresh)
    {
        // Collects every ring found by CheckRingsInRow into one multipolygon, or returns null when
        // none is found. With breakThresh below 1, rows are scanned in interleaved batches, and
        // scanning stops once the summed ring area exceeds that fraction of the raster area.
        using var pixels = band.GetPixels();

        var isNoData = pixels.GetSafeNoDataPixelChecker(overrideNoDataValue);

        var height = band.Info.Height;

        var foundRings = new List<DRing>(1);

        if (breakThresh >= 1)
            for (int y = 0; y < height; y++)
            {
                CheckRingsInRow(band.Info, isNoData, y, foundRings);
            }
        else
        {
            int rowBatchSize = 256;
            // For example, 3000 rows give 12 batches of 256 rows, visited as 0, 10, 1, 11, 2, 3
            // and so on up to 9, each batch read top to bottom.
            int rowBatchCount = MiscHelpers.DivRoundUp(height, rowBatchSize);

            int rowBatchSkip = 10;// polys tend to be concentrated towards the middle of the image; hence a scan | time matrix looks kind of like a striped V by starting to scan from the top and bottom;

            double area = 0;
            // The threshold is in squared map units: breakThresh 0.5 on 1000 by 1000 cells of 2 by
            // 2 units gives 2000000.
            double absBreakThreshArea = breakThresh * ((long)band.Info.Width * band.Info.Height) * band.Info.CellSize.X * band.Info.CellSize.Y;

            bool cont = true;
            for (int skipI = 0; cont && skipI < rowBatchSkip; skipI++)
            {
                for (int batchI = skipI; cont && batchI < rowBatchCount; batchI += rowBatchSkip)
                {
                    int rowBatchMinI = batchI * rowBatchSize;
                    int rowBatchMaxExI = Math.Min((batchI + 1) * rowBatchSize, height);
                    for (int y = rowBatchMinI; y < rowBatchMaxExI; y++)
                    {
                        int rowsBefore = foundRings.Count;
                        CheckRingsInRow(band.Info, isNoData, y, foundRings);
                        if (foundRings.Count > rowsBefore)
                        {
                            for (int i = rowsBefore; i < foundRings.Count; i++)
                            {
                                area += foundRings[i].Area;
                            }
                            // The check runs after each row that added rings, so a row is always
                            // finished before the scan stops.
                            if (area > absBreakThreshArea)
                            {
                                cont = false;
                                break;
                            }
                        }
                    }
                }
            }
        }
        if (foundRings.Count > 0)
        {
            return new DMultiPolygon(foundRings.Select(x => new DSinglePolygon(x)).ToImmutableArray());
        }
        return null;
    }

    /// <summary>
    /// Traces a new ring from each set pixel in row y that is not already inside a found ring.
    /// Crossings of the found rings with the row's map Y are gathered lazily, sorted and read as
    /// entry and exit pairs. A pixel whose left edge lies within minSep of an entry belongs to that
    /// ring, and in either case the scan jumps past the pair's exit.
    /// </summary>
    private static void CheckRingsInRow(RasterInformation bandInfo, Func<int, int, bool> isPixelSetFunc, int y, List<DRing> foundRings)
    {
        var width = bandInfo.Width;
        var mapY = bandInfo.PixelToMapY(y);

        List<double>? cutsAtY = null;
        int iInCutsAtY = 0;

        Index2 start, end;

        // This tolerance absorbs rounding between ring crossings and pixel edges, and equals a
        // fifth of a cell width.
        double minSep = 0.2 * bandInfo.CellSize.X;

        for (int x = 0; x < width; x++)
        {
            if (isPixelSetFunc(x, y))
            {
                // Cuts are computed only once a set pixel appears, so rows with none skip the ring
                // intersection work.
                if (cutsAtY is null)
                {
                    cutsAtY = new();
                    foreach (var ring in foundRings)
                    {
                        ring.getCutsAtY(ref cutsAtY, mapY);
                    }
                    cutsAtY.Sort();
                }

                var mapX = bandInfo.DPixelToMapX(x - 0.5);
                var foundAlreadyFound = false;
                // iInCutsAtY persists across pixels and only moves forward over entry cuts, since
                // x only increases.
                for (; iInCutsAtY < cutsAtY.Count; iInCutsAtY += 2)
                {
                    if (Math.Abs(cutsAtY[iInCutsAtY] - mapX) <= minSep)
                    {
                        foundAlreadyFound = true;
                        break;
                    }
                    if (cutsAtY[iInCutsAtY] > mapX)
                    {
                        break;
                    }
                }
                if (!foundAlreadyFound)
                {
                    var foundRing = new DRing(ComputeRing(bandInfo, isPixelSetFunc, weed: false, x - 1, y, Step.Up, out start, out end).ToImmutableArray(), bandInfo.SpatRef);

                    foundRings.Add(foundRing);
                    // The new ring's cuts are merged in and resorted so the jump below can use its
                    // exit.
                    foundRing.getCutsAtY(ref cutsAtY, mapY);
                    cutsAtY.Sort();
                }
                iInCutsAtY += 2;
                // Jumps to the pixel just past the exit cut; the loop's x++ then moves one pixel
                // further.
                x = bandInfo.MapToPixelX(cutsAtY[iInCutsAtY - 1] + minSep);
            }
        }
    }

    /// <summary>
    /// Returns true only when the 2D cross product is exactly zero, meaning the vectors are
    /// parallel in either orientation or one of them is zero; no tolerance is applied.
    /// </summary>
    private static bool isInSameDirection(DVector2 dir, double dirX, double dirY)
    {
        return Math.Abs(dirY * dir.X - dirX * dir.Y) == 0;
    }
    /// <summary>
    /// Initial direction handed to ring tracing together with its start position.
    /// </summary>
    public enum Step
    {
        Diag,
        Right,
        Left,
        Down,
        Up,
    }
}
