/*
 * Abstract base for setters that write one constant into a band's pixels, plus factories that
 * append one setter per band to a caller's list. The CreateSetToConst overloads take one value per
 * band, and the nullable overloads give a band no setter when its entry is null. CreateSetToNoData
 * uses each band's own no-data value. A null raster or band adds nothing and raises no error.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public abstract class BandValSetter
{
    public abstract IBandPixels Band { get; }
    public abstract RasterInformation RasterInfo { get; }

    public abstract double UsedValue { get; set; }

    public abstract void SetPixel(int x, int y);

    /// <summary>
    /// The value count must equal BandCount, and a null array throws as well. Example: a 3-band
    /// raster with {0, 128, 255} gets three setters, and band i writes val[i].
    /// </summary>
    public static void CreateSetToConst(List<BandValSetter> addToList, RasterPixels raster, params double[] val)
    {
        if (raster is null)
        {
            return;
        }
        if (val is null || val.Length != raster.BandCount)
        {
            throw new Exception("Dimension of Value does not match BandCount of raster!");
        }

        for (int ch = 0; ch < val.Length; ch++)
        {
            addToList.Add(raster[ch].CreateBandValSetter(val[ch]));
        }
    }
    /// <summary>
    /// Example: {1.0, null, 3.0} on 3 bands appends only two setters, for bands 0 and 2. List
    /// positions then no longer match band indices.
    /// </summary>
    public static void CreateSetToConst(List<BandValSetter> addToList, RasterPixels raster, params double?[] val)
    {
        if (raster is null)
        {
            return;
        }
        if (val is null || val.Length != raster.BandCount)
        {
            throw new Exception("Dimension of Value does not match BandCount of raster!");
        }

        double tmpVal;
        for (int ch = 0; ch < val.Length; ch++)
        {
            if (val[ch].HasValue)
            {
                tmpVal = val[ch].Value;
                addToList.Add(raster[ch].CreateBandValSetter(tmpVal));
            }
        }
    }
    /// <summary>
    /// Same length check as the double overload; each band gets its int value.
    /// </summary>
    public static void CreateSetToConst(List<BandValSetter> addToList, RasterPixels raster, params int[] val)
    {
        if (raster is null)
        {
            return;
        }
        if (val is null || val.Length != raster.BandCount)
        {
            throw new Exception("Dimension of Value does not match BandCount of raster!");
        }

        for (int ch = 0; ch < val.Length; ch++)
        {
            addToList.Add(raster[ch].CreateBandValSetter(val[ch]));
        }
    }
    /// <summary>
    /// Null entries are skipped, as in the nullable double overload.
    /// </summary>
    public static void CreateSetToConst(List<BandValSetter> addToList, RasterPixels raster, params int?[] val)
    {
        if (raster is null)
        {
            return;
        }
        if (val is null || val.Length != raster.BandCount)
        {
            throw new Exception("Dimension of Value does not match BandCount of raster!");
        }

        int tmpVal;
        for (int ch = 0; ch < val.Length; ch++)
        {
            if (val[ch].HasValue)
            {
                tmpVal = val[ch].Value;
                addToList.Add(raster[ch].CreateBandValSetter(tmpVal));
            }
        }
    }

    /// <summary>
    /// Bands are handled in order, and each must have a no-data value. If band 2 lacks one, the
    /// setters for bands 0 and 1 are already in the list when the exception is thrown.
    /// </summary>
    public static void CreateSetToNoData(List<BandValSetter> addToList, RasterPixels raster)
    {
        if (raster is null)
        {
            return;
        }

        for (int ch = 0; ch < raster.BandCount; ch++)
        {
            CreateSetToNoData(addToList, raster[ch]);
        }
    }

    public static void CreateSetToNoData(List<BandValSetter> addToList, IBandPixels bandPixels)
    {
        if (bandPixels is null)
        {
            return;
        }
        if (!bandPixels.Info.HasNoDataVal)
        {
            throw new Exception("Cannot create SetToNoData PixelProcessor, because noDataVal is not set!");
        }

        addToList.Add(bandPixels.CreateBandValSetter(bandPixels.Info.DoubleNoDataValue));
    }
}
