/*
 * Reads LAS/LAZ point clouds through laszip into an in-memory list of points with byte colors and
 * classification, plus height statistics. The loader rebuilds a dataset from the saved XML
 * attributes ColorMax and SpatialReference, which ExportLoaderInfo writes back, so both sides must
 * use the same attribute names. The constructor reads the header for extent and count, then reads
 * every point in order. It scales colors by 255/colorMax and sums Z values for the mean and
 * standard deviation. GetInfo is a separate quick probe that samples up to 100 points for color
 * and scans variable-length records for a WKT spatial reference.
 */
namespace QUARONEX.LibViewer.PointCloud;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Data;
using System.Xml;
using QUARONEX.LibGo.Helpers;
using Microsoft.Extensions;
using Microsoft.Extensions.Logging;

using QUARONEX.LibGo.Drawing;

using QUARONEX.LibGo.Collections;
using laszip.net;
using QUARONEX.LibGo.Raster;
using System.Text;

public class LasCloudDatasetLoader : CloudDatasetLoader
{
    /// <summary>
    /// Returns null for any format other than Las so that other loaders can try. For Las it builds
    /// the dataset directly, which reads the whole file.
    /// </summary>
    public override CloudDataset? TryLoad(PointCloudFormat cloudFormat, string path, ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger? errorLogger)
    {
        if (cloudFormat == PointCloudFormat.Las)
        {
            int colorMax = 255;
            // ColorMax stays 255 if the attribute is missing.
            _ = XmlHelper.importAttribute<int>(importSettings, xmlNode, "ColorMax", ref  colorMax, errorLogger);
            ISpatRef spatRef = null;
            string spatialReference = null;
            // A missing SpatialReference leaves spatRef null, which lets the constructor fall back
            // to its WGS84 guess.
            if (XmlHelper.importOptionalAttribute<string>(importSettings, xmlNode, "SpatialReference", ref spatialReference, errorLogger))
            {
                spatRef = SpatRefHelpers.CreateFromWkt(spatialReference, true);
            }
            return new LasCloudDataset(path, spatRef, colorMax);
        }
        return null;
    }
}

public class LasCloudDataset : CloudDataset
{
    public int colorMax;
    public override PointCloudFormat Format => PointCloudFormat.Las;
    public readonly bool IsCompressed;


