/*
 * Exposes a few GDAL and VSI memory-file operations behind IGdalHelpers through one instance,
 * which GDALInitializer publishes after registering the drivers. Most members forward straight to
 * Cpl or GdalUtils. CreateRasterDirectCopy opens a source raster read-only and, when no driver is
 * named, picks one from the output extension. It then creates the output folder and has the driver
 * copy the dataset while reporting progress.
 */
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.GDAL.Raster;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL;

public class GdalHelpers : IGdalHelpers
{
    /// <summary>
    /// The private constructor makes Instance the only object.
    /// </summary>
    private GdalHelpers() { }
    public static readonly GdalHelpers Instance = new();

    public IGdalMemFile CreateGdalMemFile(byte[] data, int offset, int length, string vsiFilePath = null)
    {
        return new VsiMemFileHelper(new(data, offset, length), vsiFilePath);
    }

    /// <summary>
    /// With bUnlinkAndSeize true, GDAL removes the memory file and hands its buffer to the caller,
    /// who then owns it.
    /// </summary>
    public unsafe byte* GetMemFileBuffer(string utf8_path, out long pnDataLength, bool bUnlinkAndSeize) 
        => Cpl.GetMemFileBuffer(utf8_path, out pnDataLength, bUnlinkAndSeize);

    public int VSIUnlink(string utf8_path) => Cpl.VSIUnlink(utf8_path);

    public void CreateRasterDirectCopy(ProcessInfo processInfo, string inputPath, string outputPath, string driverName, string[] creationsOptions)
    {
        using var dsSource = Gdal.GdalOpenRaster(inputPath, OSGeo.GDAL.GDALAccess.GA_ReadOnly, null, false);
        using var progress = processInfo.Pbc?.Create("Creating Raster Copy");
        // The driver is chosen from the output extension with the Optimal creation options. The
        // driver's options come first and the caller's are appended; if the driver gives none, the
        // caller's array is used unchanged.
        if (string.IsNullOrEmpty(driverName))
        {
            var ri = GDALRasterReaderHelpers.getRasterInfo(dsSource, inputPath);
            driverName = GDALRasterReaderHelpers.getDriver(Path.GetExtension(outputPath), ri, RasterCreationOptions.Optimal, out var driverOptions);
            if (driverOptions is { Count: > 0 })
            {
                if (creationsOptions is { })
                    driverOptions.AddRange(creationsOptions);
                creationsOptions = driverOptions.ToArray();
            }
        }
        var driver = Gdal.GdalGetDriverByName(driverName);
        var outputFolder = outputPath.GetParentPath();
        if (!string.IsNullOrEmpty(outputFolder))
            FS.CreateDirectory(outputFolder);
        // A strict flag of 0 lets the driver copy approximately where it cannot match the source
        // exactly; the returned dataset is disposed at once, which closes the output.
        driver.CreateCopy(outputPath, dsSource, 0, creationsOptions, GDALProgress.Create(processInfo, progress), System.IntPtr.Zero).Dispose();
    }

    public string GDALInfo(string path, string[] openOptions, string[] infoOptions)
    {
        return OSGeo.GDAL.GdalUtils.GDALInfo(path, openOptions, infoOptions);
    }
}
