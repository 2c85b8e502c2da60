/*
 * Computes surface normals of an elevation band from a 3×3 neighbourhood with Sobel weights.
 * NormalComputer.Create dispatches through Generics.Call, passing the band's pixel and band-data
 * types, to build a NormalComputer for the concrete band. NormalComputerInfo precomputes cell
 * sizes in metres, the Z component and whether no-data neighbours must be replaced. The two
 * GetNormal overloads (whole pixels and bilinear samples) share one formula. They keep the
 * neighbour values in instance fields, so concurrent calls on one instance would overwrite each
 * other's values.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public static class NormalComputer
{
    public static INormalComputer Create(IBandPixels band, NormalComputerInfo info)
    {
        return (INormalComputer)Generics.Call<IBandPixels, NormalComputerInfo, INormalComputer>(
            createGenHelper<NumericConverters.DummyNumber, DummyBandData<NumericConverters.DummyNumber>>, band, info,
            new[] { band.Band.GetPixelType(), band.Band.GetBandDataType() });
    }

    private static INormalComputer createGenHelper<TPixelType, TBandData>(IBandPixels band, NormalComputerInfo info)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        // The cast throws InvalidCastException unless band really is a BandPixels of these two
        // types.
        return new NormalComputer<TPixelType, TBandData>((BandPixels<TPixelType, TBandData>)band, info);
    }
}



/// <summary>
/// Per-band constants for NormalComputer, computed once from the band's raster info, statistics and
/// the exaggeration.
/// </summary>
public readonly struct NormalComputerInfo
{
    public readonly double cellSizeX;           // geogr. Laenge eines Pixels in x-Richtung
    public readonly double cellSizeY;           // geogr. Laenge eines Pixels in y-Richtung
    public readonly double NZ;                  // -8*cellSizeX*cellSizeY/exaggeration; exaggeration sharpens the normals

    public readonly bool hasVoidPixels; // does dem contain hasVoidPixels


    public NormalComputerInfo(IBand band, double exaggeration)
    {
        var rasterInfo = band.Info;

        cellSizeX = rasterInfo.CellSize.X;
        cellSizeY = rasterInfo.CellSize.Y;

        // If statistics are missing or their no-data count is not exact, voids are assumed, so
        // GetNormal always checks neighbours for no-data.
        if (rasterInfo.HasNoDataVal)
        {
            var stats = band.TryGetStats();
            if (stats is not null && stats.noDataValCntIsAccurate)
            {
                hasVoidPixels = (stats.noDataValCnt > 0);
            }
            else
            {
                hasVoidPixels = true;
            }
        }
        else
        {
            hasVoidPixels = false;
        }

        // compute exact size of a pixel in meter if neccessary
        if (rasterInfo.SpatRef is not null && rasterInfo.SpatRef.IsGeographic())
        {
            DVector2 exactCellSize =
                QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMeterDegreeScale(rasterInfo.Extent.Center.Y);
            cellSizeX *= exactCellSize.X;
            cellSizeY *= exactCellSize.Y;
        }
        


        // Example: 10 m × 10 m cells and exaggeration 2 give NZ = −8·10·10/2 = −400. The gradient
        // terms also carry a factor 8·cellSizeX·cellSizeY, so the normal is proportional to
        // (dz/dx, −dz/dy, −1/exaggeration), and a larger exaggeration tilts it more.
        NZ = -8.0d * cellSizeX * cellSizeY / exaggeration;
    }
};


public class NormalComputer<TPixelType, TBandData> : INormalComputer
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    private readonly BandPixels<TPixelType, TBandData> demData;
    private readonly NormalComputerInfo info;

    public NormalComputer(BandPixels<TPixelType, TBandData> demData, NormalComputerInfo info)
    {
        this.demData = demData;
        this.info = info;
    }

    public bool HasValidValueAt(int X, int Y) { return demData.IsValidValue(X, Y); }

    /// <summary>
    /// Scratch values for the eight neighbours, named by their position in the 3×3 grid with the
    /// centre (4) left out.
    /// </summary>
    private double v0, v1, v2, v3, v5, v6, v7, v8;

    private int xm, ym, xp, yp;
    /// <summary>
    /// Returns the upward (0,0,1) for an index outside the band or a no-data centre. Otherwise it
    /// returns the unit normal computed from neighbours step pixels away.
    /// </summary>
    public DVector3 GetNormal(int X, int Y, int step = 1)
    {
        var normal = new DVector3(0.0, 0.0, 1.0);  // invalid index -> normal points up

        if (!demData.IsValidIndex(X, Y))
        {
            return normal;
        }

        double noData = demData.NoDataInfo.DoubleNoDataValue;
        val = demData.GetDouble(X, Y);
        if (val == noData)
        {
            return normal;
        }

        // At the low edge the neighbour clamps to 0, and at the high edge it falls back to the
        // centre. Either way the stencil turns one-sided there. Example: X = 0, step 1 puts xm on
        // the centre, so the x difference is half what the interior gives for the same slope.
        xm = X - step;
        xp = X + step;
        if (xm < 0)
        {
            xm = 0;
        }
        if (xp >= demData.Size.X)
        {
            xp = X;
        }

        ym = Y - step;
        yp = Y + step;
        if (ym < 0)
        {
            ym = 0;
        }
        if (yp >= demData.Size.Y)
        {
            yp = Y;
        }

        v0 = demData.GetDouble(xm, ym);
        v1 = demData.GetDouble(xm, Y);
        v2 = demData.GetDouble(xm, yp);
        v3 = demData.GetDouble(X, ym);
        v5 = demData.GetDouble(X, yp);
        v6 = demData.GetDouble(xp, ym);
        v7 = demData.GetDouble(xp, Y);
        v8 = demData.GetDouble(xp, yp);

        // A no-data neighbour takes the centre height, so it contributes no slope instead of a
        // jump to the no-data value.
        if (info.hasVoidPixels)
        {
            if (v0 == noData) v0 = val;
            if (v1 == noData) v1 = val;
            if (v2 == noData) v2 = val;
            if (v3 == noData) v3 = val;
            if (v5 == noData) v5 = val;
            if (v6 == noData) v6 = val;
            if (v7 == noData) v7 = val;
            if (v8 == noData) v8 = val;
        }

        // For a plane z = a·x + b·y with step 1 away from edges, X becomes 8·a·cellSizeX·cellSizeY
        // and Y becomes −8·b·cellSizeX·cellSizeY.
        normal.X = info.cellSizeY * ((v8 + 2.0 * v7 + v6) - v0 - 2.0 * v1 - v2);
        normal.Y = info.cellSizeX * ((v6 + 2.0 * v3 + v0) - v8 - 2.0 * v5 - v2);
        normal.Z = info.NZ;

        normal.Normalize();
        return normal;
    }



    private double dxm, dym, dxp, dyp;
    private double val;
    /// <summary>
    /// Same as the integer overload, but it samples with GetBilinear at fractional coordinates and
    /// has no index check of its own. Only a no-data centre gives the upward default.
    /// </summary>
    public DVector3 GetNormal(double X, double Y, double step = 1.0)
    {
        var normal = new DVector3(0.0, 0.0, 1.0);  // invalid index -> normal points up
        
        double noData = demData.NoDataInfo.DoubleNoDataValue;
        val = demData.GetBilinear(X, Y);
        if (val == noData)
        {
            return normal;
        }

        dxm = X - step;
        dxp = X + step;
        if (dxm < 0.0)
        {
            dxm = 0.0;
        }
        if (dxp >= demData.Size.X)
        {
            dxp = X;
        }

        dym = Y - step;
        dyp = Y + step;
        if (dym < 0.0)
        {
            dym = 0.0;
        }
        if (dyp >= demData.Size.Y)
        {
            dyp = Y;
        }

        v0 = demData.GetBilinear(dxm, dym);
        v1 = demData.GetBilinear(dxm, Y);
        v2 = demData.GetBilinear(dxm, dyp);
        v3 = demData.GetBilinear(X, dym);
        v5 = demData.GetBilinear(X, dyp);
        v6 = demData.GetBilinear(dxp, dym);
        v7 = demData.GetBilinear(dxp, Y);
        v8 = demData.GetBilinear(dxp, dyp);


        if (info.hasVoidPixels)
        {
            if (v0 == noData) v0 = val;
            if (v1 == noData) v1 = val;
            if (v2 == noData) v2 = val;
            if (v3 == noData) v3 = val;
            if (v5 == noData) v5 = val;
            if (v6 == noData) v6 = val;
            if (v7 == noData) v7 = val;
            if (v8 == noData) v8 = val;
        }

        normal.X = info.cellSizeY * ((v8 + 2.0 * v7 + v6) - v0 - 2.0 * v1 - v2);
        normal.Y = info.cellSizeX * ((v6 + 2.0 * v3 + v0) - v8 - 2.0 * v5 - v2);
        normal.Z = info.NZ;

        normal.Normalize();
        return normal;
    }
}
