/*
 * Opens ".vrf" virtual raster files read-only through VRFHelpers, recognising them by a
 * case-insensitive extension check. Open and sub-dataset calls validate the name first and return
 * null when it fails, and each valid name gives one sub-dataset labelled with its file name.
 */
using System.IO;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class VirtualRasterReaderProvider : BaseRasterReaderProvider
{
    public VirtualRasterReaderProvider(int priority = 20)
        : base(priority)
    {

    }

    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        extensions.Add(new KnownFileExtension(".vrf", "Virtual Raster Format", false));
    }


    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

    /// <summary>
    /// Virtual rasters are read-only; CreateRasterReader always returns null and OpenRasterReader
    /// refuses edit mode.
    /// </summary>
    public override bool IsValidFileFormat(string fileName)
    {
        // Null or blank names fail before EndsWith is reached; casing is ignored, so "MAP.VRF"
        // validates.
        return !string.IsNullOrWhiteSpace(fileName) &&
               fileName.EndsWith(".vrf", StringComparison.InvariantCultureIgnoreCase);
    }


    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, string[] openOptions,
        IAskToCreatePyramid askToCreatePyramid)
    {
        if (!edit && IsValidFileFormat(fileName))
        {
            // The pyramid callback is handed to the helper instead of being checked here after
            // opening.
            return VRFHelpers.OpenVrf(fileName, askToCreatePyramid);
        }
        return null;
    }

    public override IRasterReaderWriter CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        return null;
    }

    public override RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions)
    {
        if (IsValidFileFormat(connection))
        {
            // openOptions is carried on unchanged; "dir/b.vrf" becomes a sub-dataset named "b.vrf"
            // with the full path as its connection.
            return new[]
            {
                new RasterSubDataset(connection, Path.GetFileName(connection), openOptions)
            };
        }
        return null;
    }

}
