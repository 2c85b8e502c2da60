/*
 * Opens virtual calculated rasters read-only, from either a ".vcrf" file name or an inline
 * definition string. A name counts as valid when it has that suffix or contains
 * "<RasterCalculatorCreator", and a valid name is handed to CalculatorRasterReader; rasters cannot
 * be created here.
 */
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class VirtualCalculatedRasterReaderProvider : BaseRasterReaderProvider
{
    public static bool IsVCRFConnection(string xmlString)
    {
        // A null string yields false through the ?? fallback, so callers can pass null.
        return xmlString?.Contains("<RasterCalculatorCreator") ?? false;
    }

    public VirtualCalculatedRasterReaderProvider(int priority = 19)
        : base(priority)
    {

    }

    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        extensions.Add(new KnownFileExtension(".vcrf", "Virtual Calculated Raster Format", false));
    }


    public override RasterReaderType ReaderType => RasterReaderType.DataRasterReader;

    public override bool IsValidFileFormat(string fileName)
    {
        // && binds tighter than ||, so inline XML without the suffix is also accepted, and blank
        // input reaches IsVCRFConnection, which returns false for it.
        return !string.IsNullOrWhiteSpace(fileName) &&
               fileName.EndsWith(".vcrf", StringComparison.InvariantCultureIgnoreCase)
               || IsVCRFConnection(fileName);
    }


    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        // Editing is refused; valid names open read-only and may be asked about building pyramids.
        if (!edit && IsValidFileFormat(fileName))
        {
            return CalculatorRasterReader.OpenFromFilePath(fileName, askToCreatePyramid);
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
            // The connection, even an inline definition, becomes a single sub-dataset named by
            // Path.GetFileName.
            return new[]
            {
                new RasterSubDataset(connection, Path.GetFileName(connection), openOptions)
            };
        }
        return null;
    }

}
