using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// A provider opens one family of raster formats. Priority orders the providers when several
    /// accept the same connection.
    /// </summary>
    public interface IRasterReaderProvider
    {
        int Priority { get; }

        RasterReaderType ReaderType { get; }

        void AddSupportedFileExtensions(KnownFileExtensions extensions);

        /// <summary>
        /// return null if the connection is not supported
        /// throws if there are problems with the supported file
        /// </summary>
        IRasterReaderWriter? OpenRasterReader(string connection, bool edit, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid);

        /// <summary>
        /// return null if the connection is not supported
        /// throws if there are problems with the supported file
        /// </summary>
        IRasterReaderWriter? OpenRasterReaderFromMemory(Memory<byte> data, string[] openOptions);

        /// <summary>
        /// Lists the sub datasets that a single connection contains.
        /// </summary>
        RasterSubDataset[] GetSubDatasets(string connection, string[] openOptions);

        /// <summary>
        /// Opens a reader resampled to fit the map extent. indexExtent returns the pixel range that
        /// the extent covers.
        /// </summary>
        IRasterReaderWriter? OpenMatchingRasterReader(string connection, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid, DEnvelope extent,
            ResamplingTypes resampleType, bool useDynamicLevelOffset, out IndexExtent? indexExtent);

        IRasterReaderWriter? OpenMatchingRasterReader(string connection, string[] openOptions, IAskToCreatePyramid? askToCreatePyramid, RasterInformation info,
            ResamplingTypes resampleType, bool useDynamicLevelOffset=false);

        /// <summary>
        /// Creates a new raster at connection with the given layout. As with opening, null means
        /// the connection is not supported.
        /// </summary>
        IRasterReaderWriter? CreateRasterReader(string connection, RasterInformation rasterInfo, RasterCreationOptions creationOptions);
    }

}
