/*
 * Plugs SEG-Y files into the provider chain with a default priority of 100. Names ending in
 * ".segy" or ".sgy" are opened through SegyRasterReaderHelpers, each file is reported as one
 * sub-dataset named after the file, and creation always returns null.
 */
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class SegyRasterReaderProvider : BaseRasterReaderProvider
{
    public SegyRasterReaderProvider(int priority = 100)
        : base(priority)
    {
    }

    public override RasterReaderType ReaderType => RasterReaderType.SEGY;

    /// <summary>
    /// Registers no extensions, even though IsValidFileFormat accepts ".segy" and ".sgy".
    /// </summary>
    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
    }


    public override bool IsValidFileFormat(string fileName)
    {
        // Only the suffix is checked, case-insensitively; the file is not opened.
        return !string.IsNullOrWhiteSpace(fileName) &&
               (fileName.EndsWith(".segy", StringComparison.InvariantCultureIgnoreCase) ||
                fileName.EndsWith(".sgy", StringComparison.InvariantCultureIgnoreCase));
    }

    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit,
        string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        if (IsValidFileFormat(fileName))
        {
            return SegyRasterReaderHelpers.openReaderFromFile(fileName, edit);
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
            return new[]
            {
                new RasterSubDataset(connection, Path.GetFileName(connection), openOptions)
            };
        }
        return null;
    }

}
