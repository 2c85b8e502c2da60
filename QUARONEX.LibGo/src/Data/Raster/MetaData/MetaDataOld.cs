/*
 * Reads scene metadata from several sidecar text and XML formats into flat MetaDataOld records,
 * and builds a footprint polygon from them. getMetaData derives candidate sidecar paths from a
 * raster path and hands the first one that exists to its static reader, returning the first record
 * of the first non-empty list. Each reader creates records through the (path, bool) constructor
 * and fills public fields from tag or key matches. Every reader except readMETATXTFile then
 * assigns a WGS84 geographic reference and calls setExtent, which stores four corners after
 * unwrapping longitudes that straddle ±180 degrees. getExtent turns those corners into a polygon
 * or traces the data area of the opened raster, and GetBandCount fills the private band count
 * lazily, with -1 meaning unknown. Every reader except readMETADATALandsatMETFile rethrows
 * failures as plain exceptions that carry the sidecar path and the original message.
 */
using System.Collections;
using System.Globalization;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData;

/// <summary>
/// The Meta data (in the context of satellite images).
/// </summary>
public class MetaDataOld
{
    /// <summary>
    /// Metadataname e.g. "BGR2011MSS0001_met.txt"
    /// </summary>
    public string metaDataName;

    /// <summary>
    /// Filepath to the raster file (maybe the mask is added by a *, if it exists)
    /// </summary>
    public string filepath;

    /// <summary>
    /// Filename of the raster file.
    /// </summary>
    public string dateiname;

    /// <summary>
    /// The full directory path of the raster file.
    /// </summary>
    public string ordner;

    /// <summary>
    /// The sensor name.
    /// </summary>
    public string sensor;

    /// <summary>
    /// Processing level of the raster file.
    /// </summary>
    public string level;

    /// <summary>
    /// Path number of the raster file.
    /// </summary>
    public string path;

    /// <summary>
    /// Shift of the acquisition time in percent.
    /// </summary>
    public double shift;

    /// <summary>
    /// Row number of the raster file.
    /// </summary>
    public string row;

    /// <summary>
    /// The raster file's order ID.
    /// </summary>
    public string poid;

    /// <summary>
    /// Tile ID of the raster file within the order ID.
    /// </summary>
    public string compid;

    /// <summary>
    /// Source ID of the raster file.
    /// </summary>
    public string sourceid;

    /// <summary>
    /// Nominal collection azimuth of the raster file.
    /// </summary>
    public double nomcollaz;

    /// <summary>
    /// Nominal collection elevation.
    /// </summary>
    public double nomcollel;

    /// <summary>
    /// Incident angle of the raster file.
    /// </summary>
    public double incangle;

    /// <summary>
    /// View angle of the raster file.
    /// </summary>
    public double viewangle;

    /// <summary>
    /// Sun angle elevation.
    /// </summary>
    public double sunangel;

    /// <summary>
    /// Sun angle azimut.
    /// </summary>
    public double sunangaz;

    /// <summary>
    /// Acquisition date and time of the raster file.
    /// </summary>
    public string acqdati;

    /// <summary>
    /// X/Y Coordinate of the Upper left corner of the extent.
    /// </summary>
    public DVector2 UL;

    /// <summary>
    /// X/Y Coordinate of the Upper right corner of the extent.
    /// </summary>
    public DVector2 UR;

    /// <summary>
    /// X/Y Coordinate of the Lower right corner of the extent.
    /// </summary>
    public DVector2 LR;

    /// <summary>
    /// X/Y Coordinate of the Lower left corner of the extent.
    /// </summary>
    public DVector2 LL;

    /// <summary>
    /// Count of columns of the raster file.
    /// </summary>
    public int width;

    /// <summary>
    /// Row count of the raster file.
    /// </summary>
    public int height;

    /// <summary>
    /// Number of scene quadrant (e.g. A for 1A, 1B ...).
    /// </summary>
    public string quadrant;

    /// <summary>
    /// Spatial Ref/Coordinate system of the raster file.
    /// </summary>
    public ISpatRef spatRef;

    /// <summary>
    /// The extent.
    /// </summary>
    public DEnvelope extent;

    /// <summary>
    /// Test if readMetaData is doing well ;)
    /// </summary>
    public string readtest;

    /// <summary>
    /// Band count of the raster file.
    /// </summary>
    public string nbands;

    /// <summary>
    /// Resolution of the raster file.
    /// </summary>
    public double resolution;

    /// <summary>
    /// Projection of the raster file.
    /// </summary>
    public string projectionName;

    /// <summary>
    /// Applied radiometric correction algorithm of the raster file.
    /// </summary>
    public string radiometricCorrectionApplied;

    /// <summary>
    /// Used radiometric calibration algorithm of the raster file.
    /// </summary>
    public string radiometricCalibrationVersion;

    /// <summary>
    /// Level of geo correction of the raster file.
    /// </summary>
    public string geoCorrectionLevel;

    /// <summary>
    /// Elevation correction algorithm of the raster file.
    /// </summary>
    public string elevationCorrectionApplied;

    /// <summary>
    /// Applied atmospheric correction algorithm of the raster file.
    /// </summary>
    public string atmosphericCorrectionApplied;

    /// <summary>
    /// Raw data format of the raster file.
    /// </summary>
    public string dataFormat;

    /// <summary>
    /// Image format (e.g. 8 bit Int, 16 bit Int, 16 bit Float) of the raster file.
    /// </summary>
    public string pixelType;

    /// <summary>
    /// Cloud coverage of the image.
    /// </summary>
    public double cloudCover;

    /// <summary>
    /// Archive date of the raster file.
    /// </summary>
    public string archivingDate;

    /// <summary>
    /// Algorithm based resampling parameters of the raster file.
    /// </summary>
    public string resampling;

    /// <summary>
    /// Accuracy of data processing (for example: SPOT).
    /// </summary>
    public double accuracy;

    /// <summary>
    /// Count of layers of the raster file.
    /// </summary>
    public int layers;

    /// <summary>
    /// Visible Channel ID of the quicklook file from original documentation file (e.g. Rapid Eye).
    /// </summary>
    public string quicklook;

    /// <summary>
    /// Row resolution
    /// </summary>
    public double rowGsd;

    /// <summary>
    /// Column resolution
    /// </summary>
    public double columnGsd;

    /// <summary>
    /// Projected x coordinate of the top left extent corner.
    /// </summary>
    public double Proj_ulx;

    /// <summary>
    /// Projected y coordinate of the top left extent corner.
    /// </summary>
    public double Proj_uly;

    /// <summary>
    /// Projected x coordinate of the upper right extent corner.
    /// </summary>
    public double Proj_urx;

    /// <summary>
    /// Projected y coordinate of the upper right extent corner.
    /// </summary>
    public double Proj_ury;

    /// <summary>
    /// Projected x coordinate of the bottom right extent corner.
    /// </summary>
    public double Proj_lrx;

    /// <summary>
    /// Projected y coordinate of the bottom right extent corner.
    /// </summary>
    public double Proj_lry;

    /// <summary>
    /// Projected x coordinate of the bottom left extent corner.
    /// </summary>
    public double Proj_llx;

    /// <summary>
    /// Projected y coordinate of the bottom left extent corner.
    /// </summary>
    public double Proj_lly;

    // Private Member
    private int bandCount;

    /// <summary>
    /// Constructor using for MetaDataStat
    /// </summary>
    public MetaDataOld(string filePath, MetaDataOld otherMetaData)
    {
        // Copy constructor: every field is taken from otherMetaData, including the private
        // bandCount, so a cached count or the -1 unknown marker carries over. Interface-typed
        // fields such as spatRef copy the reference, so both records share the same object.
        // otherMetaData must not be null, because the first read from it would throw.
        this.metaDataName = otherMetaData.metaDataName;
        this.filepath = otherMetaData.filepath;
        this.dateiname = otherMetaData.dateiname;
        this.ordner = otherMetaData.ordner;
        // When filePath is null or empty, the three path fields keep the source's values.
        // Otherwise filepath is replaced and dateiname and ordner are derived again from it, so
        // the copy names another raster file with the same scene metadata.
        if (!string.IsNullOrEmpty(filePath))
        {
            this.filepath = filePath;
            this.dateiname = Path.GetFileName(this.filepath);
            this.ordner = Path.GetDirectoryName(this.filepath);
        }
        this.sensor = otherMetaData.sensor;
        this.level = otherMetaData.level;
        this.path = otherMetaData.path;
        this.shift = otherMetaData.shift;
        this.row = otherMetaData.row;
        this.poid = otherMetaData.poid;
        this.compid = otherMetaData.compid;
        this.sourceid = otherMetaData.sourceid;
        this.nomcollaz = otherMetaData.nomcollaz;
        this.nomcollel = otherMetaData.nomcollel;
        this.incangle = otherMetaData.incangle;
        this.viewangle = otherMetaData.viewangle;
        this.sunangel = otherMetaData.sunangel;
        this.sunangaz = otherMetaData.sunangaz;
        this.acqdati = otherMetaData.acqdati;
        this.UL = otherMetaData.UL;
        this.UR = otherMetaData.UR;
        this.LR = otherMetaData.LR;
        this.LL = otherMetaData.LL;
        this.bandCount = otherMetaData.bandCount;
        this.width = otherMetaData.width;
        this.height = otherMetaData.height;
        this.quadrant = otherMetaData.quadrant;
        this.spatRef = otherMetaData.spatRef;
        this.extent = otherMetaData.extent;
        this.readtest = otherMetaData.readtest;
        this.nbands = otherMetaData.nbands;
        this.resolution = otherMetaData.resolution;
        this.projectionName = otherMetaData.projectionName;
        this.radiometricCorrectionApplied = otherMetaData.radiometricCorrectionApplied;
        this.radiometricCalibrationVersion = otherMetaData.radiometricCalibrationVersion;
        this.geoCorrectionLevel = otherMetaData.geoCorrectionLevel;
        this.elevationCorrectionApplied = otherMetaData.elevationCorrectionApplied;
        this.atmosphericCorrectionApplied = otherMetaData.atmosphericCorrectionApplied;
        this.dataFormat = otherMetaData.dataFormat;
        this.pixelType = otherMetaData.pixelType;
        this.cloudCover = otherMetaData.cloudCover;
        this.archivingDate = otherMetaData.archivingDate;
        this.resampling = otherMetaData.resampling;
        this.accuracy = otherMetaData.accuracy;
        this.layers = otherMetaData.layers;
        this.quicklook = otherMetaData.quicklook;
        this.rowGsd = otherMetaData.rowGsd;
        this.columnGsd = otherMetaData.columnGsd;
        this.Proj_ulx = otherMetaData.Proj_ulx;
        this.Proj_uly = otherMetaData.Proj_uly;
        this.Proj_urx = otherMetaData.Proj_urx;
        this.Proj_ury = otherMetaData.Proj_ury;
        this.Proj_lrx = otherMetaData.Proj_lrx;
        this.Proj_lry = otherMetaData.Proj_lry;
        this.Proj_llx = otherMetaData.Proj_llx;
        this.Proj_lly = otherMetaData.Proj_lly;
    }

