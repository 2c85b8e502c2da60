/*
 * Loads a global elevation raster from a fixed path under the program folder on first use and
 * keeps it in static fields. Heights are read by bilinear sampling at a map position. Loading
 * happens under a lock, and the loaded band is returned on later calls without taking the lock. A
 * failed load sets a flag, and every later load then throws at once.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public static class GlobalDemHelpers
{
    private static readonly object _lockObject = new();
    /// <summary>
    /// Set on any load failure. DisposeGlobalDEM does not clear it, so after one failure every
    /// later call throws without checking the file again.
    /// </summary>
    private static bool _noGlobalDemFile;

    private static DataRaster<short, SimpleBandData<short>>? _globalDem;
    private static BandPixels<short, SimpleBandData<short>>? _globalDemBand;

    /// <summary>
    /// ddPoint must be in the raster's own coordinate system, since it goes straight through the
    /// raster's map-to-pixel mapping and is sampled bilinearly at the fractional pixel.
    /// </summary>
    public static double GetGlobalHeight(DVector2 ddPoint)
    {
        BandPixels<short, SimpleBandData<short>> globalDem = GetGlobalDem();
        return globalDem.GetBilinear(globalDem.Info.MapToDPixelX(ddPoint.X), globalDem.Info.MapToDPixelY(ddPoint.Y));
    }

    public static BandPixels<short, SimpleBandData<short>> GetGlobalDem()
    {
        // This unlocked read is the fast path. The lock is taken only on the first load or after
        // DisposeGlobalDEM has cleared the field.
        return _globalDemBand ?? loadGlobalDem();
    }

    public static string GetGlobalDemFilePath()
    {
        string programDir = MiscHelpers.ProgramFolder;
        return Path.Combine(programDir, "Coordinate Systems", "Global DEM", "GlobalDEM.tif");
    }

    private static BandPixels<short, SimpleBandData<short>> loadGlobalDem()
    {
        lock (_lockObject)
        {
            // Checked again inside the lock because another thread may have finished loading while
            // this one waited.
            if (_globalDemBand is not null)
            {
                return _globalDemBand;
            }

            if (_noGlobalDemFile)
            {
                throw new Exception("No global DEM file found.");
            }

            try
            {
                string gDemFile = GetGlobalDemFilePath();
                if (File.Exists(gDemFile))
                {
                    _globalDem = (DataRaster<short, SimpleBandData<short>>)RasterCreator.OpenRasterFromFile(
                        gDemFile, false, NeverCreatePyramid.Instance, null, BandDataMode.Simple);
                    _globalDemBand = _globalDem[0].GetPixels();
                    return _globalDemBand;
                }

                _noGlobalDemFile = true;
                throw new Exception("No global DEM file found.");
            }
            catch (Exception e)
            {
                // This also catches the "not found" exception thrown just above, so callers always
                // get it wrapped in "Could not load global DEM."
                _noGlobalDemFile = true;
                throw new Exception("Could not load global DEM.", e);
            }
        }
    }

    public static void DisposeGlobalDEM()
    {
        lock (_lockObject)
        {
            // The band is disposed before the raster it was taken from.
            _globalDemBand?.Dispose();
            _globalDem?.Dispose();
            _globalDem = null;
            _globalDemBand = null;
        }
    }
}
