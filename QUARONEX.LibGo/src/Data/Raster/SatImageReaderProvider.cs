/*
 * Acts as a read-only provider that hands any non-blank name to VRFHelpers for satellite imagery,
 * both to open a reader and to list sub-datasets, and never creates rasters.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Matches any non-blank name, so its priority decides whether other providers get the first
/// chance.
/// </summary>
public class SatImageReaderProvider : BaseRasterReaderProvider
{
    public SatImageReaderProvider(int priority = 20)
        : base(priority)
    {
    }

    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        extensions.Add(new KnownFileExtension(".safe", "Sentinel2Manifest", false));
    }

    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

    public override bool IsValidFileFormat(string fileName)
    {
        // Only null, empty or whitespace names fail; the ".safe" extension it registers is not
        // checked here.
        return !string.IsNullOrWhiteSpace(fileName);
    }

    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        // Edit mode is never supported; a null result lets another provider be tried.
        if (edit || !IsValidFileFormat(fileName))
        {
            return null;
        }
        // The pyramid callback goes to the helper rather than to CheckForPyramid as in the RaLe
        // provider.
        return Helpers.VRFHelpers.OpenSatImageryReader(fileName, askToCreatePyramid);
    }

    public override IRasterReaderWriter CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        return null;
    }

    public override RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions)
    {
        if (!IsValidFileFormat(connection))
        {
            return null;
        }
        // The helper builds the whole list, and openOptions is not passed on to it.
        return VRFHelpers.GetSubDatasets(connection);
    }
}
