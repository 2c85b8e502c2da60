using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

/// <summary>
/// Static, lazily loaded lookups of geoid undulation from one EGM96 grid shared by every caller and
/// guarded by a single lock.
/// </summary>
public static class GeoidHelpers
{
    /// <summary>
    /// Ellipsoid height = geoid height + undulation; the point's own spatial reference decides
    /// whether a WGS84 reprojection is applied first.
    /// </summary>
    public static DPoint GeoidToEllipsoid(DPoint point)
    {
        double z = GetGeoidUndulation(point.Vec2, point.SpatRef);
        return new DPoint(point.Vec2, point.Z + z, point.SpatRef);
    }

    public static DPoint EllipsoidToGeoid(DPoint point)
    {
        double z = GetGeoidUndulation(point.Vec2, point.SpatRef);
        return new DPoint(point.Vec2, point.Z - z, point.SpatRef);
    }

    /// <summary>
    /// These overloads take the position as WGS84 longitude/latitude and change Z on the passed
    /// value, which is also returned.
    /// </summary>
    public static DVector3 GeoidToEllipsoid(DVector3 ddPoint)
    {
        double z = GetGeoidUndulation(ddPoint.getVec2());
        ddPoint.Z += z;
        return ddPoint;
    }

    public static DVector3 EllipsoidToGeoid(DVector3 ddPoint)
    {
        double z = GetGeoidUndulation(ddPoint.getVec2());
        ddPoint.Z -= z;
        return ddPoint;
    }

    /// <summary>
    ///     Gets the geoid undulation in meters.
    /// </summary>
    public static double GetGeoidUndulation(DVector2 point, ISpatRef spatRef)
    {
        return GetGeoidUndulation(point, spatRef, out _, out _);
    }

    /// <summary>
    ///     Gets geoid undulation using best available coordinate handling.
    ///     Transforms point to WGS84 first, then queries undulation.
    /// </summary>
    /// <param name="point">Point in the specified CRS</param>
    /// <param name="spatRef">Spatial reference of the input point</param>
    /// <param name="ellipsoidHeightDiff">Height difference from source ellipsoid to WGS84</param>
    /// <param name="wgs84Undulation">Undulation value at the WGS84 position</param>
    /// <returns>Total undulation (includes both WGS84 undulation and ellipsoid height diff)</returns>
    public static double GetGeoidUndulation(DVector2 point, ISpatRef spatRef,
        out double ellipsoidHeightDiff, out double wgs84Undulation)
    {
        using IReprojectionTransform? rpt = SpatRefHelpers.IsEqualOrCannotTransform(spatRef, SpatRefHelpers.GcsWgs84)
            ? null
            : SpatRefHelpers.GetReprojectionTransform(spatRef, SpatRefHelpers.GcsWgs84);
        // The transform is disposed by the using declaration once this call returns, so it must
        // not be kept by the callee.
        return GetGeoidUndulation(point, rpt, out ellipsoidHeightDiff, out wgs84Undulation);
    }

    /// <summary>
    ///     Gets geoid undulation using best available coordinate handling.
    ///     Transforms point to WGS84 first, then queries undulation.
    /// </summary>
    /// <param name="point">Point in the specified CRS</param>
    /// <param name="toWgs84Transform">The reprojection transform, or null if the spatial reference has no transform to WGS84</param>
    /// <param name="ellipsoidHeightDiff">Height difference from source ellipsoid to WGS84</param>
    /// <param name="wgs84Undulation">Undulation value at the WGS84 position</param>
    /// <returns>Total undulation (includes both WGS84 undulation and ellipsoid height diff)</returns>
    public static double GetGeoidUndulation(DVector2 point, IReprojectionTransform? toWgs84Transform,
        out double ellipsoidHeightDiff, out double wgs84Undulation)
    {
        DVector2 wgs84Position;
        if (toWgs84Transform is not null)
        {
            // Transforming at height 0 makes the resulting Z the offset between the source
            // ellipsoid and WGS84, which is subtracted from the undulation.
            DVector3 wgs84Height = toWgs84Transform.Transform3D(new DVector3(point, 0));
            wgs84Position = wgs84Height.getVec2();
            ellipsoidHeightDiff = wgs84Height.Z;
        }
        else
        {
            wgs84Position = point;
            ellipsoidHeightDiff = 0;
        }

        wgs84Undulation = GetGeoidUndulation(wgs84Position);
        // Example: an ellipsoid offset of 1.5 m and a grid undulation of 40 m give 38.5 m.
        return wgs84Undulation - ellipsoidHeightDiff;
    }

    /// <summary>
    /// The X and Y values are mapped straight to grid pixels, so they must be in the grid's own
    /// longitude/latitude frame.
    /// </summary>
    public static double GetGeoidUndulation(DVector2 ddPoint)
    {
        BandPixels<float, SimpleBandData<float>> egm96undulation = getGeoidUndulation();
        return egm96undulation.GetBilinear(egm96undulation.Info.MapToDPixelX(ddPoint.X),
            egm96undulation.Info.MapToDPixelY(ddPoint.Y));
    }

    private static BandPixels<float, SimpleBandData<float>> getGeoidUndulation()
    {
        // Reading the cached band without the lock keeps repeated lookups cheap; the lock is only
        // taken while the band is still null.
        return _egm96undulationband ?? loadUndulation();
    }

    private static readonly string[] possibleFileNames = ["us_nga_egm96_15.tif", "egm96_15.gtx"];

    private static readonly object _lockObject = new();

    private static bool _noUndulationFile;

    private static DataRaster<float, SimpleBandData<float>>? _egm96undulation;
    private static BandPixels<float, SimpleBandData<float>>? _egm96undulationband;

    private static BandPixels<float, SimpleBandData<float>> loadUndulation()
    {
        lock (_lockObject)
        {
            // Checked again under the lock so that concurrent first callers open the file only
            // once.
            if (_egm96undulationband is not null)
            {
                return _egm96undulationband;
            }

            // A failed load is remembered and later calls throw at once; DisposeUndulation does
            // not reset this flag.
            if (_noUndulationFile)
            {
                throw new Exception("No undulation file found.");
            }

            try
            {
                string projDataFolder = SpatRefHelpers.GetProjDataFolderPath();

                // The first name found in the PROJ data folder wins, in the order of the array.
                foreach (string possibleFileName in possibleFileNames)
                {
                    string undulationFilePath = Path.Combine(projDataFolder, possibleFileName);
                    if (File.Exists(undulationFilePath))
                    {
                        _egm96undulation = (DataRaster<float, SimpleBandData<float>>)RasterCreator.OpenRasterFromFile(
                            undulationFilePath, false, NeverCreatePyramid.Instance, null, BandDataMode.Simple);
                        _egm96undulationband = _egm96undulation[0].GetPixels();
                        return _egm96undulationband;
                    }
                }

                _noUndulationFile = true;
                throw new Exception("No undulation file found.");
            }
            catch (Exception e)
            {
                _noUndulationFile = true;
                throw new Exception("Could not load GeoidUndulation.", e);
            }
        }
    }

    /// <summary>
    /// After disposal the next lookup reloads the grid, because both fields are cleared under the
    /// same lock.
    /// </summary>
    public static void DisposeUndulation()
    {
        lock (_lockObject)
        {
            _egm96undulationband?.Dispose();
            _egm96undulation?.Dispose();
            _egm96undulation = null;
            _egm96undulationband = null;
        }
    }
}
