/*
 * Shifts 2D coordinates by offsets read from two raster grids, one for X and one for Y. Each
 * offset is sampled bilinearly at the point and multiplied by shiftFactor. The forward direction
 * applies the shifts directly. The inverse starts by subtracting them and then refines the result.
 * The rasters are held through SharedUsage, so copies made for other threads share the same opened
 * files while each copy keeps its own pixel accessors. The static factory places the shift between
 * reprojections into and out of geographic systems.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public sealed class GridShiftTransformation : ICoordTransform
{
    /// <summary>
    /// When true, dx is added to X and dy is subtracted from Y. When false, the opposite signs are
    /// used with iterative refinement.
    /// </summary>
    private readonly bool forward;
    private readonly SharedUsage<DataRaster> xShiftRaster;
    private readonly SharedUsage<DataRaster> yShiftRaster;
    private readonly int xShiftBandIndex;
    private readonly int yShiftBandIndex;
    private readonly IBandPixels xShift;
    private readonly IBandPixels yShift;
    /// <summary>
    /// Multiplies every sampled grid value. The factory passes 1/3600, so a grid value of 3.6 moves
    /// the coordinate by 0.001.
    /// </summary>
    private readonly double shiftFactor;
    /// <summary>
    /// A sampled value equal to the grid's no-data value makes the transform fail with NaN output.
    /// </summary>
    private readonly double xNDV;
    private readonly double yNDV;

    public GridShiftTransformation(bool forward,
        SharedUsageOffer<DataRaster> xShiftRasterOffer, int xShiftBandIndex,
        SharedUsageOffer<DataRaster> yShiftRasterOffer, int yShiftBandIndex, double shiftFactor)
    {
        this.forward = forward;

        // Taking the offers gives this instance its own share of each raster, which Dispose
        // releases.
        xShiftRaster = xShiftRasterOffer.Take();
        yShiftRaster = yShiftRasterOffer.Take();
        this.xShiftBandIndex = xShiftBandIndex;
        this.yShiftBandIndex = yShiftBandIndex;
        xShift = xShiftRaster.Resource[xShiftBandIndex].GetPixels();
        yShift = yShiftRaster.Resource[yShiftBandIndex].GetPixels();
        this.shiftFactor = shiftFactor;
        xNDV = xShift.Info.DoubleNoDataValue;
        yNDV = yShift.Info.DoubleNoDataValue;
    }
    
    public GridShiftTransformation(bool forward,
        string xShiftFile, int xShiftBand, string yShiftFile, int yShiftBand, double shiftFactor)
    {
        this.forward = forward;

        this.xShiftBandIndex = xShiftBand;
        this.yShiftBandIndex = yShiftBand;
        // Opened through the default shared pool, so other transforms on the same file can reuse
        // the opened raster.
        xShiftRaster = RasterCreator.OpenRasterFromFileShared(SharedRastersPool.Default, xShiftFile);
        xShift = xShiftRaster.Resource[xShiftBandIndex].GetPixels();
        yShiftRaster = RasterCreator.OpenRasterFromFileShared(SharedRastersPool.Default, yShiftFile);
        yShift = yShiftRaster.Resource[yShiftBandIndex].GetPixels();
        this.shiftFactor = shiftFactor;
        xNDV = xShift.Info.DoubleNoDataValue;
        yNDV = yShift.Info.DoubleNoDataValue;
    }

    #region ICoordTransform

    public DVector2 Transform(DVector2 vec)
    {
        // vec is reused as the out target. On failure the NaN result is discarded and an exception
        // is thrown.
        if (!TryTransform(vec, out vec))
        {
            throw new CoordTransformException("Coordinate exceeds shift grid");
        }

        return vec;
    }

    public bool TryTransform(DVector2 inVec, out DVector2 outVec)
    {
        RasterInformation xShiftInfo = xShift.Info;
        RasterInformation yShiftInfo = yShift.Info;

        // Each grid uses its own georeference for the pixel mapping, so the X and Y grids may
        // differ in extent or resolution.
        double dx = xShift.GetBilinear(xShiftInfo.MapToDPixelX(inVec.X), xShiftInfo.MapToDPixelY(inVec.Y));
        if (dx == xNDV)
        {
            outVec = new DVector2(double.NaN, double.NaN);
            return false;
        }

        double dy = yShift.GetBilinear(yShiftInfo.MapToDPixelX(inVec.X), yShiftInfo.MapToDPixelY(inVec.Y));
        if (dy == yNDV)
        {
            outVec = new DVector2(double.NaN, double.NaN);
            return false;
        }
        
        if (forward)
        {
            outVec.X = inVec.X + dx * shiftFactor;
            // Y takes the opposite sign to X. For example, dx 3.6 and dy 1.8 with factor 1/3600
            // give X + 0.001 and Y − 0.0005.
            outVec.Y = inVec.Y - dy * shiftFactor;
        }
        else
        {
            // The first guess for the inverse uses the shifts sampled at the input point itself.
            outVec.X = inVec.X - dx * shiftFactor;
            outVec.Y = inVec.Y + dy * shiftFactor;

            // Three fixed-point rounds resample the shifts at the current estimate and recompute
            // it from inVec, so applying the forward shift to the result lands close to inVec. If
            // any estimate leaves grid coverage, the transform fails.
            for (int i = 0; i < 3; ++i)
            {
                dx = xShift.GetBilinear(xShiftInfo.MapToDPixelX(outVec.X), xShiftInfo.MapToDPixelY(outVec.Y));
                if (dx == xNDV)
                {
                    outVec = new DVector2(double.NaN, double.NaN);
                    return false;
                }

                dy = yShift.GetBilinear(yShiftInfo.MapToDPixelX(outVec.X), yShiftInfo.MapToDPixelY(outVec.Y));
                if (dy == yNDV)
                {
                    outVec = new DVector2(double.NaN, double.NaN);
                    return false;
                }
                
                outVec.X = inVec.X - dx * shiftFactor;
                outVec.Y = inVec.Y + dy * shiftFactor;
            }
        }

        return true;
    }

    public bool SetSpatRef => false;

    public ISpatRef? TargetSpatRef => null;

    #endregion

    #region IDispose

    public void Dispose()
    {
        // The pixel accessors are disposed before the raster shares are released.
        xShift.Dispose();
        yShift.Dispose();
        xShiftRaster.Dispose();
        yShiftRaster.Dispose();
    }

    #endregion

    public IEnumerable<ICoordTransform> GetSingleTransforms()
    {
        yield return this;
    }

    /// <summary>
    /// Builds the chain source → its geographic system (skipped if already geographic) → grid shift
    /// at 1/3600 → the target's geographic system → target (skipped if geographic).
    /// </summary>
    public static ICoordTransform CreateLosLasGridShiftTransformation(ISpatRef fromSR, ISpatRef toSR, string wgs84losFile, int wgs84losBand, string wgs84lasFile, int wgs84lasBand, bool forward)
    {
        List<ICoordTransform> transforms = [];

        ISpatRef fromGcs = fromSR.GetGcs();
        if (!fromSR.IsGeographic())
        {
            transforms.Add(SpatRefHelpers.GetReprojectionTransform(fromSR, fromGcs));
        }
        
        transforms.Add(new GridShiftTransformation(forward,
            wgs84losFile, wgs84losBand, wgs84lasFile, wgs84lasBand, 1.0 / 3600));
        
        if (!toSR.IsGeographic())
        {
            transforms.Add(SpatRefHelpers.GetReprojectionTransform(toSR.GetGcs(), toSR));
        }

        // When both systems are geographic, only the grid shift is present and it is returned
        // unwrapped.
        if (transforms.Count == 1)
        {
            return transforms[0];
        }

        return new CombinedCoordTransform([.. transforms]);
    }

    public bool CanCreateFasterApproxTransform => false;

    #region ICoordTransform

    /// <summary>
    /// No approximation is made. This returns a copy that shares the same rasters, with toPoints
    /// null and mustBeUsed true.
    /// </summary>
    public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[]? toPoints, out bool mustBeUsed)
    {
        mustBeUsed = true;
        toPoints = null;
        return new GridShiftTransformation(forward,
            xShiftRaster.OfferShare(), xShiftBandIndex, yShiftRaster.OfferShare(), yShiftBandIndex, shiftFactor);
    }

    public ICoordTransform CreateVersionForOtherThread()
    {
        return new GridShiftTransformation(forward,
            xShiftRaster.OfferShare(), xShiftBandIndex, yShiftRaster.OfferShare(), yShiftBandIndex, shiftFactor);
    }

    /// <summary>
    /// extent, size and spatRef are ignored, and a plain shared copy is returned.
    /// </summary>
    public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
    {
        return new GridShiftTransformation(forward,
            xShiftRaster.OfferShare(), xShiftBandIndex, yShiftRaster.OfferShare(), yShiftBandIndex, shiftFactor);
    }

    #endregion
}
