using System.ComponentModel;
using System.Text.Json;
using System.Xml.Serialization;
using CommandLine;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

/// <summary>
/// Plain settings object for tiling. Every public property carries XmlElement and Description so it
/// can be read from XML and described to users. Defaults set here apply whenever a value is absent
/// from the file.
/// </summary>
public class SplitAndTileOutputConfig
{
    /// <summary>
    ///     The path to a prj file, a WKT string or an EPSG code.
    /// </summary>
    [XmlElement]
    [Description("The output spatial reference. Either a path to a prj file, a WKT string or an EPSG code.")]
    public string SpatialReference { get; set; } = string.Empty;

    /// <summary>
    ///     The output cellsize. Needs to be set if reprojecting or ortho rectifying. Otherwise the input cellsize is used.
    /// </summary>
    [XmlElement]
    [Description(
        "The output cellsize. Needs to be set if reprojecting or ortho rectifying. Otherwise the input cellsize is used.")]
    public double Cellsize { get; set; }

    /// <summary>
    ///     Whether to create LZW compressed Tiffs.
    /// </summary>
    [XmlElement]
    [Description("Whether to create LZW compressed Tiffs.")]
    public bool LZWTiff { get; set; } = false;

    /// <summary>
    ///     The extent buffer.
    /// </summary>
    [XmlElement]
    [Description("The extent buffer in pixels. These pixels are considered automatically for determining the tile size.")]
    public int ExtentBuffer { get; set; }

    /// <summary>
    ///     The stretch type.
    /// </summary>
    [XmlElement]
    [Description("The stretch type.")]
    public StretchType StretchType { get; set; }

    /// <summary>
    ///     Whether to use the same stretch for all bands.
    /// </summary>
    [XmlElement]
    [Description("Whether to use the same stretch for all bands by using a combined statistic.")]
    public bool SameStretchForAllBands { get; set; }

    /// <summary>
    ///     The NoData Value (optional).
    /// </summary>
    [XmlElement]
    [Description(
        "If the input raster does not have a NoData Value defined, use this to specify the NoData Value for input and output. If left at default (NaN) the input NoData Value is used.")]
    public double? NoDataValue { get; set; } = double.NaN;

    /// <summary>
    ///     The tile size in bytes.
    /// </summary>
    [XmlElement]
    [Description("The tile size in bytes.")]
    public long TileSizeInBytes { get; set; } = 0;

    /// <summary>
    ///     The tile schema. Can be used for converting an xyz schema to a tms schema or the other round.
    /// </summary>
    [XmlElement]
    [Description("The tile schema.")]
    public TileSchema TileSchema { get; set; }

    /// <summary>
    ///     Additional pixels added to the output tiles.
    /// </summary>
    [XmlElement]
    [Description(
        "The number of buffer pixels added to the output tiles in each direction of the tiling. These pixels are added after the tile size is determined from TileSizeInBytes, so adjust your TileSizeInBytes accordingly.")]
    public int TileBuffer { get; set; } = 0;

    /// <summary>
    ///     Whether to delete the output tiles if they are empty.
    /// </summary>
    [XmlElement]
    [Description(
        "If true, all tiles will be checked whether they only contain Nodata, and if that's the case, they will be deleted. This check consumes extra time.")]
    public bool CheckAndDeleteEmptyTiles { get; set; } = false;

    /// <summary>
    ///     The file extension of the output tiles.
    /// </summary>
    [XmlElement]
    [Description("The output file extension without the dot.")]
    public string FileExtension { get; set; } = "tif";

    /// <summary>
    ///     The bands used for the output.
    /// </summary>
    [XmlElement]
    [Description(
        "The bands of the input used for the output. Can be left empty for using all bands.")]
    public int[] Bands { get; set; }

    /// <summary>
    ///     Whether to create a quick overview of the inputs.
    /// </summary>
    [XmlElement]
    [Description("Whether to create create a quicklook.")]
    public bool CreateQuicklook { get; set; }

    /// <summary>
    ///     The Quicklook size in bytes.
    /// </summary>
    [XmlElement]
    [Description("The size of the quicklook in Bytes.")]
    public long QuicklookSizeInBytes { get; set; }

    /// <summary>
    /// Nullable so that an absent element is distinguishable from an explicit list. Empty or null
    /// means every band of the output is used, not of the input, so indices refer to positions
    /// after Bands has been applied.
    /// </summary>
    [XmlElement]
    [Description(
        "The bands of the output used for the quicklook. Can be left empty for using all bands of the output.")]
    public int[]? QuicklookBands { get; set; }

    /// <summary>
    ///     Whether to create LZW compressed Tiffs.
    /// </summary>
    [XmlElement]
    [Description("Whether to create LZW compressed Quicklook Tiffs.")]
    public bool QuicklookLZWTiff { get; set; } = false;

    /// <summary>
    ///     The resampling type.
    /// </summary>
    [XmlElement]
    [Description(
        "The resampling type. Use NearestNeighbor, Bilinear or Bicubic. AreaResample and Automatic are not supported when repojecting or ortho rectifying.")]
    public ResamplingTypes ResamplingType { get; set; } = ResamplingTypes.Bilinear;

    /// <summary>
    /// PT_UNKNOWN works as a sentinel meaning keep the input pixel type. It is not a real output
    /// type.
    /// </summary>
    [XmlElement]
    [Description(
        "The output pixel type. If left at default (PT_UNKNOWN) the input pixel typse is used.")]
    public RasterPixelType PixelType { get; set; } = RasterPixelType.PT_UNKNOWN;

    /// <summary>
    /// Empty string means no custom stretch file. CustomStretchConfigExtension can override it per
    /// input.
    /// </summary>
    [XmlElement]
    [Description("The path to a custom stretch configuration file.")]
    public string CustomStretchConfigFile { get; set; } = string.Empty;

    /// <summary>
    /// Checked next to each input. When a matching file exists it takes priority over
    /// CustomStretchConfigFile, which lets individual inputs carry their own stretch.
    /// </summary>
    [XmlElement]
    [Description(
        "If a custom stretch configuration file with this extension is found next to the input, this file is used instead of the CustomStretchConfigFile.")]
    public string CustomStretchConfigExtension { get; set; } = string.Empty;

    /// <summary>
    /// Multiplier on the standard deviation used by the stretch. With the default of 2, the range
    /// becomes mean ± 2σ.
    /// </summary>
    [XmlElement]
    [Description("The standard deviation stretch factor.")]
    public double StandardDeviationStretchFactor { get; set; } = 2;

    /// <summary>
    /// Appended to the base output name. Empty leaves names unchanged.
    /// </summary>
    [XmlElement]
    [Description("The band combination name added to the base output name.")]
    public string BandCombinationName { get; set; } = string.Empty;

    /// <summary>
    ///     The quicklook suffix.
    /// </summary>
    [XmlElement]
    [Description("The file suffix and file extension used for the quicklook filename.")]
    public string QuicklookSuffix { get; set; } = "_QL.tif";

    /// <summary>
    ///     Whether to create Tiled Tiffs
    /// </summary>
    [XmlElement]
    [Description("Whether to create Tiled Tiffs.")]
    public bool TiledTiff { get; set; } = true;

    /// <summary>
    ///     Whether to create Tiled Quicklook Tiffs
    /// </summary>
    [XmlElement]
    [Description("Whether to create Tiled Quicklook Tiffs.")]
    public bool QuicklookTiledTiff { get; set; } = true;
}