    /// <summary>
    /// Using for Header-Read-Only
    /// </summary>
    /// <param name="_filepath">File path to the file</param>
    /// <param name="readHeader">"true" if used for Header-Read-Only</param>
    [Obsolete("Use MetaData.OpenMetaData")]
    public MetaDataOld(string _filepath, bool readHeader)
    {
        // -1 marks the band count as unknown. GetBandCount opens the header on its first call
        // while it still sees this value, and getExtent refreshes the count whenever it opens the
        // raster.
        bandCount = -1;
        // These string fields start empty rather than null, and several readers depend on that.
        // The quadrant += concatenation in the _inf.txt reader, the level += append in the Landsat
        // reader and the IsNullOrEmpty(sensor) guard in the metadata.dim reader all begin from
        // this empty value. Fields not listed here, such as projectionName or nbands, stay null.
        sensor = level = path = row = poid = compid = sourceid = acqdati = quadrant = string.Empty;
        readtest = "success";
        // A null _filepath makes the Length test throw. An empty one skips the header read and
        // leaves dateiname and ordner null, which is how the readers create placeholder records
        // with string.Empty.
        filepath = _filepath;
        if (filepath.Length > 0)
        {
            dateiname = Path.GetFileName(filepath);
            ordner = Path.GetDirectoryName(filepath);
            // The readers pass false, so no raster file is opened and the path may hold wildcard
            // characters such as "*". Only true reads the header.
            if (readHeader)
            {
                var img = RasterCreator.OpenRasterInfo(_filepath, null);

                bandCount = img.BandCount;
                extent = new DEnvelope(img.Extent, img.SpatRef);
                spatRef = img.SpatRef;
                width = img.Width;
                height = img.Height;
                // The corners are taken from the envelope, so UR is its maximum and LL its
                // minimum. On this path the four corners always form an axis-aligned rectangle.
                UL = extent.Extent.UpperLeft;
                UR = extent.Extent.Max;
                LR = extent.Extent.LowerRight;
                LL = extent.Extent.Min;
            }
        }
    }

    /// <summary>
    /// Set extent with correction on east west.
    /// </summary>
    public void setExtent(double ULX, double ULY, double URX, double URY, double LRX, double LRY, double LLX, double LLY)
    {
        // The unwrapping runs only when the lower-left longitude is above 150 and the upper-right
        // one is below -150, which means the footprint crosses the ±180 meridian. The mean of the
        // four x values picks the side: a positive mean moves values below -150 up by 360, any
        // other mean moves values above 150 down by 360. The y values are never changed.
        if (LLX > 150 && URX < -150)
        {
            // Example: LLX 179, ULX 178, URX -178 and LRX -170 give a mean of 9 / 4 = 2.25. URX
            // becomes 182 and LRX becomes 190, while ULX and LLX stay, so the ring runs
            // continuously from 178 to 190.
            if ((LLX + URX + ULX + LRX) / 4 > 0)
            {
                if (ULX < -150)
                    ULX = ULX + 360;
                if (URX < -150)
                    URX = URX + 360;
                if (LRX < -150)
                    LRX = LRX + 360;
                if (LLX < 150)
                    LLX = LLX + 360;
            }
            else
            {
                // Example: LLX 179.5, ULX 179.4, URX -179.5 and LRX -179.4 give a mean of 0, which
                // is not above zero. ULX becomes -180.6 and LLX becomes -180.5, while URX and LRX
                // keep their values.
                if (ULX > 150)
                    ULX = ULX - 360;
                if (URX > 150)
                    URX = URX - 360;
                if (LRX > 150)
                    LRX = LRX - 360;
                if (LLX > 150)
                    LLX = LLX - 360;
            }
        }
        // The corners are stored in the order UL, UR, LR, LL, and getExtent closes the ring in
        // that order. Callers must pass the arguments in the same sequence, with longitude as x
        // and latitude as y.
        UL = new DVector2(ULX, ULY);
        UR = new DVector2(URX, URY);
        LR = new DVector2(LRX, LRY);
        LL = new DVector2(LLX, LLY);
    }

    /// <summary>
    /// Give back the extent as DMultiPolygon.
    /// </summary>
    /// <param name="dataExtent">if false then calculate bounding box by max and min of x and y.</param>
    /// <param name="exact">If true, then compute the exact data extent; otherwise, compute an approximate extent. Useless on images without a pyramid for example.</param>
    /// <param name="approxPyramidSize">The approximate pyramid size to compute the extent on. Set exact to true if this parameter is not used.</param>
    /// <param name="band">Band to compute the extent on.</param>
    /// <returns></returns>
    public DMultiPolygon getExtent(bool dataExtent, bool exact = false, int approxPyramidSize = 1000, int band = 0)
    {
        // With dataExtent true the stored corners are ignored and the raster itself is measured,
        // so it is opened again on every call. The using declaration disposes it when either
        // branch returns.
        if (dataExtent)
        {
            using var raster = RasterCreator.OpenRasterLevels(filepath, ResamplingTypes.NearestNeighbor, null, NeverCreatePyramid.Instance, false, null);
            // Because the raster is open anyway, the cached band count is refreshed here as a side
            // effect, and a later GetBandCount call does not reopen the header.
            bandCount = raster.FullRasterInfo.BandCount;
            // With no existing pyramids there is nothing coarser to approximate on, so the
            // full-resolution band is traced even when exact is false. band indexes the bands of
            // the full raster and must be below the band count.
            if (exact || !raster.HasPyramids)
            {
                // The no-data argument is null when the raster declares its own no-data value and
                // 0 when it does not. The final 1.0 is passed as is.
                return DataMasks.ComputeOuterDataRings(raster.GetFullRaster()[band], raster.FullRasterInfo.HasNoDataVal ? null : 0, 1.0);
            }

            // Here the declared no-data value itself is passed when the raster has one, and 0
            // otherwise, together with approxPyramidSize.
            return RasterAlgorithms.GetApproximateDataExtent(raster,
                raster.FullRasterInfo.HasNoDataVal ? raster.FullRasterInfo.DoubleNoDataValue : 0, approxPyramidSize);
        }

        // The ring repeats UL at the end to close it. If no reader or header read has filled the
        // corners, the polygon is built from whatever unset values they still hold.
        return new DMultiPolygon([UL, UR, LR, LL, UL], spatRef);
    }

    /// <summary>
    /// Get the band count of the raster file; the header is read if the count is not known yet.
    /// </summary>
    /// <returns>The band count.</returns>
    public int GetBandCount()
    {
        // The header is opened only while bandCount is still -1, and records made by the copy
        // constructor inherit either state. filepath goes straight to OpenRasterInfo, so it must
        // name a readable raster and not a wildcard pattern.
        if (bandCount == -1)
        {
            bandCount = RasterCreator.OpenRasterInfo(filepath, null).BandCount;
        }

        return bandCount;
    }

    /// <summary>
    /// Get the Metadata of a raster file. This function is the main function.
    /// It searchs and identifies the raster meta file and use a method to parse the content of the file.
    /// If the meta file is not in the same directory as the raster file, then null is returned.
    /// </summary>
    /// <param name="rasterfilepath">File path to the raster file.</param>
    /// <returns>An instance of the MetaDataStat class.</returns>
    public static MetaDataOld? getMetaData(string rasterfilepath)
    {
        // look whether a specialized MetaData class exists
        string filename = Path.GetFileNameWithoutExtension(rasterfilepath);
        // Each probe below builds a sidecar name from this directory with a trailing separator
        // plus the raster name without its extension. For "/d/SCENE.tif" the candidates are
        // "/d/SCENE.imd", "/d/SCENE_met.txt" and so on. The probes run in a fixed order, and the
        // first reader that returns at least one record wins with its first record only.
        string directoryPath = Path.GetDirectoryName(rasterfilepath) + Path.DirectorySeparatorChar;

        // The raster path is lowercased as a whole, directory included, both for this test and for
        // the metadata.dim candidate. On a case-sensitive file system that lowercase path must
        // exist for this probe to match. IndexOf must return more than 0, so a path that begins
        // with "imagery.tif" is not tested.
        if (rasterfilepath.ToLower().IndexOf("imagery.tif") > 0
            && File.Exists(rasterfilepath.ToLower().Replace("imagery.tif", "metadata.dim")))
        {
            var meta24m = readMETADATADIMFile(rasterfilepath.ToLower().Replace("imagery.tif", "metadata.dim"));
            if (meta24m.Count > 0)
            {
                return meta24m[0];
            }
        }

        // When a reader returns an empty list, the search falls through to the next probe. When a
        // reader throws, its wrapped exception ends the whole search.
        if (File.Exists(directoryPath + filename + ".imd"))
        {
            var meta10m = readIMDFile(directoryPath + filename + ".imd");
            if (meta10m.Count > 0)
            {
                return meta10m[0];
            }
        }

        if (File.Exists(directoryPath + filename + "_met.txt"))
        {
            var meta25m = readMETADATAP5File(directoryPath + filename + "_met.txt");
            if (meta25m.Count > 0)
            {
                return meta25m[0];
            }
        }

        if (File.Exists(directoryPath + filename + "_inf.txt"))
        {
            var meta188m = readMETADATAP6File(directoryPath + filename + "_inf.txt");
            if (meta188m.Count > 0)
            {
                return meta188m[0];
            }
        }

        // Two trailing "_" segments are stripped so a per-band file can find a scene-level
        // _inf.txt. For example, "SCENE_B2_x" becomes "SCENE". A name with fewer than two
        // underscores becomes empty and skips this probe.
        var filenameWithoutChannel = filename
            .Substring(0, Math.Max(filename.LastIndexOf('_'), 0));
        filenameWithoutChannel = filenameWithoutChannel.Substring(0, Math.Max(filenameWithoutChannel.LastIndexOf('_'), 0));
        // The Length check keeps a name emptied by the stripping above from probing the bare file
        // "_inf.txt" in the raster's directory.
        if (filenameWithoutChannel.Length > 0 && File.Exists(directoryPath + filenameWithoutChannel + "_inf.txt"))
        {
            var meta188m = readMETADATAP6File(directoryPath + filenameWithoutChannel + "_inf.txt");
            if (meta188m.Count > 0)
            {
                return meta188m[0];
            }
        }

        if (File.Exists(directoryPath + filename + "_metadata.xml"))
        {
            var metaRE = readMETADATARapidEyeFile(directoryPath + filename + "_metadata.xml");
            if (metaRE.Count > 0)
            {
                return metaRE[0];
            }
        }

        // The last six characters of the raster name are dropped so a file name with a suffix
        // still reaches its scene's _metadata.xml. A name shorter than six characters skips this probe.
        if (filename.Length >= 6 && File.Exists(directoryPath + filename[..^6] + "_metadata.xml"))
        {
            var metaRE = readMETADATARapidEyeFile(directoryPath + filename[..^6] + "_metadata.xml");
            if (metaRE.Count > 0)
            {
                return metaRE[0];
            }
        }

        // Replace swaps every "IMG_" in the file name, not only the prefix.
        // readMETADATAPleiadesFile returns one record or throws, so its result is indexed
        // directly. None of these probes reach the formats read by readTerraSarXMLFile,
        // readMETADATALandsatMETFile or readMETATXTFile.
        if (filename.StartsWith("IMG_") && File.Exists(directoryPath + filename.Replace("IMG_", "DIM_") + ".xml"))
        {
            return readMETADATAPleiadesFile(directoryPath + filename.Replace("IMG_", "DIM_") + ".xml")[0];
        }

        // null means that no known sidecar sits next to the raster, and callers have to handle
        // that case.
        return null;
    }

