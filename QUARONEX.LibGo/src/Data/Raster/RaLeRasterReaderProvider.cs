/*
 * Handles rasters kept as single ".rale" files: it registers that extension, accepts names by
 * their ending, and hands opening and creation to RaLeRasterReaderHelpers. A reader that opens is
 * then asked to check for a pyramid, and each valid name yields exactly one sub-dataset named
 * after its file.
 */
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class RaLeRasterReaderProvider : BaseRasterReaderProvider
{
    public RaLeRasterReaderProvider(int priority = 10)
        : base(priority)
    {
    }

    /// <inheritdoc />
    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        extensions.Add(new KnownFileExtension(".rale", "RasterLevel", true));
    }

    /// <summary>
    /// Reports the same RaLe reader type as the ".rstr" storage provider, though the two accept
    /// different extensions.
    /// </summary>
    public override RasterReaderType ReaderType => RasterReaderType.RaLe;

    /// <summary>
    /// Validity rests on the extension alone; the file is not opened or checked for existence.
    /// </summary>
    public override bool IsValidFileFormat(string fileName)
    {
        return !string.IsNullOrWhiteSpace(fileName) &&
               fileName.EndsWith(".rale", StringComparison.InvariantCultureIgnoreCase);
    }

    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        if (IsValidFileFormat(fileName))
        {
            var res = RaLeRasterReaderHelpers.openReaderFromFile(fileName, edit);
            // A null reader from the helper skips the pyramid check and is returned as null.
            res?.CheckForPyramid(askToCreatePyramid);
            return res;
        }
        return null;

    }

    /// <summary>
    /// A null name is let through so the helper can create a reader without a file path.
    /// </summary>
    public override IRasterReaderWriter CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        // Any non-null name must still end in ".rale"; otherwise nothing is created and null is
        // returned.
        if (fileName == null || IsValidFileFormat(fileName))
        {
            return RaLeRasterReaderHelpers.CreateReader(fileName, rasterInfo);
        }
        return null;
    }

    public override RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions)
    {
        if (IsValidFileFormat(connection))
        {
            // The whole path stays the connection while only the file name labels it, so
            // "dir/a.rale" gives the name "a.rale".
            return new[]
            {
                new RasterSubDataset(connection, Path.GetFileName(connection), openOptions)
            };
        }
        return null;
    }
}