    public LasCloudDataset(string file, ISpatRef? spatRef,int colorMax = 255) : base(file) 
    {
        using (ProcessInfo.Create(out var processInfo, ResLibGoDataStrings.Loading_Data___))
        using (var progressbar = processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___ ,ProgressStyle.Default))
        {
            this.colorMax = colorMax;
            var dll = new laszip_dll();
            using var fileHandler = FS.OpenFile(FilePath);
            // Opening the reader fills dll.header and sets IsCompressed. The finally block below
            // closes the reader even if reading the points throws.
            dll.laszip_open_reader(fileHandler.Stream, ref IsCompressed);
            try
            {
                Envelope = new DEnvelope(new Extent(dll.header.min_x, dll.header.min_y, dll.header.max_x, dll.header.max_y),dll.header.min_z, dll.header.max_z, spatRef);

                // Without a spatial reference, a tiny extent centred inside longitude and latitude
                // bounds is taken as geographic degrees. For example, centre (8.5, 47.3) with a
                // 0.2 diagonal becomes WGS84, while projected metre coordinates fail the diagonal
                // test.
                if (Envelope.SpatRef == null)
                {
                    if (Envelope.Extent.Diag.Length() < 1)
                    {
                        if (Envelope.Extent.Center.X > -180)
                        {
                            if (Envelope.Extent.Center.X < 180)
                            {
                                if (Envelope.Extent.Center.Y > -90)
                                {
                                    if (Envelope.Extent.Center.Y < 90)
                                    {
                                        Envelope = Envelope.CreateAdjustedEnvelope(SpatRefHelpers.GcsWgs84, true);
                                    }
                                }
                            }
                        }
                    }
                }

                // A zero legacy count means the count is held only in the 64-bit extended field
                // used by newer LAS versions.
                PointCount = dll.header.number_of_point_records;
                if (PointCount == 0)
                {
                    PointCount = (long)dll.header.extended_number_of_point_records;
                }

                Points = new HugeList<CloudPoint>(0, PointCount);


                // This factor maps the source color range onto 0..255. For example, colorMax 65535
                // gives c ≈ 0.00389, so a channel value of 65535 becomes 255.
                double c = 255.0 / this.colorMax;
                var scoords = new double[3];
                CloudPoint p = new();
                double sum = 0;
                double sumSq = 0;
                for (long i = 0; i < PointCount; i++)
                {
                    dll.laszip_read_point();
                    dll.laszip_get_coordinates(scoords);
            
                    p.Coordinate.X = scoords[0];
                    p.Coordinate.Y = scoords[1];
                    p.Coordinate.Z = scoords[2];

                    sum += p.Coordinate.Z;
                    sumSq += p.Coordinate.Z * p.Coordinate.Z;

                    p.Classification = dll.point.classification;
                    p.Color.Alpha = 255;
                    // With the default colorMax of 255 the factor is exactly 1, so channels are
                    // cast directly without scaling.
                    if (c == 1.0)
                    {
                        p.Color.Red = (byte)dll.point.rgb[0];
                        p.Color.Green = (byte)dll.point.rgb[1];
                        p.Color.Blue = (byte)dll.point.rgb[2];
                    }
                    else
                    {
                        p.Color.Red = (byte)ColorValue.CropBoth(dll.point.rgb[0] * c);
                        p.Color.Green = (byte)ColorValue.CropBoth(dll.point.rgb[1] * c);
                        p.Color.Blue = (byte)ColorValue.CropBoth(dll.point.rgb[2] * c);
                    }

                    Points.Add(ref p);

                    if (progressbar != null)
                    {
                         // Each point adds 1/PointCount, so the bar reaches 1.0 after the last
                         // point.
                         progressbar.IncrementProgress(1.0 / PointCount);
                    }
                }

                double mean = -1;
                double stddev = -1;
                if (PointCount > 0)
                {
                    mean = sum / PointCount;
                    // Variance is the mean of squares minus the square of the mean. For example, Z
                    // values 1 and 3 give mean 2 and sumSq/2 = 5, so variance is 1 and stddev is
                    // 1.
                    stddev = (sumSq / PointCount - mean * mean).SqrtSafe();
                }
                Stats = new BandStats(true, 0L, Envelope.MinZ, Envelope.MaxZ, mean, stddev, false);
            }
            finally
            {
                dll.laszip_close_reader();
            }
        }
    }

    /// <summary>
    /// Probes a file without loading it. Colored is true when any of the first 100 points has a
    /// nonzero RGB channel. The spatial reference is the first VLR payload that parses as WKT after
    /// UTF-8 decoding, and VLRs that throw are skipped.
    /// </summary>
    public static (ISpatRef? spatRef, bool isColored) GetInfo(string file)
    {
        var dll = new laszip_dll();
        using var fileHandler = FS.OpenFile(file);
        bool isCompressed = false;
        dll.laszip_open_reader(fileHandler.Stream, ref isCompressed);
        long pointCount = dll.header.number_of_point_records;
        if (pointCount == 0)
        {
            pointCount = (long)dll.header.extended_number_of_point_records;
        }
        var isColored = false;
        for (long i = 0; i < Math.Min(pointCount, 100); i++)
        {
            dll.laszip_read_point();
            isColored = (dll.point.rgb[0] != 0 || dll.point.rgb[1] != 0 || dll.point.rgb[2] != 0);
            if (isColored)
                break;
        }

        ISpatRef? spatRef = null;

        if (dll.header.vlrs != null)
        {
            foreach (var vlr in dll.header.vlrs)
            {
                try
                {
                    spatRef = SpatRefHelpers.CreateFromWkt(Encoding.UTF8.GetString(vlr.data), true);
                    if (spatRef != null)
                    {
                        break;
                    }
                }
                catch { }
            }
        }
        return (spatRef, isColored);
    }

    /// <summary>
    /// Writes the attributes that LasCloudDatasetLoader.TryLoad reads, so a saved dataset reloads
    /// with the same color scaling and spatial reference.
    /// </summary>
    public override void ExportLoaderInfo(ExportImportSettings exportSettings, XmlNode xmlNode)
    {
        base.ExportLoaderInfo(exportSettings, xmlNode);

        var xmlDocument = xmlNode.OwnerDocument;
        XmlHelper.exportAttribute(exportSettings, xmlDocument, xmlNode, "ColorMax", colorMax);
        if (Envelope.SpatRef != null)
        {
            XmlHelper.exportAttribute(exportSettings, xmlDocument, xmlNode, "SpatialReference", Envelope.SpatRef.GetSpatRefWkt());
        }
    }
}