    /// <summary>
    /// Read the Meta Data file of Rapid Eye.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATARapidEyeFile(string file)
    {
        // The list holds at most one record: the method either returns it or throws.
        List<MetaDataOld> reslist = [];
        try
        {
            // Numbers are parsed with the current culture after "." is swapped for that culture's
            // decimal separator. A file value "12.5" therefore parses as 12.5 even in a culture
            // whose separator is ",". The same pattern recurs in the text readers below.
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string prefix = "hma:";
            string prefixOpt = "ohr:";
            string incangstring = "hma:acrossTrackIncidenceAngle";
            // The raster path is the sidecar path uppercased in full, directory included, with
            // "_METADATA.XML" replaced by a lowercase ".tif", so "/d/scene_metadata.xml" becomes
            // "/D/SCENE.tif". metaDataName keeps the original casing of the sidecar name.
            var metaData = new MetaDataOld(file.ToUpper().Replace("_METADATA.XML", ".tif"), false)
            { metaDataName = Path.GetFileName(file) };
            double[] lats = new double[4];
            double[] lons = new double[4];
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(file);
            // GetElementsByTagName compares qualified names, so the prefixes in these strings must
            // match the file literally. When no hma:serialIdentifier exists, all three prefix
            // variables switch to the eop:/opt: set before any other lookup, so each prefix-based
            // tag below follows the detected schema. Tags fixed to "re:" are looked up the same
            // way in both cases.
            var element = xmldoc.GetElementsByTagName(prefix + "serialIdentifier");
            if (element.Count == 0)
            {
                prefix = "eop:";
                prefixOpt = "opt:";
                incangstring = "eop:incidenceAngle";
                element = xmldoc.GetElementsByTagName(prefix + "serialIdentifier");
            }
            // Every field below follows one rule: only the first matching element is read. A
            // missing tag leaves the field at its constructor value, which is an empty string,
            // null or 0.
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.sensor = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName(prefix + "productType");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.level = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:orderId");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.poid = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:tileId");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.compid = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName(prefix + "archivingIdentifier");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.sourceid = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:azimuthAngle");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.nomcollaz = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName(incangstring);
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.incangle = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName(prefixOpt + "illuminationElevationAngle");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.sunangel = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName(prefixOpt + "illuminationAzimuthAngle");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.sunangaz = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:acquisitionDateTime");
            if (element.Count > 0)
            {
                var node = element[0]!;
                // Only the first 19 characters are kept, a stamp shaped like yyyy-MM-ddTHH:mm:ss
                // without fraction or zone. A shorter value throws, and the catch wraps the error.
                metaData.acqdati = node.InnerText.Substring(0, 19);
            }

            element = xmldoc.GetElementsByTagName("re:numColumns");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.width = int.Parse(node.InnerText);
            }

