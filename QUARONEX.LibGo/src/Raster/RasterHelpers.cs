/*
 * Collects static raster helpers: pixel-type facts (bytes per pixel, value ranges, default and
 * suggested no-data values, promotion of two types), conversions between map extents and pixel
 * indices on a cell grid, world-file and .aux.xml sidecar writing, band-mapping text conversion,
 * and tile-level cell-size lookup. The temp folder and the TMS cache folder are held in static
 * fields that are resolved lazily. A setter stores a folder and clears its checked flag. The next
 * getter call then checks the drive type once and may replace the folder. ClampToPixelType builds
 * on GetPossibleMinMax, so a range end that equals the no-data value is already excluded when
 * clamping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Raster;

public static class RasterHelpers
{
    public const int ShowStatsComputationProgressMinSize = 3602;

    /// <summary>
    /// The band mapping entry of a target channel that takes no source band.
    /// </summary>
    public const int NotMapped = -1;

    /// <summary>
    /// Default no-data values per storage type: signed integer types take their minimum, unsigned
    /// types take zero, and floating types take their most negative finite value.
    /// </summary>
    public const long DefaultLongNoDataVal = -9223372036854775808;
    public const ulong DefaultULongNoDataVal = 0;
    public const double DefaultDoubleNoDataVal = double.MinValue;
    public const float DefaultFloatNoDataVal = float.MinValue;
    public const int DefaultIntNoDataVal = int.MinValue;
    public const uint DefaultUIntNoDataVal = 0;
    public const short DefaultShortNoDataVal = short.MinValue;
    public const ushort DefaultUShortNoDataVal = 0;
    public const byte DefaultByteNoDataVal = 0;
    public const sbyte DefaultSByteNoDataVal = sbyte.MinValue;
    public const byte DefaultU1NoDataVal = 0;
    public const byte DefaultU2NoDataVal = 0;
    public const byte DefaultU4NoDataVal = 0;
    public static readonly Half DefaultHalfNoDataVal = Half.MinValue;

    private const double SPHERICAL_RADIUS = 6378137;
    private const double MAX_GM = 20037508.342789244;

    #region Temp path stuff

    /// <summary>
    /// Null until first requested or set; the paired flag records whether the drive-type check has
    /// run for the current value.
    /// </summary>
    private static string? tempFolder;
    private static bool checkedTempFolder;

    private static string? tmsCacheFolder;
    private static bool checkedTmsCacheFolder;

    /// <summary>
    /// On non-Linux systems a fixed folder is preferred when CheckDirectoryExists finds it.
    /// Otherwise a "QUARONEXLibGoTemp" subfolder of the system temp path is returned; it is not
    /// created here.
    /// </summary>
    private static string GetDefaultTempFolder()
    {
        if (!EnvironmentHelper.IsLinux)
        {
            if (QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(@"D:\Temp\TempRasters", 200))
                return @"D:\Temp\TempRasters";
        }
        return Path.Combine(Path.GetTempPath(), "QUARONEXLibGoTemp");
    }

    /// <summary>
    /// Resolves the TMS cache root in three tiers. A fixed folder is used as is when found
    /// (non-Linux only). Otherwise the "GAFTMSCache" subfolder of the user's Documents folder is
    /// used, and if that cannot be used, the same subfolder of the system temp path.
    /// </summary>
    private static string GetDefaultTmsFolder()
    {
        if (!EnvironmentHelper.IsLinux)
        {
            if (QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(@"D:\Temp\TempRasters\TMS_Cache", 200))
                return @"D:\Temp\TempRasters\TMS_Cache";
        }

        string? folder;
        try
        {
            // This can throw exceptions like
            // PlatformNotSupportedException: The current OS does not have a concept of special folders.
            folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // GetFolderPath can return an empty string when the folder does not exist. That case
            // falls through to the temp path, just like a thrown exception.
            if (string.IsNullOrEmpty(folder) || !QUARONEX.LibGo.Helpers.FileHelpers.CheckDirectoryExists(folder, 200))
            {
                folder = null;
            }
            else
            {
                // Only fixed or RAM drives are accepted, so a Documents folder that lies on a
                // network or removable drive is not used as cache storage.
                switch (QUARONEX.LibGo.Helpers.FileHelpers.GetPathDriveType(folder))
                {
                    case DriveType.Fixed:
                    case DriveType.Ram:
                        break;
                    default:
                        folder = null;
                        break;
                }
            }
        }
        catch
        {
            folder = null;
        }

        if (folder == null)
        {
            folder = Path.GetTempPath();
        }

        // The subfolder name is appended only on the Documents and temp paths; the fixed-folder
        // branch above returns its path unchanged.
        return Path.Combine(folder, "GAFTMSCache");
    }

    #endregion


    /// <summary>
    /// Builds a name that includes the tile folder for files ending in .dt0, .dt1 or .dt2
    /// (case-insensitive). It returns null for any other extension, and when the parent folder's
    /// name is not four characters starting with E or W.
    /// </summary>
    public static string? GetDtedName(this string filePath)
    {
        string? ret = null;
        if (!(filePath.EndsWith(".dt0", StringComparison.InvariantCultureIgnoreCase) ||
              filePath.EndsWith(".dt1", StringComparison.InvariantCultureIgnoreCase) ||
              filePath.EndsWith(".dt2", StringComparison.InvariantCultureIgnoreCase))
           )
            return ret;

        // Takes the last segment of the directory by splitting on the last backslash.
        var folderName = Path.GetDirectoryName(filePath)!
            .Substring(Path.GetDirectoryName(filePath)!.LastIndexOf('\\') + 1);
        if (folderName.Length != 4)
            return ret;

        if (!(folderName.ToUpper().StartsWith('E') || folderName.ToUpper().StartsWith('W')))
            return ret;
        // Example: a file "n45.dt1" in folder "E012" yields "E012n45.dt1", the folder name
        // directly followed by the file name.
        ret = folderName + Path.GetFileName(filePath);
        return ret;
    }

    /// <summary>
    /// Storage size in whole bytes: PT_U1, PT_U2 and PT_U4 still report 1 even though their values
    /// fit in fewer bits.
    /// </summary>
    public static int GetBytesPerPixel(RasterPixelType pixelType)
    {
        switch (pixelType)
        {
            case RasterPixelType.PT_DOUBLE:
            case RasterPixelType.PT_Int64:
            case RasterPixelType.PT_UInt64:
                return 8;
            case RasterPixelType.PT_ULONG:
            case RasterPixelType.PT_LONG:
            case RasterPixelType.PT_FLOAT:
                return 4;
            case RasterPixelType.PT_USHORT:
            case RasterPixelType.PT_SHORT:
            case RasterPixelType.PT_HALF:
                return 2;
            case RasterPixelType.PT_U1:
            case RasterPixelType.PT_U2:
            case RasterPixelType.PT_U4:
            case RasterPixelType.PT_UCHAR:
            case RasterPixelType.PT_CHAR:
                return 1;
            default:
                return -1; // unknown
        }
    }


    /// <summary>
    /// Widens each type's default no-data value to a double. Unknown types throw instead of
    /// returning a sentinel. PT_Int64 yields -9223372036854775808 as a double, and the unsigned
    /// types yield 0.
    /// </summary>
    public static double GetDefaultNoDataValue(this RasterPixelType pixelType)
    {
        switch (pixelType)
        {
            case RasterPixelType.PT_Int64:
                return Int64.MinValue;
            case RasterPixelType.PT_UInt64:
                return UInt64.MinValue;
            case RasterPixelType.PT_DOUBLE:
                return DefaultDoubleNoDataVal;
            case RasterPixelType.PT_FLOAT:
                return DefaultFloatNoDataVal;
            case RasterPixelType.PT_HALF:
                return (double)DefaultHalfNoDataVal;
            // PT_LONG and PT_ULONG are the 4-byte types here (see GetBytesPerPixel), so they take
            // the 32-bit int and uint values.
            case RasterPixelType.PT_LONG:
                return DefaultIntNoDataVal;
            case RasterPixelType.PT_ULONG:
                return UInt32.MinValue;
            case RasterPixelType.PT_SHORT:
                return Int16.MinValue;
            case RasterPixelType.PT_USHORT:
                return UInt16.MinValue;
            case RasterPixelType.PT_CHAR:
                return SByte.MinValue;
            case RasterPixelType.PT_U1:
                return 0;
            case RasterPixelType.PT_U2:
                return 0;
            case RasterPixelType.PT_U4:
                return 0;
            case RasterPixelType.PT_UCHAR:
                return 0;
            default:
                throw new Exception("Invalid PixelType");
        }
    }

    /// <summary>
    /// Snaps to the grid that passes through the coordinate origin (0, 0).
    /// </summary>
    public static DVector2 GetSnappedOrigin(DVector2 origin, DVector2 cellsize)
    {
        return GetSnappedOrigin(origin, cellsize, new DVector2(0d, 0d));
    }

    /// <summary>
    /// Moves origin down onto the grid of cellsize that passes through snapping.
    /// </summary>
    public static DVector2 GetSnappedOrigin(DVector2 origin, DVector2 cellsize, DVector2 snapping)
    {
        // Floor rounds toward negative infinity, not toward zero. Example with cellsize 10: origin
        // 105.3 with snapping 0 gives 100; with snapping 2 it gives 102; origin -3 gives -10.
        return new DVector2(snapping.X + Math.Floor((origin.X - snapping.X) / cellsize.X) * cellsize.X,
            snapping.Y + Math.Floor((origin.Y - snapping.Y) / cellsize.Y) * cellsize.Y);
    }

    /// <summary>
    /// Compares only the cell sizes of the two rasters, axis by axis, using a relative tolerance
    /// rather than exact equality.
    /// </summary>
    public static bool HasIdenticalCellSize(RasterInformation raster1, RasterInformation raster2)
    {
        var cellSize1x = raster1.CellSize.X;
        var cellSize2x = raster2.CellSize.X;
        cellSize2x.SwapIfNec(ref cellSize1x);
        // After SwapIfNec has ordered the pair, the test rejects only when the ratio of the first
        // to the second exceeds 1 by more than 1e-6. Example: 10.000005 against 10 gives 5e-7 and
        // passes.
        if (cellSize1x / cellSize2x - 1d > 1e-6)
            return false;

        var cellSize1y = raster1.CellSize.Y;
        var cellSize2y = raster2.CellSize.Y;
        cellSize2y.SwapIfNec(ref cellSize1y);
        if (cellSize1y / cellSize2y - 1d > 1e-6)
            return false;
        return true;
    }

    /// <summary>
    /// Applies the same relative cell-size test as HasIdenticalCellSize, but to two bare cell-size
    /// vectors.
    /// </summary>
    public static bool IsIdenticalCellSize(DVector2 cellSize1, DVector2 cellSize2)
    {
        var cellSize1x = cellSize1.X;
        var cellSize2x = cellSize2.X;
        cellSize2x.SwapIfNec(ref cellSize1x);
        if (cellSize1x / cellSize2x - 1d > 1e-6)
            return false;

        var cellSize1y = cellSize1.Y;
        var cellSize2y = cellSize2.Y;
        cellSize2y.SwapIfNec(ref cellSize1y);
        if (cellSize1y / cellSize2y - 1d > 1e-6)
            return false;
        return true;
    }

    /// <summary>
    /// Besides equal cell sizes, requires that the extents' minimum corners differ by a whole
    /// number of cells, within 0.01 of a cell, so that the cell borders of both grids line up.
    /// </summary>
    public static bool HasIdenticalCellSizeAndCellBorders(RasterInformation raster1, RasterInformation raster2)
    {
        var cellSize1x = raster1.CellSize.X;
        var cellSize2x = raster2.CellSize.X;
        cellSize2x.SwapIfNec(ref cellSize1x);
        if (cellSize1x / cellSize2x - 1d > 1e-6)
            return false;
        // Example with cell size 10: Min.X values 100 and 130 give a diff of 3.0 and pass; 100 and
        // 135 give 3.5, which is 0.5 from an integer, and fail.
        var diff = Math.Abs(raster1.Extent.Min.X - raster2.Extent.Min.X) / cellSize2x;
        var isInt = Math.Abs(Math.Round(diff) - diff);
        if (isInt > 0.01)
            return false;

        var cellSize1y = raster1.CellSize.Y;
        var cellSize2y = raster2.CellSize.Y;
        cellSize2y.SwapIfNec(ref cellSize1y);
        if (cellSize1y / cellSize2y - 1d > 1e-6)
            return false;
        diff = Math.Abs(raster1.Extent.Min.Y - raster2.Extent.Min.Y) / cellSize2y;
        isInt = Math.Abs(Math.Round(diff) - diff);
        if (isInt > 0.01)
            return false;
        
        return true;
    }


    /// <summary>
    /// Converts a map extent to an inclusive pixel index range. The first index is the top-left
    /// cell (Min.X, Max.Y) and the second is the bottom-right cell, which matches GetRasterExtent.
    /// </summary>
    public static IndexExtent GetIndexExtent(this Extent extent, RasterInformation rasterInfo)
    {
        // Moving half a cell inward samples the centre of each corner cell, so an extent edge that
        // lies exactly on a cell border does not pull in the neighbouring cell.
        var i1 = rasterInfo.MapToPixel(extent.Min.X + rasterInfo.CellSize.X / 2d,
            extent.Max.Y - rasterInfo.CellSize.Y / 2d);
        var i2 = rasterInfo.MapToPixel(extent.Max.X - rasterInfo.CellSize.X / 2d,
            extent.Min.Y + rasterInfo.CellSize.Y / 2d);
        return new IndexExtent(i1, i2);
    }

    /// <summary>
    /// Reverses GetIndexExtent. With indices treated as cell centres, the ±0.5 offsets reach the
    /// outer edges of the corner cells. Start.Y is the top row, so it supplies the maximum Y.
    /// </summary>
    public static Extent GetRasterExtent(IndexExtent indexExtent, RasterInformation rasterInfo)
    {
        var i1 = new DVector2(rasterInfo.DPixelToMapX(indexExtent.Start.X - 0.5),
            rasterInfo.DPixelToMapY(indexExtent.End.Y + 0.5));
        var i2 = new DVector2(rasterInfo.DPixelToMapX(indexExtent.End.X + 0.5),
            rasterInfo.DPixelToMapY(indexExtent.Start.Y - 0.5));
        return new Extent(i1, i2);
    }

    /// <summary>
    /// Rasters with RPC parameters have no plain affine footprint, so their outline is computed
    /// from the RPC model instead of the raster's own extent polygon.
    /// </summary>
    public static DMultiPolygon GetExtentPolygon(RasterInformation rasterInformation)
    {
        if (rasterInformation.RpcParameters == null)
            return rasterInformation.GetExtentPolygon();
        return QUARONEX.LibGo.Data.Helpers.GeoHelpers.GetRpcExtent(rasterInformation);
    }

    /// <summary>
    /// Writes the six-line world file: X cell size, two zero rotation terms, negative Y cell size,
    /// then the X and Y of the upper-left pixel centre. The "R" format writes doubles so that they
    /// parse back to the same value.
    /// </summary>
    public static void createWorldFile(DVector2 origin, DVector2 cellSize, int Width, int Height, string fullPath)
    {
        var _writer = new StreamWriter(fullPath);
        _writer.WriteLine(cellSize.X.ToString("R", CultureInfo.InvariantCulture));
        _writer.WriteLine(0.0);
        _writer.WriteLine(0.0);
        _writer.WriteLine((-cellSize.Y).ToString("R", CultureInfo.InvariantCulture));
        // origin is treated as the lower-left corner. Example: origin (1000, 2000), cell size (10,
        // 10), Height 100 gives the centre (1005, 2995).
        _writer.WriteLine((origin.X + 0.5 * cellSize.X).ToString("R", CultureInfo.InvariantCulture));
        _writer.WriteLine((origin.Y + Height * cellSize.Y - 0.5 * cellSize.Y).ToString("R", CultureInfo.InvariantCulture));

        _writer.Close();
        _writer.Dispose();
    }

    /// <summary>
    /// The same world-file layout, but the caller passes the upper-left pixel centre directly, so
    /// no height is needed.
    /// </summary>
    public static void createWorldFile(DVector2 upperLeftPixelCenter, DVector2 cellSize, string fullPath)
    {
        var _writer = new StreamWriter(fullPath);
        _writer.WriteLine(cellSize.X.ToString("R", CultureInfo.InvariantCulture));
        _writer.WriteLine(0.0);
        _writer.WriteLine(0.0);
        _writer.WriteLine((-cellSize.Y).ToString("R", CultureInfo.InvariantCulture));
        _writer.WriteLine(upperLeftPixelCenter.X.ToString("R", CultureInfo.InvariantCulture));
        _writer.WriteLine(upperLeftPixelCenter.Y.ToString("R", CultureInfo.InvariantCulture));

        _writer.Close();
        _writer.Dispose();
    }

    public static void CreateSpatRefPamXml(string rasterFile, QUARONEX.LibGo.CoordinateSystems.ISpatRef spatRef)
    {
        if (spatRef == null)
            return;
        using (var aux = new StreamWriter(rasterFile + ".aux.xml"))
        {
            aux.Write("<PAMDataset><SRS>" + XmlHelper.EncodeXmlConform(spatRef.GetSpatRefWkt()) + "</SRS></PAMDataset>");
        }
    }

    /// <summary>
    /// True only when the path has a non-empty directory part that exists and a non-empty file
    /// name. The file itself need not exist, and any exception thrown while parsing the path yields
    /// false.
    /// </summary>
    public static bool IsValidFilePath(string? filePath)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            string? dir = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(dir))
                return false;
            if (string.IsNullOrEmpty(Path.GetFileName(filePath)))
                return false;
            return Directory.Exists(dir);
        }
        catch{}
        return false;
    }

    /// <summary>
    /// Returns the last path segment as the raster's display name. Null or empty input is returned
    /// unchanged, and so is the input on any exception, after a warning is logged.
    /// </summary>
    public static string? GetRasterName(string? filePath)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
                return filePath;
            // Trailing slashes and backslashes are trimmed first, so a path that ends in a
            // separator still has a last segment to return.
            return QUARONEX.LibGo.Helpers.PathEx.GetFileName(filePath.TrimEnd('/', '\\'));
        }
        catch (Exception e)
        {
            QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(e, "GetRasterName failed.");
            return filePath;
        }
    }   

    /// <summary>
    /// Case-insensitive substring check for "password" or "userpwd" anywhere in the path, such as
    /// inside a connection string.
    /// </summary>
    public static bool IsSecretFilePath(string? filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            return false;

        return filePath.IndexOf("password", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
               filePath.IndexOf("userpwd", StringComparison.InvariantCultureIgnoreCase) >= 0;
    }


    /// <summary>
    /// Clearing the checked flag makes the next GetTmpFolderPath call check the drive type of the
    /// new folder again.
    /// </summary>
    public static void SetTmpFolderPath(string folder)
    {
        checkedTempFolder = false;
        tempFolder = folder;
    }
    
    /// <summary>
    /// Resolves the temp folder in stages: the default is applied when none is set, then a one-time
    /// drive check runs (non-Linux), then the folder is created if needed, with the system temp
    /// subfolder as the fallback at each failing stage. The fallback folder is created without a
    /// try, so an exception there reaches the caller.
    /// </summary>
    public static string GetTmpFolderPath(bool createFolder = true)
    {
        if (tempFolder == null)
            tempFolder = GetDefaultTempFolder();

        string? result = tempFolder;
        // The check runs once per set value. A folder that is not on a fixed or RAM drive is
        // replaced for good by the system temp subfolder.
        if (!checkedTempFolder)
        {
            if (!EnvironmentHelper.IsLinux)
            {
                switch (QUARONEX.LibGo.Helpers.FileHelpers.GetPathDriveType(tempFolder))
                {
                    case DriveType.Fixed:
                    case DriveType.Ram:
                        break;
                    default:
                        result = Path.Combine(Path.GetTempPath(), "QUARONEXLibGoTemp");
                        tempFolder = result;
                        break;
                }
            }
            checkedTempFolder = true;
        }

        // A creation failure is not thrown; it clears result, which sends control into the
        // fallback branch below.
        if (createFolder && !string.IsNullOrEmpty(result) && !Directory.Exists(result))
        {
            try
            {
                Directory.CreateDirectory(result);
            }
            catch
            {
                result = null;
            }
        }

        // With createFolder false, a folder that does not exist is still returned as long as the
        // path string is non-empty.
        if (string.IsNullOrEmpty(result))
        {
            result = Path.Combine(Path.GetTempPath(), "QUARONEXLibGoTemp");
            tempFolder = result;
            checkedTempFolder = true;

            if (createFolder && !Directory.Exists(result))
                Directory.CreateDirectory(result);
        }

        return result;
    }
    
    /// <summary>
    /// Never creates the folder, unlike the parameterless GetTmpFolderPath call.
    /// </summary>
    [Obsolete("Use GetTmpFolderPath() instead.")]
    public static string TempFolder => GetTmpFolderPath(false);

    /// <summary>
    /// Gets a free random file name with the given extension inside the temp folder, creating that
    /// folder first if it is missing.
    /// </summary>
    public static string getNewTempRasterFilePath(string ext)
    {
        return QUARONEX.LibGo.Helpers.FileHelpers.getFreeRandomFilePath(GetTmpFolderPath(), ext, false);
    }
    
    /// <summary>
    /// Clearing the checked flag makes the next GetTmsChacheFolderPath call check the drive type of
    /// the new folder again.
    /// </summary>
    public static void SetTmsChacheFolderPath(string folder)
    {
        checkedTmsCacheFolder = false;
        tmsCacheFolder = folder;
    }
    
    /// <summary>
    /// Follows the same stages as GetTmpFolderPath, except that every fallback is
    /// GetDefaultTmsFolder rather than the system temp subfolder.
    /// </summary>
    public static string GetTmsChacheFolderPath(bool createFolder = true)
    {
        if (tmsCacheFolder == null)
            tmsCacheFolder = GetDefaultTmsFolder();

        string? result = tmsCacheFolder;
        if (!checkedTmsCacheFolder)
        {
            if (!EnvironmentHelper.IsLinux)
            {
                switch (QUARONEX.LibGo.Helpers.FileHelpers.GetPathDriveType(tmsCacheFolder))
                {
                    case DriveType.Fixed:
                    case DriveType.Ram:
                        break;
                    default:
                        // The replacement comes from the default chain, whose Documents branch
                        // already requires a fixed or RAM drive.
                        result = GetDefaultTmsFolder();
                        tmsCacheFolder = result;
                        break;
                }
            }
            checkedTmsCacheFolder = true;
        }

        if (createFolder && !string.IsNullOrEmpty(result) && !Directory.Exists(result))
        {
            try
            {
                Directory.CreateDirectory(result);
            }
            catch
            {
                result = null;
            }
        }

        if (string.IsNullOrEmpty(result))
        {
            // Creation of this fallback is not wrapped in a try, so an exception from it reaches
            // the caller.
            result = GetDefaultTmsFolder();
            tmsCacheFolder = result;
            checkedTmsCacheFolder = true;

            if (createFolder && !Directory.Exists(result))
                Directory.CreateDirectory(result);
        }

        return result;
    }

    /// <summary>
    /// Deletes cache files in the top level of the TMS cache folder whose last write is more than a
    /// year old. It never creates the folder. A file that cannot be deleted is logged at debug
    /// level and skipped; any other failure is logged as a warning and ends the cleanup.
    /// </summary>
    public static void CleanTmsCacheFolder()
    {
        try
        {
            var folder = GetTmsChacheFolderPath(false);
            if (Directory.Exists(folder))
            {
                var files = QUARONEX.LibGo.Helpers.FileHelpers.GetFiles(folder, "*.cache;*.cachetmp;*.3dcache;*.3dcachetmp",
                    null,
                    SearchOption.TopDirectoryOnly);
                // UTC on both sides of the comparison, so changes of local time zone or daylight
                // saving do not shift the cutoff.
                var oldDate = DateTime.UtcNow.AddYears(-1);
                foreach (var file in files)
                {
                    try
                    {
                        if (File.GetLastWriteTimeUtc(file) < oldDate)
                            File.Delete(file);
                    }
                    catch (Exception e)
                    {
                        QUARONEX.LibGo.Helpers.GlobalLog.LogDebug(e, $"Failed to delete old cache file {file}.");
                    }
                }
            }
        }
        catch (Exception e)
        {
            QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(e, "Problem cleaning TMS cache folder.");
        }
    }


    /// <summary>
    /// Walks the pixels between two map points with Bresenham's integer line algorithm, after
    /// mapping both points to fractional raster coordinates. It yields lazily, in order from point1
    /// toward point2, including both end cells.
    /// </summary>
    public static IEnumerable<Index2> EnumeratePixels(RasterInformation rasterInfo, DVector2 point1, DVector2 point2)
    {
        point1 = rasterInfo.MapToRasterf(point1);
        point2 = rasterInfo.MapToRasterf(point2);

        // The cast truncates toward zero, so a coordinate of 2.9 becomes column 2.
        int x0 = (int)point1.X;
        int y0 = (int)point1.Y;
        int x1 = (int)point2.X;
        int y1 = (int)point2.Y;
        int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
        int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
        int err = dx + dy, e2; /* error value e_xy */

        var width = rasterInfo.Width;
        var height = rasterInfo.Height;

        // The walk stops as soon as it leaves the raster. A segment that starts outside yields
        // nothing, and one that leaves the raster ends at the edge.
        while (x0 >= 0 && x0 < width && y0 >= 0 && y0 < height)
        {
            yield return new Index2(x0, y0);
            if (x0 == x1 && y0 == y1) break;
            // Example from (0,0) to (3,1): dx 3, dy -1, err starts at 2. It yields (0,0), (1,0),
            // (2,1) and (3,1); at the third step e2 is 2, so both x and y advance.
            e2 = 2 * err;
            if (e2 >= dy)
            {
                err += dy; x0 += sx;
            } /* e_xy+e_x > 0 */
            if (e2 <= dx)
            {
                err += dx; y0 += sy;
            } /* e_xy+e_y < 0 */
        }
    }

    /// <summary>
    /// Collects every pixel touched by a polyline, after reprojecting it into the raster's spatial
    /// reference. Each segment of each part is walked separately with EnumeratePixels, and the
    /// results are gathered in a UniqueList.
    /// </summary>
    public static UniqueList<Index2> GetPixelsAlongLine(this RasterInformation rasterInfo, DPolyline line)
    {
        var pl = line.Reproject(rasterInfo.SpatRef) as DPolyline;

        var res = new UniqueList<Index2>();

        // When the reprojection does not produce a DPolyline, the cast gives null and an empty
        // list is returned.
        if (pl == null) 
            return res;
        foreach (var l in pl.Lines)
        {
            for (int i = 0; i < l.PointCount - 1; i++)
            {
                res.AddRange(EnumeratePixels(rasterInfo, l.Points[i], l.Points[i + 1]));
            }
        }

        return res;
    }


    /// <summary>
    /// Picks a pixel type that can hold values of both inputs. This relies on the enum order: the
    /// higher-valued type of the two wins, except for a signed and unsigned pair of equal width,
    /// which is widened.
    /// </summary>
    public static RasterPixelType GetCombinedPixelType(RasterPixelType pixelType1, RasterPixelType pixelType2)
    {
        if (pixelType1 == pixelType2)
            return pixelType1;
        // PT_HALF takes part only as PT_FLOAT, so mixing half with any other type yields at least
        // a float. Two PT_HALF inputs were already returned unchanged above.
        if (pixelType1 == RasterPixelType.PT_HALF)
            pixelType1 = RasterPixelType.PT_FLOAT;
        if (pixelType2 == RasterPixelType.PT_HALF)
            pixelType2 = RasterPixelType.PT_FLOAT;
        // After the swap, pixelType1 holds the higher enum value, which the pair checks below
        // expect in the signed slot.
        if (pixelType1 < pixelType2)
            MiscHelpers.Swap(ref pixelType1, ref pixelType2);
        if (pixelType2 == RasterPixelType.PT_UNKNOWN)
            return RasterPixelType.PT_UNKNOWN;

        // Examples: PT_CHAR with PT_UCHAR gives PT_SHORT, and PT_LONG with PT_ULONG gives
        // PT_DOUBLE, because neither signed type covers the other's unsigned range.
        if (pixelType1 == RasterPixelType.PT_CHAR && pixelType2 == RasterPixelType.PT_UCHAR)
            return RasterPixelType.PT_SHORT;
        if (pixelType1 == RasterPixelType.PT_SHORT && pixelType2 == RasterPixelType.PT_USHORT)
            return RasterPixelType.PT_LONG;
        if (pixelType1 == RasterPixelType.PT_LONG && pixelType2 == RasterPixelType.PT_ULONG)
            return RasterPixelType.PT_DOUBLE;
        if (pixelType1 == RasterPixelType.PT_Int64 && pixelType2 == RasterPixelType.PT_UInt64)
            return RasterPixelType.PT_DOUBLE;

        return pixelType1;
    }

    /// <summary>
    /// Keeps the given type and no-data value when that value survives
    /// RasterInformation.GetValidValue unchanged. Otherwise it suggests a type and a no-data value,
    /// widening narrow integer types so that the new no-data value lies outside the original value
    /// range.
    /// </summary>
    public static void SuggestPixelTypeAndNoDataValue(RasterPixelType pixelType, double? noDataValue,
        out RasterPixelType sugPixelType, out double sugNoDataValue)
    {
        // A null noDataValue, or one that GetValidValue changes (for example one out of range for
        // the type), drops through to the suggestion table.
        if (noDataValue.HasValue && RasterInformation.GetValidValue(pixelType, noDataValue.Value) == noDataValue.Value)
        {
            sugPixelType = pixelType;
            sugNoDataValue = noDataValue.Value;
            return;
        }

        // Examples: PT_UCHAR becomes PT_USHORT with 65535, a value that no byte pixel can hold,
        // and PT_U1, PT_U2 and PT_U4 become PT_UCHAR with 255. Unknown types throw
        // NotSupportedException.
        switch (pixelType)
        {
            case RasterPixelType.PT_CHAR:
                sugPixelType = RasterPixelType.PT_SHORT;
                sugNoDataValue = DefaultShortNoDataVal;
                break;
            case RasterPixelType.PT_DOUBLE:
                sugPixelType = pixelType;
                sugNoDataValue = DefaultDoubleNoDataVal;
                break;
            case RasterPixelType.PT_FLOAT:
                sugPixelType = pixelType;
                sugNoDataValue = DefaultFloatNoDataVal;
                break;
            case RasterPixelType.PT_HALF:
                sugPixelType = pixelType;
                sugNoDataValue = (double)Half.MinValue;
                break;
            // The 64-bit types keep their type but take the 32-bit int.MinValue and uint.MaxValue
            // as no-data values.
            case RasterPixelType.PT_Int64:
                sugPixelType = pixelType;
                sugNoDataValue = DefaultIntNoDataVal;
                break;
            case RasterPixelType.PT_LONG:
                sugPixelType = pixelType;
                sugNoDataValue = DefaultIntNoDataVal;
                break;
            case RasterPixelType.PT_SHORT:
                sugPixelType = RasterPixelType.PT_LONG;
                sugNoDataValue = DefaultIntNoDataVal;
                break;
            case RasterPixelType.PT_U1:
            case RasterPixelType.PT_U2:
            case RasterPixelType.PT_U4:
                sugPixelType = RasterPixelType.PT_UCHAR;
                sugNoDataValue = 0xFF;
                break;
            case RasterPixelType.PT_UCHAR:
                sugPixelType = RasterPixelType.PT_USHORT;
                sugNoDataValue = 0xFFFF;
                break;
            case RasterPixelType.PT_UInt64:
                sugPixelType = pixelType;
                sugNoDataValue = uint.MaxValue;
                break;
            case RasterPixelType.PT_ULONG:
                sugPixelType = pixelType;
                sugNoDataValue = uint.MaxValue;
                break;
            case RasterPixelType.PT_USHORT:
                sugPixelType = RasterPixelType.PT_ULONG;
                sugNoDataValue = uint.MaxValue;
                break;
            default:
                throw new NotSupportedException("Invalid PixelType");
        }
    }

    /// <summary>
    /// Convenience overload that discards the fallback value.
    /// </summary>
    public static void GetPossibleMinMax(RasterPixelType pixelType, double? noDataValue, out double possibleMinValue,
        out double possibleMaxValue)
    {
        GetPossibleMinMax(pixelType, noDataValue, out possibleMinValue, out possibleMaxValue, out _);
    }

    /// <summary>
    /// Returns the full value range of the pixel type. With a no-data value given, a range end
    /// equal to it is pulled in by one step, and fallbackValue receives a nearby value different
    /// from no-data, to stand in for real data that collides with it. Without a no-data value,
    /// fallbackValue stays NaN.
    /// </summary>
    public static void GetPossibleMinMax(RasterPixelType pixelType, double? noDataValue, out double possibleMinValue,
        out double possibleMaxValue, out double fallbackValue)
    {
        fallbackValue = double.NaN;
        switch (pixelType)
        {
            case RasterPixelType.PT_CHAR:
                possibleMinValue = SByte.MinValue;
                possibleMaxValue = SByte.MaxValue;
                break;
            case RasterPixelType.PT_DOUBLE:
                possibleMinValue = DefaultDoubleNoDataVal;
                possibleMaxValue = double.MaxValue;
                break;
            case RasterPixelType.PT_FLOAT:
                possibleMinValue = DefaultFloatNoDataVal;
                possibleMaxValue = float.MaxValue;
                break;
            case RasterPixelType.PT_HALF:
                possibleMinValue = (double)Half.MinValue;
                possibleMaxValue = (double)Half.MaxValue;
                break;
            case RasterPixelType.PT_LONG:
                possibleMinValue = DefaultIntNoDataVal;
                possibleMaxValue = int.MaxValue;
                break;
            case RasterPixelType.PT_SHORT:
                possibleMinValue = DefaultShortNoDataVal;
                possibleMaxValue = short.MaxValue;
                break;
            case RasterPixelType.PT_U1:
                possibleMinValue = 0;
                possibleMaxValue = 1;
                break;
            case RasterPixelType.PT_U2:
                possibleMinValue = 0;
                possibleMaxValue = 3;
                break;
            case RasterPixelType.PT_U4:
                possibleMinValue = 0;
                possibleMaxValue = 15;
                break;
            case RasterPixelType.PT_UCHAR:
                possibleMinValue = 0;
                possibleMaxValue = byte.MaxValue;
                break;
            case RasterPixelType.PT_ULONG:
                possibleMinValue = 0;
                possibleMaxValue = uint.MaxValue;
                break;
            case RasterPixelType.PT_Int64:
                possibleMinValue = DefaultLongNoDataVal;
                possibleMaxValue = long.MaxValue;
                break;
            case RasterPixelType.PT_UInt64:
                possibleMinValue = 0;
                possibleMaxValue = ulong.MaxValue;
                break;
            case RasterPixelType.PT_USHORT:
                possibleMinValue = 0;
                possibleMaxValue = ushort.MaxValue;
                break;
            default:
                throw new NotSupportedException("Invalid PixelType");
        }

        // Three cases per type: no-data at the maximum, at the minimum, or inside the range. In
        // the first two, the moved range end is also the fallback.
        if (noDataValue != null)
        {
            if (pixelType == RasterPixelType.PT_DOUBLE)
            {
                // Floating Point Error handling
                double currNoDataValue = noDataValue.Value;
                // Starting from double.Epsilon and doubling each pass makes the step grow until it
                // is large enough to change the value. Near double.MaxValue, small steps are lost
                // to rounding, so the loop runs until the step approaches the spacing of
                // neighbouring doubles at that magnitude.
                double epsilon = double.Epsilon;

                if (possibleMaxValue == currNoDataValue)
                {
                    do
                    {
                        possibleMaxValue -= epsilon;
                        epsilon *= 2;
                    } while (possibleMaxValue == currNoDataValue);

                    fallbackValue = possibleMaxValue;
                }
                else if (possibleMinValue == currNoDataValue)
                {
                    do
                    {
                        possibleMinValue += epsilon;
                        epsilon *= 2;
                    } while (possibleMinValue == currNoDataValue);

                    fallbackValue = possibleMinValue;
                }
                else
                {
                    // Inside the range the fallback steps toward zero: below a positive no-data
                    // value, above zero or a negative one. Example: 100.0 gives the nearest double
                    // below 100.
                    if (currNoDataValue > 0)
                        epsilon *= -1;

                    fallbackValue = currNoDataValue;
                    do
                    {
                        fallbackValue += epsilon;
                        epsilon *= 2;
                    } while (fallbackValue == currNoDataValue);
                }
            }
            else if (pixelType == RasterPixelType.PT_FLOAT)
            {
                // Floating Point Error handling
                float currNoDataValue = (float)noDataValue.Value;
                // Works in float precision, because the doubled range ends and the no-data value
                // must be compared as floats; a double-precision step would vanish when the result
                // is cast to float.
                float epsilon = float.Epsilon;
                float closestToMax = (float)possibleMaxValue;
                float closestToMin = (float)possibleMinValue;
                float fallback;

                if (closestToMax == currNoDataValue)
                {
                    do
                    {
                        closestToMax -= epsilon;
                        epsilon *= 2;
                    } while (closestToMax == currNoDataValue);

                    fallback = closestToMax;
                }
                else if (closestToMin == currNoDataValue)
                {
                    do
                    {
                        closestToMin += epsilon;
                        epsilon *= 2;
                    } while (closestToMin == currNoDataValue);

                    fallback = closestToMin;
                }
                else
                {
                    if (currNoDataValue > 0)
                        epsilon *= -1;

                    fallback = currNoDataValue;
                    do
                    {
                        fallback += epsilon;
                        epsilon *= 2;
                    } while (fallback == currNoDataValue);
                }

                // The float results are widened back into the double outputs, so the caller gets
                // values that are exactly representable as floats.
                possibleMaxValue = closestToMax;
                possibleMinValue = closestToMin;
                fallbackValue = fallback;
            }
            else
            {
                // Integer types step by exactly 1. Example for PT_USHORT: no-data 65535 gives max
                // 65534 and fallback 65534; no-data 0 gives min 1 and fallback 1.
                if (possibleMaxValue == noDataValue.Value)
                {
                    possibleMaxValue -= 1;
                    fallbackValue = possibleMaxValue;
                }
                else if (possibleMinValue == noDataValue.Value)
                {
                    possibleMinValue += 1;
                    fallbackValue = possibleMinValue;
                }
                else
                {
                    // Example: no-data 500 gives 499; a no-data value of 0 or below steps up, so 0
                    // on PT_SHORT gives 1.
                    fallbackValue = noDataValue.Value > 0 ? noDataValue.Value - 1 : noDataValue.Value + 1;
                }
            }
        }
    }

    /// <summary>
    /// Clamps into the range left over after the no-data value is excluded at the ends. Example:
    /// PT_UCHAR with no-data 255 turns 300 into 254, not 255.
    /// </summary>
    public static double ClampToPixelType(RasterInformation rasterInformation, double val)
    {
        GetPossibleMinMax(rasterInformation.PixelType, rasterInformation.NullableNoDataValue, out var min,
            out var max);
        return MiscHelpers.Clamp(val, min, max);
    }

    /// <summary>
    /// Round-trips the value through the pixel type's CLR type, chosen at run time via
    /// RasterInformation.GetPixelType, so the result is the value as that type would store it.
    /// </summary>
    public static double ConvertToPixelType(RasterPixelType pixelType, double val)
    {
        return (double)Generics.Call<double, double>(convertToPixelTypeGenHelper<double>, val,
            new[] { RasterInformation.GetPixelType(pixelType) });
    }

    private static double convertToPixelTypeGenHelper<TPixelType>(double val) where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
    {
        return Helpers.Generic.ToDouble(Helpers.Generic.FromDouble<TPixelType>(val));
    }

    /// <summary>
    /// Returns the default mapping when there are no 'duplicate' band indices.
    /// We assume that all input bands have a mapped band.
    /// Example: we assume that the output has 4 bands:
    /// 0, 1, 2, 3
    /// </summary>
    public static int[] GetDefaultMapping(this int bandCount)
    {
        // A bandCount of 0 gives an empty array.
        var defMapping = new int[bandCount];
        for (int i = 0; i < defMapping.Length; i++)
        {
            defMapping[i] = i;
        }
        return defMapping;
    }

    /// <summary>
    /// A null mapping counts as the default. Otherwise its length must equal bandCount and every
    /// entry must equal its own position.
    /// </summary>
    public static bool IsDefaultMapping(int[]? bandMapping, int bandCount)
    {
        if (bandMapping == null)
        {
            return true;
        }
        else if (bandMapping.Length != bandCount)
        {
            return false;
        }

        for (int i = 0; i < bandMapping.Length; i++)
        {
            if (bandMapping[i] != i)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Null or empty counts as valid. Otherwise each entry must lie in [0, bandCount), so an entry
    /// of NotMapped (-1) makes the mapping invalid here.
    /// </summary>
    public static bool IsValidMapping(int[]? bandMapping, int bandCount)
    {
        if (bandMapping == null || bandMapping.Length == 0)
            return true;

        foreach (var idx in bandMapping)
        {
            if (idx < 0 || idx >= bandCount)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Writes the mapping 1-based, separated by "; ". Example: {0, 2, 1} becomes "1; 3; 2", and a
    /// NotMapped entry appears as "0".
    /// </summary>
    public static string GetBandMappingString(int[]? bandMapping)
    {
        if (bandMapping == null || bandMapping.Length == 0)
            return string.Empty;

        var res = new System.Text.StringBuilder();
        for (int i = 0; i < bandMapping.Length; i++)
        {
            if (i > 0)
                res.Append("; ");
            res.Append((bandMapping[i] + 1).ToString(CultureInfo.InvariantCulture));
        }
            

        return res.ToString();
    }

    /// <summary>
    /// Parses the text form written by GetBandMappingString back into 0-based indices. Blank input
    /// yields a null mapping and true. On a bad entry it returns false, with bandMapping left
    /// partly filled.
    /// </summary>
    public static bool TryParseBandMapping(string str, out int[]? bandMapping)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            bandMapping = null;
            return true;
        }

        // Empty entries are dropped, so "1;;2" parses to two entries. NumberStyles.Any accepts the
        // spaces that follow each separator.
        var items = str.Split(';', StringSplitOptions.RemoveEmptyEntries);
        bandMapping = new int[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            if (int.TryParse(items[i], NumberStyles.Any, CultureInfo.InvariantCulture, out int idx))
            {
                bandMapping[i] = idx - 1;
            }
            else
            {
                // Example: "1; x" fails on the second item, after index 0 has already been
                // written.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the cell size of the web-mercator tile level, from level 0 to level 24, that lies
    /// nearest to cellSize; each level halves the cell size.
    /// </summary>
    public static double FindClosestMBTilesCellSize(double cellSize, int blockSize = 256)
    {
        const double maxGm = MAX_GM;
        // Level 0 spans twice MAX_GM in blockSize pixels. For 256 that is about 156543.03 per
        // pixel, level 1 about 78271.52, and so on.
        double res = maxGm * 2 / blockSize;
        double ret = res;
        double diffs = double.MaxValue;
        // The strict comparison keeps the lower level on an exact tie. A blockSize of 0 would make
        // res infinite.
        for (int level = 0; level < 25; level++)
        {
            double currCs = res / (1 << level);
            double diff = Math.Abs(cellSize - currCs);
            if (diff < diffs)
            {
                diffs = diff;
                ret = currCs;
            }
        }
        return ret;
    }

    /// <summary>
    /// Finds the level whose cell size, cellSizeLevel0 doubled per level, lies nearest to cellSize
    /// over levels 0 to 24, and reports that level. Unlike FindClosestMBTilesCellSize, higher
    /// levels here are coarser.
    /// </summary>
    public static double FindClosestLevelCellSize(this double cellSizeLevel0, double cellSize, out int level)
    {
        double ret = cellSizeLevel0;
        double diffs = double.MaxValue;
        level = -1;
        for (int currLevel = 0; currLevel < 25; currLevel++)
        {
            // Example with cellSizeLevel0 0.5 and cellSize 3: the candidates 0.5, 1, 2, 4 differ
            // by 2.5, 2, 1, 1, and the tie keeps 2 at level 2.
            double currCs = cellSizeLevel0 * (1 << currLevel);
            double diff = Math.Abs(cellSize - currCs);
            if (diff < diffs)
            {
                diffs = diff;
                ret = currCs;
                level = currLevel;
            }
        }

        return ret;
    }

    /// <summary>
    /// Picks a no-data value that lies outside the known data range, at one end of the type's
    /// range. It returns null when the data cover both ends or, for integer types, when no min/max
    /// is known. Float, double and half return their default no-data value when min/max is unknown.
    /// </summary>
    public static double? DetermineNoDataValue(RasterPixelType pixelType, MinMax? knownMinMax)
    {
        switch (pixelType)
        {
            case RasterPixelType.PT_U1:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                        if (knownMinMax.Value.Max < 1)
                            return 1;
                    }

                    break;
                }
            case RasterPixelType.PT_U2:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                        if (knownMinMax.Value.Max < 3)
                            return 3;
                    }

                    break;
                }
            case RasterPixelType.PT_U4:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                        if (knownMinMax.Value.Max < 15)
                            return 15;
                    }

                    break;
                }
            case RasterPixelType.PT_UCHAR:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                        if (knownMinMax.Value.Max < 255)
                            return 255;
                    }

                    break;
                }
            case RasterPixelType.PT_CHAR:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > SByte.MinValue)
                            return DefaultSByteNoDataVal;
                        if (knownMinMax.Value.Max < SByte.MaxValue)
                            return sbyte.MaxValue;
                    }

                    break;
                }
            // PT_USHORT, PT_ULONG, PT_Int64 and PT_UInt64 test the top end first. Example:
            // PT_USHORT data from 5 to 100 gives 65535, not 0.
            case RasterPixelType.PT_USHORT:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Max < ushort.MaxValue)
                            return ushort.MaxValue;
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                    }

                    break;
                }
            case RasterPixelType.PT_SHORT:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > DefaultShortNoDataVal)
                            return DefaultShortNoDataVal;
                        if (knownMinMax.Value.Max < short.MaxValue)
                            return short.MaxValue;
                    }

                    break;
                }
            case RasterPixelType.PT_ULONG:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Max < uint.MaxValue)
                            return uint.MaxValue;
                        if (knownMinMax.Value.Min > uint.MinValue)
                            return DefaultUIntNoDataVal;
                    }

                    break;
                }
            case RasterPixelType.PT_LONG:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > DefaultIntNoDataVal)
                            return DefaultIntNoDataVal;
                        if (knownMinMax.Value.Max < int.MaxValue)
                            return int.MaxValue;
                    }

                    break;
                }
            // Example: float data from -10 to 10 gives float.MinValue; only data that reach
            // float.MinValue move the choice to float.MaxValue.
            case RasterPixelType.PT_FLOAT:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > DefaultFloatNoDataVal)
                            return DefaultFloatNoDataVal;
                        if (knownMinMax.Value.Max < float.MaxValue)
                            return float.MaxValue;
                    }
                    else
                    {
                        return DefaultFloatNoDataVal;
                    }

                    break;
                }
            case RasterPixelType.PT_DOUBLE:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > DefaultDoubleNoDataVal)
                            return DefaultDoubleNoDataVal;
                        if (knownMinMax.Value.Max < double.MaxValue)
                            return double.MaxValue;
                    }
                    else
                    {
                        return DefaultDoubleNoDataVal;
                    }

                    break;
                }
            case RasterPixelType.PT_Int64:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Max < Int64.MaxValue)
                            return Int64.MaxValue;
                        if (knownMinMax.Value.Min > DefaultLongNoDataVal)
                            return DefaultLongNoDataVal;
                    }

                    break;
                }
            case RasterPixelType.PT_UInt64:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Max < UInt64.MaxValue)
                            return UInt64.MaxValue;
                        if (knownMinMax.Value.Min > 0)
                            return 0;
                    }

                    break;
                }
            case RasterPixelType.PT_HALF:
                {
                    if (knownMinMax.HasValue)
                    {
                        if (knownMinMax.Value.Min > (double)Half.MinValue)
                            return (double)Half.MinValue;
                        if (knownMinMax.Value.Max < (double)Half.MaxValue)
                            return (double)Half.MaxValue;
                    }
                    else
                    {
                        return (double)DefaultHalfNoDataVal;
                    }

                    break;
                }
        }

        // Reached by unknown pixel types and by integer types whose data span the whole range or
        // have no known min/max.
        return null;
    }
}
