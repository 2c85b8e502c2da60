/*
 * Offers read-only web tile access for any non-blank connection string and leaves the choice to
 * WmsRasterReaderHelpers. Because IsValidFileFormat accepts every non-blank name, whether a reader
 * comes back depends on TryCreatingWebTileReader.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public class TmsRasterReaderProvider : BaseRasterReaderProvider
{
    public TmsRasterReaderProvider(int priority = 20)
        : base(priority)
    {

    }

    public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
        // No known extensions at this point 

    }

    public override RasterReaderType ReaderType => RasterReaderType.WMS;

    public override bool IsValidFileFormat(string fileName)
    {
        return !string.IsNullOrWhiteSpace(fileName);
    }


    public override IRasterReaderWriter OpenRasterReader(string fileName, bool edit, 
                                                        string[] openOptions, IAskToCreatePyramid askToCreatePyramid)
    {
        // Edit requests are refused outright, so the provider gives no reader for writing.
        if (!edit && IsValidFileFormat(fileName))
        {
            return WmsRasterReaderHelpers.TryCreatingWebTileReader(fileName);
        }
        return null;
    }

    public override IRasterReaderWriter CreateRasterReader(string fileName, RasterInformation rasterInfo, RasterCreationOptions creationOptions)
    {
        return null;
    }
}