            element = xmldoc.GetElementsByTagName("re:numRows");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.height = int.Parse(node.InnerText);
            }

            element = xmldoc.GetElementsByTagName("re:numBands");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.nbands = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName(prefix + "resolution");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.resolution = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:rowGsd");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.rowGsd = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:columnGsd");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.columnGsd = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:projection");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.projectionName = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:radiometricCorrectionApplied");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.radiometricCorrectionApplied = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:radiometricCalibrationVersion");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.radiometricCalibrationVersion = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:geoCorrectionLevel");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.geoCorrectionLevel = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:elevationCorrectionApplied");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.elevationCorrectionApplied = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:atmosphericCorrectionApplied");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.atmosphericCorrectionApplied = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:productFormat");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.dataFormat = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:pixelFormat");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.pixelType = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName(prefixOpt + "cloudCoverPercentage");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.cloudCover = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName(prefix + "archivingDate");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.archivingDate = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("re:productAccuracy");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.accuracy = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:resamplingKernel");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.resampling = node.InnerText;
            }

            // Several fileName elements can exist. Only one whose parent is named prefix +
            // "BrowseInformation" is taken, and the loop stops at the first such match.
            element = xmldoc.GetElementsByTagName(prefix + "fileName");
            foreach (XmlNode item in element)
            {
                if (item.ParentNode.Name == prefix + "BrowseInformation")
                {
                    metaData.quicklook = item.InnerText;
                    break;
                }
            }

            element = xmldoc.GetElementsByTagName("re:topLeft");
            if (element.Count > 0)
            {
                var node = element[0]!;
                // Each corner element must hold latitude as its first child and longitude as its
                // second, each with a text child. Indices 0-3 of lats and lons map to top left,
                // top right, bottom right and bottom left. A missing corner tag leaves 0 for both
                // of its coordinates, and setExtent treats that 0 as a real value.
                lats[0] = double.Parse(node.ChildNodes[0]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
                lons[0] = double.Parse(node.ChildNodes[1]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:topRight");
            if (element.Count > 0)
            {
                var node = element[0]!;
                lats[1] = double.Parse(node.ChildNodes[0]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
                lons[1] = double.Parse(node.ChildNodes[1]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:bottomRight");
            if (element.Count > 0)
            {
                var node = element[0]!;
                lats[2] = double.Parse(node.ChildNodes[0]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
                lons[2] = double.Parse(node.ChildNodes[1]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("re:bottomLeft");
            if (element.Count > 0)
            {
                var node = element[0]!;
                lats[3] = double.Parse(node.ChildNodes[0]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
                lons[3] = double.Parse(node.ChildNodes[1]!.FirstChild!.InnerText.Replace(".", NumberDecimalSeparator));
            }

            // The corners are geographic, so the reference is set to WGS84. setExtent receives
            // longitude as x and latitude as y in the order UL, UR, LR, LL.
            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            metaData.setExtent(lons[0], lats[0], lons[1], lats[1], lons[2], lats[2], lons[3], lats[3]);
            // For this level, every ".tif" in filepath is turned into "*.ntf", so filepath becomes
            // a pattern such as "/D/SCENE*.ntf". dateiname keeps the .tif name.
            if (metaData.level == "L1B")
            {
                metaData.filepath = metaData.filepath.Replace(".tif", "*.ntf");
            }

            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            // Only the message of the failure is kept, prefixed with the sidecar path. The
            // original exception type and stack trace are not attached.
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of TerraSAR/TanDEM.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readTerraSarXMLFile(string file)
    {
        List<MetaDataOld> reslist = [];
        try
        {
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The raster path is the whole sidecar path uppercased, with ".XML" replaced by
            // ".tif". quicklook is a fixed file name, not a value read from the file.
            var metaData = new MetaDataOld(file.ToUpper().Replace(".XML", ".tif"), false)
            { metaDataName = Path.GetFileName(file), quicklook = "COMPOSITE_QL.tif" };
            double[] lats = new double[4];
            double[] lons = new double[4];
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(file);
            var element = xmldoc.GetElementsByTagName("mission");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.sensor = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("sceneID");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.compid = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("generationTime");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.archivingDate = node.InnerText;
            }

            // nbands holds text, not a count: the polarisation mode followed by ", " and each
            // polLayer child of the first polList. Mode "DUAL" with layers HH and VV gives "DUAL,
            // HH, VV". polList is consulted only when polarisationMode exists.
            element = xmldoc.GetElementsByTagName("polarisationMode");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.nbands = node.InnerText;
                element = xmldoc.GetElementsByTagName("polList");
                if (element.Count > 0)
                {
                    node = element[0]!;
                    element = node.SelectNodes("polLayer");
                    foreach (XmlNode item in element)
                    {
                        metaData.nbands += ", " + item.InnerText;
                    }
                }
            }

            element = xmldoc.GetElementsByTagName("timeUTC");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.acqdati = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("incidenceAngle");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.incangle = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            // The azimuth is the heading turned by 90 degrees toward the looking side and then
            // wrapped. With lookDirection "RIGHT", heading 350 gives 260. With any other value,
            // heading 300 gives 390, which is reduced to 30. Without a lookDirection element,
            // nomcollaz is not set at all.
            element = xmldoc.GetElementsByTagName("headingAngle");
            if (element.Count > 0)
            {
                var node = element[0]!;
                double azi = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
                element = xmldoc.GetElementsByTagName("lookDirection");
                if (element.Count > 0)
                {
                    node = element[0]!;
                    if (node.InnerText == "RIGHT")
                    {
                        azi -= 90;
                    }
                    else
                    {
                        azi += 90;
                    }
                    // Only values above 360 are reduced, so a result of exactly 360 is kept. Each
                    // wrap runs once, so an input heading far outside 0-360 can stay outside the
                    // range.
                    if (azi > 360)
                    {
                        azi -= 360;
                    }

                    if (azi < 0)
                    {
                        azi += 360;
                    }

                    metaData.nomcollaz = azi;
                }
            }

            // resolution comes from rowSpacing alone. No column spacing is read into rowGsd or
            // columnGsd here.
            element = xmldoc.GetElementsByTagName("rowSpacing");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.resolution = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("numberOfRows");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.height = int.Parse(node.InnerText);
            }

            element = xmldoc.GetElementsByTagName("numberOfColumns");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.width = int.Parse(node.InnerText);
            }

            // projectionName is assembled from up to three tags joined by spaces: the datum, then
            // the projection, then the zone. If the datum tag is missing, the field starts from
            // null and the result begins with a space.
            element = xmldoc.GetElementsByTagName("geodeticDatumID");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.projectionName = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("projectionID");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.projectionName = metaData.projectionName + " " + node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("zoneID");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.projectionName = metaData.projectionName + " " + node.InnerText;
            }

            // level is assembled the same way, from orderType followed by a space and
            // productVariant.
            element = xmldoc.GetElementsByTagName("orderType");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.level = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("productVariant");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.level = metaData.level + " " + node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("radiometricCorrection");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.radiometricCorrectionApplied = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("imageResamplingMethod");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.resampling = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("imageDataFormat");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.dataFormat = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("imageDataDepth");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.pixelType = node.InnerText;
            }

            element = xmldoc.GetElementsByTagName("positionAccuracyMargin");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.accuracy = double.Parse(node.InnerText.Replace(".", NumberDecimalSeparator));
            }

            element = xmldoc.GetElementsByTagName("numberOfLayers");
            if (element.Count > 0)
            {
                var node = element[0]!;
                metaData.layers = int.Parse(node.InnerText);
            }

            // Corner values come only from direct children of the first sceneCoordsGeographic
            // element. A missing child leaves 0 in that slot, and setExtent treats that 0 as a
            // real coordinate.
            element = xmldoc.GetElementsByTagName("sceneCoordsGeographic");
            if (element.Count > 0)
            {
                var node = element[0]!;
                element = node.SelectNodes("upperLeftLongitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lons[0] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("upperLeftLatitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lats[0] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("upperRightLongitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lons[1] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                var node3 = element[0]!;
                element = node.SelectNodes("upperRightLatitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lats[1] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("lowerRightLongitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lons[2] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("lowerRightLatitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lats[2] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("lowerLeftLongitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lons[3] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }

                element = node.SelectNodes("lowerLeftLatitude");
                if (element.Count > 0)
                {
                    var node2 = element[0]!;
                    lats[3] = double.Parse(node2.InnerText.Replace(".", NumberDecimalSeparator));
                }
            }

            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            metaData.setExtent(lons[0], lats[0], lons[1], lats[1], lons[2], lats[2], lons[3], lats[3]);
            // The L1B rule is the same as in the other XML reader: every ".tif" in filepath is
            // turned into "*.ntf", while dateiname is left unchanged.
            if (metaData.level == "L1B")
            {
                metaData.filepath = metaData.filepath.Replace(".tif", "*.ntf");
            }

            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of IKONOS.
    /// This funciton was tested with Geo-images of IKONOS (Pri_Geo)
    /// because the authors of libgo didn't have NitfFiles.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readIMDFile(string file)
    {
        List<MetaDataOld> reslist = [];
        try
        {
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The raster path is the sidecar path uppercased, with ".IMD" replaced by ".TIF". The
            // uppercase extension matters because the output-format check below replaces ".TIF"
            // exactly.
            var metaData = new MetaDataOld(file.ToUpper().Replace(".IMD", ".TIF"), false)
            { metaDataName = Path.GetFileName(file) };
            // A "*" is inserted after the 18th character of the file name, so dateiname becomes a
            // pattern while filepath keeps no "*". A name shorter than 18 characters makes the
            // range throw, and the catch wraps the error.
            metaData.dateiname =
                metaData.dateiname[..18] + "*" + metaData.dateiname[18..];
            // The corners are collected in locals across the whole file and applied in one
            // setExtent call after reading, so the keys may appear in any order. A key that never
            // appears leaves 0.
            double ULX = 0;
            double ULY = 0;
            double URX = 0;
            double URY = 0;
            double LRX = 0;
            double LRY = 0;
            double LLX = 0;
            double LLY = 0;
            string acqtime = string.Empty;
            string line;
            StreamReader sr = new StreamReader(file);
            // Each line is tested against every key with a substring search, so a key matches
            // anywhere in a line. When a key repeats in the file, the last occurrence wins.
            while ((line = sr.ReadLine()) != null)
            {
                if (line.IndexOf("productOrderId") > -1)
                {
                    // Quoted values are taken between the first and last double quote. For
                    // productOrderId = "P123_0000001", the split at the last underscore gives poid
                    // "P123" and compid "0000001". A value without an underscore makes the poid
                    // Substring length -1, which throws.
                    int start = line.IndexOf('\"') + 1;
                    int stop = line.LastIndexOf('\"') - start;
                    string poi = line.Substring(start, stop);
                    metaData.compid = poi.Substring(poi.LastIndexOf('_') + 1);
                    metaData.poid = poi.Substring(0, poi.LastIndexOf('_'));
                }

                if (line.IndexOf("imageDescriptor") > -1)
                {
                    int start = line.IndexOf('\"') + 1;
                    int stop = line.LastIndexOf('\"') - start;
                    metaData.level = line.Substring(start, stop);
                }

                if (line.IndexOf("satId") > -1)
                {
                    int start = line.IndexOf('\"') + 1;
                    int stop = line.LastIndexOf('\"') - start;
                    metaData.sensor = line.Substring(start, stop);
                }

                if (line.IndexOf("CatId") > -1)
                {
                    int start = line.IndexOf('\"') + 1;
                    int stop = line.LastIndexOf('\"') - start;
                    metaData.sourceid = line.Substring(start, stop);
                }

                // The mean key and the plain key share one branch. Numeric values sit between "="
                // and the last ";", so "satAz = 123.4;" yields " 123.4", which parses because
                // leading white space is allowed.
                if (line.IndexOf("meanSatAz") > -1 || line.IndexOf("satAz") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string azi = line.Substring(start, stop);

                    azi = azi.Replace(".", NumberDecimalSeparator);
                    metaData.nomcollaz = double.Parse(azi);
                }

                if (line.IndexOf("meanSatEl") > -1 || line.IndexOf("satEl") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string ele = line.Substring(start, stop);
                    ele = ele.Replace(".", NumberDecimalSeparator);
                    metaData.nomcollel = double.Parse(ele);
                }

                if (line.IndexOf("meanSunEl") > -1 || line.IndexOf("sunEl") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string suni = line.Substring(start, stop);

                    suni = suni.Replace(".", NumberDecimalSeparator);
                    metaData.sunangel = double.Parse(suni);
                }

                if (line.IndexOf("meanSunAz") > -1 || line.IndexOf("sunAz") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string suni = line.Substring(start, stop);

                    suni = suni.Replace(".", NumberDecimalSeparator);
                    metaData.sunangaz = double.Parse(suni);
                }

                if (line.IndexOf("ULLon") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    ULX = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("ULLat") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    ULY = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("URLon") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    URX = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("URLat") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    URY = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("LLLon") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    LLX = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("LLLat") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    LLY = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("LRLon") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    LRX = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("LRLat") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    LRY = double.Parse(line.Substring(start, stop).Replace(".", NumberDecimalSeparator));
                }

                if (line.IndexOf("numRows") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string row = line.Substring(start, stop);
                    metaData.height = int.Parse(row);
                }

                if (line.IndexOf("numColumns") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    string col = line.Substring(start, stop);
                    metaData.width = int.Parse(col);
                }

                // Either time key sets acqtime. The value is trimmed and has "." swapped for the
                // culture's decimal separator before it is cut into date and time below.
                if (line.IndexOf("latestAcqTime") > -1 || line.IndexOf("firstLineTime") > -1)
                {
                    int start = line.IndexOf('=') + 1;
                    int stop = line.LastIndexOf(';') - start;
                    acqtime = line.Substring(start, stop).Replace(".", NumberDecimalSeparator).Trim();
                }

                // An outputFormat line whose value starts with NITF switches both filepath and
                // dateiname from ".TIF" to ".NTF". The raster path was built with an uppercase
                // ".TIF" above, so the replacement finds it.
                if (line.IndexOf("outputFormat = \"NITF") > -1)
                {
                    metaData.filepath = metaData.filepath.Replace(".TIF", ".NTF");
                    metaData.dateiname = metaData.dateiname.Replace(".TIF", ".NTF");
                }
            }

            sr.Close();
            // The first ten characters and characters 11 to 15 are kept, so a stamp shaped like
            // yyyy-MM-ddTHH:mm:ss becomes "yyyy-MM-dd HH:mm". If neither time key appeared,
            // acqtime is empty and the range throws, which the catch wraps.
            metaData.acqdati = acqtime[..10] + " " + acqtime.Substring(11, 5);
            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            metaData.setExtent(ULX, ULY, URX, URY, LRX, LRY, LLX, LLY);
            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of IRS-1C/IRS-1D.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATAP5File(string file)
    {
        List<MetaDataOld> reslist = [];
        try
        {
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The raster path is the sidecar's directory plus its uppercased name without
            // extension, with "_MET" removed and ".tif" added. "/d/scene_met.txt" becomes
            // "/d/SCENE.tif"; unlike in the XML readers, the directory keeps its case.
            var metaData = new MetaDataOld(
                Path.Combine(Path.GetDirectoryName(file),
                    Path.GetFileNameWithoutExtension(file).ToUpper().Replace("_MET", string.Empty) + ".tif"), false)
            { metaDataName = Path.GetFileName(file) };
            // This flag is set once SatID equals the tested sensor name. Only after that are
            // "Sensor=" lines appended to sensor with an underscore, so a Sensor line that comes
            // before the SatID line is ignored.
            bool isc1 = false;
            double ULX = 0;
            double ULY = 0;
            double URX = 0;
            double URY = 0;
            double LRX = 0;
            double LRY = 0;
            double LLX = 0;
            double LLY = 0;
            StreamReader sr = new StreamReader(file);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // A key is found anywhere in the line, but the value is cut at prefix.Length from
                // the line start. Each key must therefore begin its line for the value to come out
                // right.
                string prefix = "ProductID=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.poid = line.Substring(prefix.Length);
                }

                prefix = "SatID=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.sensor = line.Substring(prefix.Length);
                    if (metaData.sensor == "CARTOSAT-1")
                    {
                        isc1 = true;
                    }
                }

                prefix = "Sensor=";
                if (isc1 && line.IndexOf(prefix) > -1)
                {
                    metaData.sensor += "_" + line.Substring(prefix.Length);
                }

                prefix = "Path=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.path = line.Substring(prefix.Length);
                }

                prefix = "Row=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.row = line.Substring(prefix.Length);
                }

                prefix = "AngleIncidence=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.incangle = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "SunElevation=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.sunangel = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "SunAzimuth=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.sunangaz = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                // acqdati is DateOfPass followed by a space and SceneCenterTime, which depends on
                // the date line coming first. A later DateOfPass line would replace the combined
                // value.
                prefix = "DateOfPass=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.acqdati = line.Substring(prefix.Length);
                }

                prefix = "SceneCenterTime=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.acqdati += " " + line.Substring(prefix.Length);
                }

                prefix = "ProdULLat=";
                if (line.IndexOf(prefix) > -1)
                {
                    ULY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdULLon=";
                if (line.IndexOf(prefix) > -1)
                {
                    ULX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdURLat=";
                if (line.IndexOf(prefix) > -1)
                {
                    URY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdURLon=";
                if (line.IndexOf(prefix) > -1)
                {
                    URX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdLRLat=";
                if (line.IndexOf(prefix) > -1)
                {
                    LRY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdLRLon=";
                if (line.IndexOf(prefix) > -1)
                {
                    LRX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdLLLat=";
                if (line.IndexOf(prefix) > -1)
                {
                    LLY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "ProdLLLon=";
                if (line.IndexOf(prefix) > -1)
                {
                    LLX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "NoScans=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.height = int.Parse(line.Substring(prefix.Length));
                }

                prefix = "NoPixels=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.width = int.Parse(line.Substring(prefix.Length));
                }

                prefix = "ProcessingLevel=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.level = line.Substring(prefix.Length);
                }

                prefix = "ShiftPercentage=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.shift = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            sr.Close();
            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            metaData.setExtent(ULX, ULY, URX, URY, LRX, LRY, LLX, LLY);
            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of IRS-P6.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATAP6File(string file)
    {
        List<MetaDataOld> reslist = [];
        try
        {
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The raster path is a wildcard pattern: the directory plus the uppercased name
            // without "_INF", with "_*.tif" appended. "/d/scene_inf.txt" yields "/d/SCENE_*.tif".
            var metaData = new MetaDataOld(
                Path.Combine(Path.GetDirectoryName(file),
                    Path.GetFileNameWithoutExtension(file).ToUpper().Replace("_INF", string.Empty) + "_*.tif"), false)
            { metaDataName = Path.GetFileName(file) };
            double ULX = 0;
            double ULY = 0;
            double URX = 0;
            double URY = 0;
            double LRX = 0;
            double LRY = 0;
            double LLX = 0;
            double LLY = 0;
            StreamReader sr = new StreamReader(file);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                string prefix = "INF_Satellite=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.sensor = line.Substring(prefix.Length).Replace("\"", string.Empty);
                }

                prefix = "INF_Sensor=";
                if (line.IndexOf(prefix) > -1)
                {
                    // sensor becomes the satellite and sensor values joined by "_", with quotes
                    // removed. INF_Satellite must come before INF_Sensor, because a later
                    // satellite line would overwrite the combined value.
                    metaData.sensor = metaData.sensor + "_" + line.Substring(prefix.Length).Replace("\"", string.Empty);
                }

                prefix = "INF_Path=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.path = line.Substring(prefix.Length);
                }

                prefix = "INF_Row=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.row = line.Substring(prefix.Length);
                }

                prefix = "INF_Scene=";
                if (line.IndexOf(prefix) > -1)
                {
                    // quadrant starts as an empty string from the constructor, so the scene and
                    // subscene values are concatenated. Scene "2" and subscene "A" give "2A".
                    metaData.quadrant += (line.Substring(prefix.Length).Replace("\"", string.Empty));
                }

                prefix = "INF_AWiFS_Subscene=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.quadrant += (line.Substring(prefix.Length).Replace("\"", string.Empty));
                }

                prefix = "INF_Acquisition_day=";
                if (line.IndexOf(prefix) > -1)
                {
                    // The date is built from three keys in file order as day.month.year, so values
                    // D, M and Y give "D.M.Y". The day line must come first, because it assigns
                    // while the other two append.
                    metaData.acqdati = line.Substring(prefix.Length);
                }

                prefix = "INF_Acquisition_month=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.acqdati += "." + line.Substring(prefix.Length);
                }

                prefix = "INF_Acquisition_year=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.acqdati += "." + line.Substring(prefix.Length);
                }

                prefix = "INF_geo_UL_lat=";
                if (line.IndexOf(prefix) > -1)
                {
                    ULY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_UL_lon=";
                if (line.IndexOf(prefix) > -1)
                {
                    ULX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_UR_lat=";
                if (line.IndexOf(prefix) > -1)
                {
                    URY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_UR_lon=";
                if (line.IndexOf(prefix) > -1)
                {
                    URX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_LL_lat=";
                if (line.IndexOf(prefix) > -1)
                {
                    LLY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_LL_lon=";
                if (line.IndexOf(prefix) > -1)
                {
                    LLX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_LR_lat=";
                if (line.IndexOf(prefix) > -1)
                {
                    LRY = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_geo_LR_lon=";
                if (line.IndexOf(prefix) > -1)
                {
                    LRX = double.Parse(line.Substring(prefix.Length).Replace(".", NumberDecimalSeparator));
                }

                prefix = "INF_Number_of_lines=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.height = int.Parse(line.Substring(prefix.Length));
                }

                prefix = "INF_Pixels_per_line=";
                if (line.IndexOf(prefix) > -1)
                {
                    metaData.width = int.Parse(line.Substring(prefix.Length));
                }

                prefix = "INF_Shift=";
                if (line.IndexOf(prefix) > -1)
                {
                    // Unlike the other numbers in this reader, the shift is parsed as an integer.
                    // A decimal value throws, and the catch wraps the error.
                    metaData.shift = int.Parse(line.Substring(prefix.Length));
                }
            }

            sr.Close();
            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            metaData.setExtent(ULX, ULY, URX, URY, LRX, LRY, LLX, LLY);
            // The path of the companion _ssd.txt comes from the lowercased sidecar path, directory
            // included. If that file exists, it supplies the view and sun angles; otherwise those
            // fields stay 0.
            string file2 = file.ToLower().Replace("_inf.txt", "_ssd.txt");
            if (File.Exists(file2))
            {
                sr = new StreamReader(file2);
                while ((line = sr.ReadLine()) != null)
                {
                    string prefix = "Input viewing angle (deg)";
                    if (line.IndexOf(prefix) > -1)
                    {
                        // The number is the text between the first ">" and the first "<" on the
                        // line, trimmed and parsed with the invariant culture. "…> 32.5 <…" yields
                        // 32.5 whatever the current culture is. A line whose "<" comes before its
                        // ">" gives a negative length and throws.
                        metaData.viewangle = double.Parse(line.Substring(line.IndexOf('>') + 1,
                                line.IndexOf('<') - line.IndexOf('>') - 1).Trim(),
                            CultureInfo.InvariantCulture);
                    }

                    prefix = "Sun angle (Azimuth) (deg)";
                    if (line.IndexOf(prefix) > -1)
                    {
                        metaData.sunangaz = double.Parse(line.Substring(line.IndexOf('>') + 1,
                                line.IndexOf('<') - line.IndexOf('>') - 1).Trim(),
                            CultureInfo.InvariantCulture);
                    }

                    prefix = "Sun angle (elevation) (deg)";
                    if (line.IndexOf(prefix) > -1)
                    {
                        metaData.sunangel = double.Parse(line.Substring(line.IndexOf('>') + 1,
                                line.IndexOf('<') - line.IndexOf('>') - 1).Trim(),
                            CultureInfo.InvariantCulture);
                    }
                }

                sr.Close();
            }

            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of LandSat (7) TM/ETM.
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATALandsatMETFile(string file)
    {
        // Unlike the other readers, this method has no catch, so parse and file errors reach the
        // caller unwrapped. The file is read twice: the first pass creates one record per listed
        // band file, and the second fills scene-wide values into all nine slots.
        List<MetaDataOld> reslist = [];
        // The slot order is fixed: indices 0-4 hold bands 1-5, 5 and 6 hold bands 61 and 62, 7
        // holds band 7 and 8 holds band 8. compid carries the band label, and the size assignments
        // in the second pass depend on this order.
        MetaDataOld[] metaData = new MetaDataOld[9];
        string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        var directory = Path.GetDirectoryName(file) + Path.DirectorySeparatorChar;
        StreamReader sr = new StreamReader(file);
        string line;
        while ((line = sr.ReadLine()) != null)
        {
            string prefix = "BAND1_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                // The band file name after the key is unquoted, trimmed and joined to the MET
                // file's directory. sourceid is that name without extension, cut at its last
                // underscore, so "SCENE_B10" gives "SCENE". A name without an underscore makes
                // Substring throw.
                metaData[0] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "10" };
                metaData[0].sourceid = Path.GetFileNameWithoutExtension(metaData[0].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[0].filepath).LastIndexOf('_'));
            }

            prefix = "BAND2_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[1] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "20" };
                metaData[1].sourceid = Path.GetFileNameWithoutExtension(metaData[1].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[1].filepath).LastIndexOf('_'));
            }

            prefix = "BAND3_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[2] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "30" };
                metaData[2].sourceid = Path.GetFileNameWithoutExtension(metaData[2].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[2].filepath).LastIndexOf('_'));
            }

            prefix = "BAND4_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[3] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "40" };
                metaData[3].sourceid = Path.GetFileNameWithoutExtension(metaData[3].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[3].filepath).LastIndexOf('_'));
            }

            prefix = "BAND5_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[4] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "50" };
                metaData[4].sourceid = Path.GetFileNameWithoutExtension(metaData[4].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[4].filepath).LastIndexOf('_'));
            }

            prefix = "BAND61_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[5] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "61" };
                metaData[5].sourceid = Path.GetFileNameWithoutExtension(metaData[5].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[5].filepath).LastIndexOf('_'));
            }

            prefix = "BAND62_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[6] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "62" };
                metaData[6].sourceid = Path.GetFileNameWithoutExtension(metaData[6].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[6].filepath).LastIndexOf('_'));
            }

            prefix = "BAND7_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[7] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                    .Replace("\"", string.Empty).Trim(), false);
                metaData[7].metaDataName = Path.GetFileName(file);
                metaData[7].compid = "70";
                metaData[7].sourceid = Path.GetFileNameWithoutExtension(metaData[7].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[7].filepath).LastIndexOf('_'));
            }

            prefix = "BAND8_FILE_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[8] = new MetaDataOld(directory + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty).Trim(), false)
                { metaDataName = Path.GetFileName(file), compid = "80" };
                metaData[8].sourceid = Path.GetFileNameWithoutExtension(metaData[8].filepath)
                    .Substring(0, Path.GetFileNameWithoutExtension(metaData[8].filepath).LastIndexOf('_'));
            }
        }

        sr.Close();
        // A band the file does not list, such as 61, 62 and 8 of a TM scene, gets a placeholder
        // record so the second pass can fill every slot; only the listed bands are returned.
        var listed = metaData.Where(m => m != null).ToList();
        for (int i = 0; i < 9; i++)
        {
            metaData[i] ??= new MetaDataOld(string.Empty, false);
        }

        double ULX = 0;
        double ULY = 0;
        double URX = 0;
        double URY = 0;
        double LLX = 0;
        double LLY = 0;
        double LRX = 0;
        double LRY = 0;
        sr = new StreamReader(file);
        while ((line = sr.ReadLine()) != null)
        {
            string prefix = "SPACECRAFT_ID = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    // SPACECRAFT_ID assigns and SENSOR_ID appends with a space, so the spacecraft
                    // line must come before the sensor line. Each of the nine records,
                    // placeholders included, receives the same value.
                    metaData[i].sensor = line.Substring(line.IndexOf(prefix) + prefix.Length).Replace("\"", string.Empty)
                        .Trim();
                }
            }

            prefix = "SENSOR_ID = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].sensor += " " + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty);
                }
            }

            prefix = "PRODUCT_NAME = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    // level starts as an empty string, so += leaves it as a space followed by the
                    // product name.
                    metaData[i].level += " " + line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty);
                }
            }

            prefix = "WRS_PATH = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].path = line.Substring(line.IndexOf(prefix) + prefix.Length);
                }
            }

            prefix = "WRS_ROW = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].row = line.Substring(line.IndexOf(prefix) + prefix.Length);
                }
            }

            prefix = "SUN_ELEVATION = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].sunangel =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SUN_AZIMUTH = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].sunangaz =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "ACQUISITION_DATE = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].acqdati = line.Substring(line.IndexOf(prefix) + prefix.Length);
                }
            }

            // Geographic corners go into locals and are applied to every record after the pass.
            // The projected MAPX/MAPY corners are instead copied straight into each record's Proj_
            // fields.
            prefix = "SCENE_UL_CORNER_LAT = ";
            if (line.IndexOf(prefix) > -1)
            {
                ULY = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_UL_CORNER_LON = ";
            if (line.IndexOf(prefix) > -1)
            {
                ULX = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_UR_CORNER_LAT = ";
            if (line.IndexOf(prefix) > -1)
            {
                URY = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_UR_CORNER_LON = ";
            if (line.IndexOf(prefix) > -1)
            {
                URX = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_LL_CORNER_LAT = ";
            if (line.IndexOf(prefix) > -1)
            {
                LLY = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_LL_CORNER_LON = ";
            if (line.IndexOf(prefix) > -1)
            {
                LLX = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_LR_CORNER_LAT = ";
            if (line.IndexOf(prefix) > -1)
            {
                LRY = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_LR_CORNER_LON = ";
            if (line.IndexOf(prefix) > -1)
            {
                LRX = double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
            }

            prefix = "SCENE_UL_CORNER_MAPX = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_ulx =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_UL_CORNER_MAPY = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_uly =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_UR_CORNER_MAPX = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_urx =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_UR_CORNER_MAPY = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_ury =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_LL_CORNER_MAPX = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_llx =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_LL_CORNER_MAPY = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_lly =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_LR_CORNER_MAPX = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_lrx =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "SCENE_LR_CORNER_MAPY = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].Proj_lry =
                        double.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length).Replace(".", NumberDecimalSeparator));
                }
            }

            prefix = "MAP_PROJECTION = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    metaData[i].projectionName = line.Substring(line.IndexOf(prefix) + prefix.Length)
                        .Replace("\"", string.Empty);
                }
            }

            prefix = "ZONE_NUMBER = ";
            if (line.IndexOf(prefix) > -1)
            {
                for (int i = 0; i < 9; i++)
                {
                    // projectionName becomes the MAP_PROJECTION text followed by " Zone " and the
                    // zone number, which depends on MAP_PROJECTION appearing first.
                    metaData[i].projectionName = metaData[i].projectionName + " Zone " +
                                                 line.Substring(line.IndexOf(prefix) + prefix.Length);
                }
            }

            prefix = "PRODUCT_SAMPLES_REF = ";
            if (line.IndexOf(prefix) > -1)
            {
                // The size lines depend on the band group. The REF values go to slots 0-4 and 7,
                // THM to the two band-6 slots 5 and 6, and PAN to slot 8 only.
                metaData[0].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[1].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[2].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[3].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[4].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[7].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }

            prefix = "PRODUCT_SAMPLES_THM = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[5].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[6].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }

            prefix = "PRODUCT_SAMPLES_PAN = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[8].width = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }

            prefix = "PRODUCT_LINES_REF = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[0].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[1].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[2].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[3].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[4].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[7].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }

            prefix = "PRODUCT_LINES_THM = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[5].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
                metaData[6].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }

            prefix = "PRODUCT_LINES_PAN = ";
            if (line.IndexOf(prefix) > -1)
            {
                metaData[8].height = int.Parse(line.Substring(line.IndexOf(prefix) + prefix.Length));
            }
        }

        sr.Close();
        // All nine records, placeholders included, get the same WGS84 corners. The listed records
        // share references with these slots, so they receive the values too.
        for (int i = 0; i < 9; i++)
        {
            metaData[i].spatRef = SpatRefHelpers.GcsWgs84;
            metaData[i].setExtent(ULX, ULY, URX, URY, LRX, LRY, LLX, LLY);
        }

        // listed keeps slot order, so the returned records run from band 1 to band 8 and skip
        // bands the file did not list.
        reslist.AddRange(listed);
        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of Pleiades(1A/1B) and SPOT(6/7).
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATAPleiadesFile(string file)
    {
        List<MetaDataOld> reslist = [];
        try
        {
            XmlDocument xmldoc = new XmlDocument();
            // Unlike the line-based readers, this one uses fixed paths under the document element.
            // A missing node yields null and reading its InnerText throws, which the catch wraps,
            // so every node looked up here is required.
            xmldoc.Load(file);
            // The raster path replaces DIM_ with IMG_ and ".XML", in any case, with "*". The real extension is
            // appended at the end from DATA_FILE_PATH.
            var metaData = new MetaDataOld(file.Replace("DIM_", "IMG_").Replace(".XML", "*", StringComparison.OrdinalIgnoreCase), false)
            { metaDataName = Path.GetFileName(file) };
            var element = xmldoc.DocumentElement!.SelectSingleNode("Dataset_Sources/Source_Identification/Strip_Source/INSTRUMENT");
            metaData.sensor = element!.InnerText;
            // A sensor equal to the tested instrument code is replaced by a longer name prefix.
            // INSTRUMENT_INDEX is appended in every case, so sensor ends up as that prefix or the
            // raw code, followed by the index.
            if (metaData.sensor == "PHR")
            {
                metaData.sensor = "Pleiades-";
            }

            element = xmldoc.DocumentElement.SelectSingleNode(
                "Dataset_Sources/Source_Identification/Strip_Source/INSTRUMENT_INDEX");
            metaData.sensor += element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode(
                "Processing_Information/Product_Settings/PROCESSING_LEVEL");
            metaData.level = element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode(
                "Product_Information/Delivery_Identification/Order_Identification/COMMERCIAL_REFERENCE");
            metaData.poid = element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode(
                "Product_Information/Delivery_Identification/Order_Identification/COMMERCIAL_ITEM");
            metaData.compid = element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode("Dataset_Sources/Source_Identification/SOURCE_ID");
            metaData.sourceid = element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode("Raster_Data/Raster_Dimensions/NCOLS");
            metaData.width = int.Parse(element!.InnerText);
            element = xmldoc.DocumentElement.SelectSingleNode("Raster_Data/Raster_Dimensions/NROWS");
            metaData.height = int.Parse(element!.InnerText);
            // Only the Located_Geometric_Values entry whose LOCATION_TYPE is "Center" sets the
            // angles. If there are several, the last such entry wins; if there are none, the
            // angles stay 0.
            var nodeList = xmldoc.DocumentElement.SelectNodes("Geometric_Data/Use_Area/Located_Geometric_Values")!;
            foreach (XmlNode item in nodeList)
            {
                if (item.SelectSingleNode("LOCATION_TYPE")!.InnerText == "Center")
                {
                    var incidenceAnglesNode = item.SelectSingleNode("Acquisition_Angles")!;

                    //the nominal collection elevation and its difference to 90°
                    metaData.nomcollel =
                        90 - double.Parse(incidenceAnglesNode.SelectSingleNode("INCIDENCE_ANGLE")!.InnerText,
                            CultureInfo.InvariantCulture);
                    metaData.viewangle = double.Parse(
                        incidenceAnglesNode.SelectSingleNode("VIEWING_ANGLE")!.InnerText,
                        CultureInfo.InvariantCulture);
                    metaData.incangle = double.Parse(
                        incidenceAnglesNode.SelectSingleNode("INCIDENCE_ANGLE")!.InnerText,
                        CultureInfo.InvariantCulture);
                    metaData.sunangel = double.Parse(
                        item.SelectSingleNode("Solar_Incidences/SUN_ELEVATION")!.InnerText,
                        CultureInfo.InvariantCulture);
                    metaData.sunangaz = double.Parse(
                        item.SelectSingleNode("Solar_Incidences/SUN_AZIMUTH")!.InnerText,
                        CultureInfo.InvariantCulture);
                    // For sensors whose name contains the checked substring, ignoring case,
                    // AZIMUTH_ANGLE is used directly. The chained assignment stores it in
                    // viewangle as well as nomcollaz, replacing the viewing angle read above.
                    if (metaData.sensor.IndexOf("SPOT", StringComparison.InvariantCultureIgnoreCase) > -1)
                    {
                        //azimuth angle is the angle defining the satellite position in an horizontal plane as an angle to North
                        metaData.nomcollaz = metaData.viewangle = double.Parse(
                            incidenceAnglesNode.SelectSingleNode("AZIMUTH_ANGLE")!.InnerText,
                            CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // compute the nominal collection azimuth direction from the incidence angles along and across track
                        double along = double.Parse(
                            incidenceAnglesNode.SelectSingleNode("INCIDENCE_ANGLE_ALONG_TRACK")!.InnerText,
                            CultureInfo.InvariantCulture);

                        double across = double.Parse(
                            incidenceAnglesNode.SelectSingleNode("INCIDENCE_ANGLE_ACROSS_TRACK")!.InnerText,
                            CultureInfo.InvariantCulture);
                        // Since 1 / tan(90 - a) equals tan(a), the steps below reduce to alongTan
                        // = tan(|along|) and acrossTan = tan(|across|), with the original signs
                        // restored afterwards.
                        double alongAr = Math.Abs(along);
                        double acrossAr = Math.Abs(across);
                        // angles from nadir
                        double alongAngle = 90 - alongAr;
                        double acrossAngle = 90 - acrossAr;
                        // angles from vertical
                        double alongAngleTan = Math.Tan(GeometryHelpers.DegreeToRadian(alongAngle));
                        double acrossAngleTan = Math.Tan(GeometryHelpers.DegreeToRadian(acrossAngle));
                        // inverse
                        double alongTan = 1 / alongAngleTan;
                        // Example: along -10 and across 20 give alongTan -0.176 and acrossTan
                        // 0.364. Atan2(0.364, -0.176) is about 115.8 degrees, so nomcollaz is
                        // about 180 - 115.8 = 64.2.
                        double acrossTan = 1 / acrossAngleTan;
                        // Quadrant where angle is positiv
                        if (along < 0)
                        {
                            alongTan = alongTan * ( -1 );
                        }

                        if (across < 0)
                        {
                            acrossTan = acrossTan * ( -1 );
                        }

                        // finally
                        metaData.nomcollaz =
                            180 - GeometryHelpers.RadianToDegree(Math.Atan2(acrossTan, alongTan));
                    }
                }
            }

            element = xmldoc.DocumentElement.SelectSingleNode(
                "Dataset_Sources/Source_Identification/Strip_Source/IMAGING_DATE");
            // acqdati is the imaging date and time joined by a space, exactly as stored in the
            // file.
            metaData.acqdati = element!.InnerText;
            element = xmldoc.DocumentElement.SelectSingleNode(
                "Dataset_Sources/Source_Identification/Strip_Source/IMAGING_TIME");
            metaData.acqdati = metaData.acqdati + " " + element!.InnerText;

            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            double[] lons = new double[4];
            double[] lats = new double[4];
            int i = 0;
            // Only the first four Vertex elements are read, in document order, as UL, UR, LR and
            // LL. With fewer than four vertices, the missing corners stay at 0.
            nodeList = xmldoc.DocumentElement.SelectNodes("Dataset_Content/Dataset_Extent/Vertex")!;
            foreach (XmlNode item in nodeList)
            {
                lons[i] = double.Parse(item.SelectSingleNode("LON")!.InnerText, CultureInfo.InvariantCulture);
                lats[i] = double.Parse(item.SelectSingleNode("LAT")!.InnerText, CultureInfo.InvariantCulture);
                i++;
                if (i == 4)
                {
                    break;
                }
            }

            metaData.setExtent(lons[0], lats[0], lons[1], lats[1], lons[2], lats[2], lons[3], lats[3]);
            // The extension, dot included, comes from the href attribute of the first
            // DATA_FILE_PATH and is appended to both filepath and dateiname. "…/IMG_X*" becomes
            // "…/IMG_X*.TIF" when the href ends in ".TIF".
            string ext = Path.GetExtension(xmldoc.DocumentElement.SelectSingleNode(
                    "Raster_Data/Data_Access/Data_Files/Data_File/DATA_FILE_PATH")!.Attributes!["href"]
                .InnerText);
            metaData.filepath += ext;
            metaData.dateiname += ext;
            reslist.Add(metaData);
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }

    /// <summary>
    /// Read the Meta Data file of NASA 24m Data
    /// </summary>
    /// <param name="file">file path to the meta file</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETADATADIMFile(string file)
    {
        List<MetaDataOld> retList = [];
        try
        {
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The raster path is always IMAGERY.TIF in the sidecar's directory, which pairs with
            // the probe in getMetaData that looks for metadata.dim next to such a file.
            var metaData = new MetaDataOld(Path.Combine(Path.GetDirectoryName(file), "IMAGERY.TIF"), false)
            { metaDataName = Path.GetFileName(file) };
            int lonCnt = 0;
            int latCnt = 0;
            double[] lons = new double[4];
            double[] lats = new double[4];
            string datestr = string.Empty;
            string timestr = string.Empty;
            string line;
            // Each flag makes its tag count only on its first occurrence in the file. Tags without
            // a flag, such as NCOLS or HORIZONTAL_CS_NAME, keep their last occurrence.
            bool metUpd = false;
            bool metIncPerc = false;
            bool metViewPerc = false;
            bool metElePerc = false;
            bool metAziPerc = false;
            bool acqDate = false;
            bool acqTime = false;
            bool metPrev = false;
            bool metRes = false;
            bool metSourceID = false;
            bool metResAct = false;
            string dsid = string.Empty;
            metaData.quicklook = "PREVIEW.JPG";
            StreamReader sr = new StreamReader(file);
            while ((line = sr.ReadLine()) != null)
            {
                // Tag values are taken between the first ">" and the first "</" on the line, so
                // each value must open and close on one line. A tag split across lines gives a
                // negative length and throws.
                if (line.IndexOf("<DATASET_NAME>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    dsid = line.Substring(start, stop);
                }

                if (line.IndexOf("<SHIFT_VALUE>") > -1 && !metUpd)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    // The value is multiplied by 10 before it is stored, so 3 becomes 30. Only the
                    // first SHIFT_VALUE counts.
                    metaData.shift = int.Parse(line.Substring(start, stop).Trim()) * 10;
                    metUpd = true;
                }

                // The mission is read only while sensor is still empty. The next line is read
                // ahead, and if it is MISSION_INDEX, its value is appended, so "M" and "5" give
                // "M5". The read-ahead line then runs through the remaining tag checks of this
                // iteration but skips the checks above.
                if (line.IndexOf("<MISSION>") > -1 && string.IsNullOrEmpty(metaData.sensor))
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.sensor = line.Substring(start, stop);
                    line = sr.ReadLine();
                    if (!string.IsNullOrEmpty(line) && line.IndexOf("<MISSION_INDEX>") > -1)
                    {
                        start = line.IndexOf('>') + 1;
                        stop = line.IndexOf("</") - start;
                        metaData.sensor = metaData.sensor + line.Substring(start, stop);
                    }
                }

                if (line.IndexOf("<PROCESSING_LEVEL>") > -1 && !metPrev)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.level = line.Substring(start, stop);
                    metPrev = true;
                }

                if (line.IndexOf("<INCIDENCE_ANGLE>") > -1 && !metIncPerc)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string incang = line.Substring(start, stop);
                    incang = incang.Replace(".", NumberDecimalSeparator);
                    metaData.incangle = double.Parse(incang);
                    metIncPerc = true;
                }

                // This check shares the metIncPerc flag with INCIDENCE_ANGLE, so whichever of the
                // two tags appears first supplies incangle.
                if (line.IndexOf("<SATELLITE_INCIDENCE_ANGLE>") > -1 && !metIncPerc)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string incang = line.Substring(start, stop);
                    incang = incang.Replace(".", NumberDecimalSeparator);
                    metaData.incangle = double.Parse(incang);
                    metIncPerc = true;
                }

                if (line.IndexOf("<VIEWING_ANGLE>") > -1 && !metViewPerc)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string viewang = line.Substring(start, stop);
                    viewang = viewang.Replace(".", NumberDecimalSeparator);
                    metaData.viewangle = double.Parse(viewang);
                    metViewPerc = true;
                }

                if (line.IndexOf("<SUN_ELEVATION>") > -1 && !metElePerc)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string sunelang = line.Substring(start, stop);
                    sunelang = sunelang.Replace(".", NumberDecimalSeparator);
                    metaData.sunangel = double.Parse(sunelang);
                    metElePerc = true;
                }

                if (line.IndexOf("<SUN_AZIMUTH>") > -1 && !metAziPerc)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string sunazang = line.Substring(start, stop);
                    sunazang = sunazang.Replace(".", NumberDecimalSeparator);
                    metaData.sunangaz = double.Parse(sunazang);
                    metAziPerc = true;
                }

                // The pattern has no closing ">", so the tag also matches when it carries
                // attributes. The value starts after the first ">" on the line.
                if (line.IndexOf("<THEORETICAL_RESOLUTION") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string res = line.Substring(start, stop);
                    res = res.Replace(".", NumberDecimalSeparator);
                    metaData.resolution = double.Parse(res);
                }

                if (line.IndexOf("<HORIZONTAL_CS_NAME>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.projectionName = line.Substring(start, stop);
                }

                if (line.IndexOf("<DATASET_PRODUCTION_DATE>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.archivingDate = line.Substring(start, stop);
                }

                // lonCnt and latCnt count independently and stop at four each. The first four
                // values fill indices 0-3 in file order, and any further values are ignored.
                if (line.IndexOf("<FRAME_LON>") > -1 && lonCnt < 4)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string lans = line.Substring(start, stop);
                    lans = lans.Replace(".", NumberDecimalSeparator);
                    lons[lonCnt] = double.Parse(lans);
                    lonCnt++;
                }

                if (line.IndexOf("<FRAME_LAT>") > -1 && latCnt < 4)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    string lans = line.Substring(start, stop);
                    lans = lans.Replace(".", NumberDecimalSeparator);
                    lats[latCnt] = double.Parse(lans);
                    latCnt++;
                }

                if (line.IndexOf("<IMAGING_DATE>") > -1 && !acqDate)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    datestr = line.Substring(start, stop);
                    acqDate = true;
                }

                if (line.IndexOf("<IMAGING_TIME>") > -1 && !acqTime)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    timestr = line.Substring(start, stop);
                    acqTime = true;
                }

                if (line.IndexOf("<NCOLS>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.width = int.Parse(line.Substring(start, stop));
                }

                if (line.IndexOf("<NROWS>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.height = int.Parse(line.Substring(start, stop));
                }

                if (line.IndexOf("<NBANDS>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.nbands = line.Substring(start, stop);
                }

                // pixelType becomes the bit count plus " bit ", with DATA_TYPE appended, so NBITS
                // 16 followed by DATA_TYPE X gives "16 bit X". NBITS must come first, because it
                // assigns while DATA_TYPE appends.
                if (line.IndexOf("<NBITS>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.pixelType = line.Substring(start, stop) + " bit ";
                }

                if (line.IndexOf("<DATA_TYPE>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.pixelType += line.Substring(start, stop);
                }

                // This PROCESSING_LEVEL check has no flag, so each match overwrites the value
                // stored by the flagged check above, and the last occurrence in the file is kept.
                if (line.IndexOf("<PROCESSING_LEVEL>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.level = line.Substring(start, stop);
                }

                if (line.IndexOf("<GEOMETRIC_PROCESSING>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.geoCorrectionLevel = line.Substring(start, stop);
                }

                if (line.IndexOf("<RADIOMETRIC_PROCESSING>") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.radiometricCorrectionApplied = line.Substring(start, stop);
                }

                if (line.IndexOf("<ALGORITHM_NAME>") > -1 && !metRes)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.resampling = line.Substring(start, stop);
                    metRes = true;
                }

                // A first ALGORITHM_ACTIVATION other than "Y" clears the resampling name, so
                // resampling keeps a name only when activation is "Y". This depends on
                // ALGORITHM_NAME appearing before it.
                if (line.IndexOf("<ALGORITHM_ACTIVATION>") > -1 && !metResAct)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    if (line.Substring(start, stop) != "Y")
                    {
                        metaData.resampling = string.Empty;
                    }
                    metResAct = true;
                }

                if (line.IndexOf("<DATA_FILE_FORMAT") > -1)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.dataFormat = line.Substring(start, stop);
                }

                if (line.IndexOf("<SOURCE_ID>") > -1 && !metSourceID)
                {
                    int start = line.IndexOf('>') + 1;
                    int stop = line.IndexOf("</") - start;
                    metaData.sourceid = line.Substring(start, stop);
                    metSourceID = true;
                }
            }

            // The time is cut to its first five characters, so "HH:mm:ss" gives "HH:mm". A missing
            // or shorter IMAGING_TIME throws, and the catch wraps the error.
            metaData.acqdati = datestr + " " + timestr[..5];
            // path and row are the three characters on each side of the first "-" in DATASET_NAME,
            // so "X 123-456" gives path "123" and row "456". A name without "-", or with too few
            // characters around it, throws.
            int posi = dsid.IndexOf('-');
            metaData.path = dsid.Substring(posi - 3, 3);
            metaData.row = dsid.Substring(posi + 1, 3);
            metaData.spatRef = SpatRefHelpers.GcsWgs84;
            // For sensors whose name contains the checked mission string, frame index 3 is passed
            // as lower right and index 2 as lower left. Other sensors keep the 0-3 order.
            if (metaData.sensor.Contains("FORMOSAT"))
            {
                metaData.setExtent(lons[0], lats[0], lons[1], lats[1], lons[3], lats[3], lons[2], lats[2]);
            }
            else
            {
                metaData.setExtent(lons[0], lats[0], lons[1], lats[1], lons[2], lats[2], lons[3], lats[3]);
            }

            retList.Add(metaData);
            sr.Close();
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return retList;
    }

    /// <summary>
    /// Read the MET.TXT Meta Data file of ERS-1/ERS-2.
    /// </summary>
    /// <param name="file">file path to the meta file.</param>
    /// <returns>A liste of MetaDataStat class.</returns>
    public static List<MetaDataOld> readMETATXTFile(string file)
    {
        // This reader parses a text report of source images and output components and returns one
        // record per component file, not one per sidecar. The order of the sections in the file
        // drives the parse.
        List<MetaDataOld> reslist = [];
        try
        {
            ArrayList filenames = new ArrayList();
            ArrayList filenameslist = new ArrayList();
            string NumberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string line;
            string poid = string.Empty;
            string level = string.Empty;
            string sensor = string.Empty;
            int componentCnt = 0;
            int posLat = 0;
            int posLon = 0;
            int aktcompid = -1;
            int aktcomp = -1;
            // sourcemeta is indexed by the Product Image ID read after each source entry, and
            // outputmeta by the running component counter. "Number of Source Images:" and "Number
            // of Components:" must come before their entries; otherwise the arrays are still null
            // and the first access throws.
            MetaDataOld[] sourcemeta = null;
            MetaDataOld[] outputmeta = null;
            StreamReader sr = new StreamReader(file);
            while ((line = sr.ReadLine()) != null)
            {
                if (line.IndexOf("Product Order Number:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    poid = line.Substring(start).Trim();
                }

                if (line.IndexOf("Sensor Name:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    sensor = line.Substring(start).Trim();
                }

                if (line.IndexOf("Processing Level:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    level = line.Substring(start).Trim();
                    if (level == "Standard Geometrically Corrected")
                    {
                        level = "Geo";
                    }
                }

                if (line.IndexOf("Number of Source Images:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    sourcemeta = new MetaDataOld[(int.Parse(line.Substring(start).Trim()))];
                }

                // The Product Image ID must be on the next line or the one after it; otherwise the
                // method throws. The ID is used directly as an index, so it must be below the
                // announced number of source images.
                if (line.IndexOf("Source Image ID:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    string sourceId = line.Substring(start).Trim();
                    line = sr.ReadLine()!;
                    if (line.IndexOf("Product Image ID:") > -1)
                    {
                        start = line.IndexOf(':') + 1;
                        aktcompid = int.Parse(line.Substring(start).Trim());
                    }
                    else
                    {
                        line = sr.ReadLine()!;
                        if (line.IndexOf("Product Image ID:") > -1)
                        {
                            start = line.IndexOf(':') + 1;
                            aktcompid = int.Parse(line.Substring(start).Trim());
                        }
                        else
                        {
                            throw new Exception("Error at " + file);
                        }
                    }

                    sourcemeta[aktcompid] = new MetaDataOld(string.Empty, false)
                    { metaDataName = Path.GetFileName(file), sourceid = sourceId };
                }

                // Angle and date lines go into the record of the most recent source image. Values
                // are cut before "degrees", or before "GMT" for the date, so "Sun Angle Azimuth:
                // 140.5 degrees" yields 140.5. Such a line before any source entry leaves
                // aktcompid at -1 and throws.
                if (line.IndexOf("Nominal Collection Azimuth:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    int stop = line.LastIndexOf("degrees") - start;
                    string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                    sourcemeta[aktcompid].nomcollaz = double.Parse(val);
                }

                if (line.IndexOf("Nominal Collection Elevation:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    int stop = line.LastIndexOf("degrees") - start;
                    string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                    sourcemeta[aktcompid].nomcollel = double.Parse(val);
                }

                if (line.IndexOf("Sun Angle Azimuth:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    int stop = line.LastIndexOf("degrees") - start;
                    string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                    sourcemeta[aktcompid].sunangaz = double.Parse(val);
                }

                if (line.IndexOf("Sun Angle Elevation:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    int stop = line.LastIndexOf("degrees") - start;
                    string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                    sourcemeta[aktcompid].sunangel = double.Parse(val);
                }

                if (line.IndexOf("Acquisition Date/Time:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    int stop = line.LastIndexOf("GMT") - start;
                    string val = line.Substring(start, stop).Trim();
                    sourcemeta[aktcompid].acqdati = val;
                }

                if (line.IndexOf("Number of Components:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    componentCnt = int.Parse(line.Substring(start).Trim());
                    outputmeta = new MetaDataOld[componentCnt];
                    // Resetting aktcomp to -1 means that a second "Number of Components:" line
                    // starts component numbering afresh in a new array.
                    aktcomp = -1;
                }

                // Component entries find their Product Image ID the same way as source entries.
                // They copy the angles, date and source ID from that source record, so the source
                // section must come before the components that refer to it.
                if (line.IndexOf("Component ID:") > -1)
                {
                    int start = line.IndexOf(':') + 1;
                    string componentId = line.Substring(start).Trim();
                    line = sr.ReadLine()!;
                    if (line.IndexOf("Product Image ID:") > -1)
                    {
                        start = line.IndexOf(':') + 1;
                        aktcompid = int.Parse(line.Substring(start).Trim());
                    }
                    else
                    {
                        line = sr.ReadLine()!;
                        if (line.IndexOf("Product Image ID:") > -1)
                        {
                            start = line.IndexOf(':') + 1;
                            aktcompid = int.Parse(line.Substring(start).Trim());
                        }
                        else
                        {
                            throw new Exception("Error at " + file);
                        }
                    }

                    aktcomp++;
                    posLat = 0;
                    posLon = 0;
                    outputmeta[aktcomp] = new MetaDataOld(string.Empty, false)
                    {
                        metaDataName = Path.GetFileName(file),
                        nomcollaz = sourcemeta[aktcompid].nomcollaz,
                        nomcollel = sourcemeta[aktcompid].nomcollel,
                        sourceid = sourcemeta[aktcompid].sourceid,
                        sunangaz = sourcemeta[aktcompid].sunangaz,
                        sunangel = sourcemeta[aktcompid].sunangel,
                        acqdati = sourcemeta[aktcompid].acqdati,
                        sensor = sensor,
                        level = level,
                        poid = poid,
                        compid = componentId
                    };
                    // Most corner coordinates start at double.MinValue or double.MaxValue and are
                    // then overwritten directly by the Latitude and Longitude lines. A coordinate
                    // whose line never appears keeps its starting value, and no setExtent call is
                    // made, so no ±180 unwrapping is applied.
                    outputmeta[aktcomp].UL.Y = double.MinValue;
                    outputmeta[aktcomp].LL.Y = double.MaxValue;
                    outputmeta[aktcomp].UR.X = double.MinValue;
                    outputmeta[aktcomp].UL.X = double.MaxValue;
                    outputmeta[aktcomp].UR.Y = double.MinValue;
                    outputmeta[aktcomp].LR.Y = double.MaxValue;
                    outputmeta[aktcomp].UL.Y = double.MinValue;
                    outputmeta[aktcomp].LL.X = double.MaxValue;
                    outputmeta[aktcomp].width = 0;
                    outputmeta[aktcomp].height = 0;
                    outputmeta[aktcomp].spatRef = SpatRefHelpers.GcsWgs84;
                }

                // Component detail lines count only once a component entry exists and while the
                // counter stays within the announced count.
                if (aktcomp > -1 && aktcomp < componentCnt)
                {
                    if (line.IndexOf("Component File Name:") > -1)
                    {
                        int start = line.IndexOf(':') + 1;
                        // Every .tif name on the line is collected. The first is cut before its
                        // ".tif", and the remainder is scanned while more than six characters are
                        // left. "Component File Name: c_red.tif c_nir.tif" gives "c_red.tif" and
                        // "c_nir.tif"; each name must end in a lowercase ".tif".
                        int stop = line.IndexOf(".tif") - start;
                        string componentName = line.Substring(start, stop).Trim();
                        filenames.Add(componentName + ".tif");
                        line = line.Substring(line.IndexOf(".tif") + 4);
                        while (line.Length > 6)
                        {
                            stop = line.IndexOf(".tif");
                            componentName = line.Substring(0, stop).Trim();
                            filenames.Add(componentName + ".tif");
                            line = line.Substring(line.IndexOf(".tif") + 4);
                        }

                        // The component directory is the sidecar's grandparent directory plus
                        // "po_" + poid + "_" + compid, with a trailing separator, so poid "P1" and
                        // component "C2" give ".../po_P1_C2/". The file names are appended to it
                        // at the end.
                        string path = Path.GetDirectoryName(Path.GetDirectoryName(file));
                        outputmeta[aktcomp].filepath =
                            Path.Combine(path, "po_" + outputmeta[aktcomp].poid + "_" + outputmeta[aktcomp].compid) +
                            Path.DirectorySeparatorChar;
                        filenameslist.Add(filenames);
                        filenames = new ArrayList();
                    }

                    // Latitude and Longitude lines fill the corners in the order lower left, upper
                    // left, upper right, lower right. A fifth or later value is ignored.
                    if (line.IndexOf("Latitude:") > -1)
                    {
                        int start = line.IndexOf(':') + 1;
                        int stop = line.LastIndexOf("degrees") - start;
                        string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                        if (posLat == 0)
                        {
                            outputmeta[aktcomp].LL.Y = double.Parse(val);
                        }

                        if (posLat == 1)
                        {
                            outputmeta[aktcomp].UL.Y = double.Parse(val);
                        }

                        if (posLat == 2)
                        {
                            outputmeta[aktcomp].UR.Y = double.Parse(val);
                        }

                        if (posLat == 3)
                        {
                            outputmeta[aktcomp].LR.Y = double.Parse(val);
                        }

                        posLat++;
                    }

                    if (line.IndexOf("Longitude:") > -1)
                    {
                        int start = line.IndexOf(':') + 1;
                        int stop = line.LastIndexOf("degrees") - start;
                        string val = line.Substring(start, stop).Trim().Replace(".", NumberDecimalSeparator);
                        if (posLon == 0)
                        {
                            outputmeta[aktcomp].LL.X = double.Parse(val);
                        }

                        if (posLon == 1)
                        {
                            outputmeta[aktcomp].UL.X = double.Parse(val);
                        }

                        if (posLon == 2)
                        {
                            outputmeta[aktcomp].UR.X = double.Parse(val);
                        }

                        if (posLon == 3)
                        {
                            outputmeta[aktcomp].LR.X = double.Parse(val);
                        }

                        posLon++;
                    }

                    // The Columns and Rows values are cut before "pixels" and trimmed before
                    // parsing.
                    if (line.IndexOf("Columns:") > -1)
                    {
                        int start = line.IndexOf(':') + 1;
                        int stop = line.LastIndexOf("pixels") - start;
                        outputmeta[aktcomp].width = int.Parse(line.Substring(start, stop).Trim());
                    }

                    if (line.IndexOf("Rows:") > -1)
                    {
                        int start = line.IndexOf(':') + 1;
                        int stop = line.LastIndexOf("pixels") - start;
                        outputmeta[aktcomp].height = int.Parse(line.Substring(start, stop).Trim());
                    }
                }
            }

            // Records are emitted only when the number of component entries matches the announced
            // count; otherwise an empty list is returned. Each component is cloned once per file
            // name, in the order the names were listed.
            if (aktcomp + 1 == componentCnt)
            {
                for (int i = 0; i < componentCnt; i++)
                {
                    // filenameslist is indexed by component number, so there must be exactly one
                    // "Component File Name:" line per component, in component order.
                    foreach (string fn in (ArrayList)filenameslist[i])
                    {
                        // MemberwiseClone copies fields shallowly, so the clones share references
                        // such as spatRef. The path strings are reassigned below for each file.
                        MetaDataOld md2 = (MetaDataOld)outputmeta[i].MemberwiseClone();
                        md2.filepath += fn;
                        md2.dateiname = Path.GetFileName(md2.filepath);
                        md2.ordner = Path.GetDirectoryName(md2.filepath);
                        reslist.Add(md2);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error at " + file + ", " + ex.Message);
        }

        return reslist;
    }
}
