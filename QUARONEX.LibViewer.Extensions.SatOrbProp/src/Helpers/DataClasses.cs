/*
 * Models a schedule-request XML document and writes it to a file with XmlSerializer. Also wraps
 * propagated satellite points and passes for display in a map layer. SopLayerPoint wraps one
 * propagated point. It exposes rounded values for a property grid, projects its WGS84 position
 * once in the constructor, and lazily builds and caches coverage polygons in WGS84 and in map
 * coordinates. SopLayerPath derives from SopLayerPoint and is positioned at the pass's closest
 * point. Its Points list wraps every pass point with the path as parent, so each point reports the
 * path's cloud cover. Static export methods write points, coverage areas, swaths and potential
 * swaths as WGS84 features, checking for cancellation after each feature.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Attributes;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using FileInfo = System.IO.FileInfo;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;

// XmlSerializer helpers
// - Define root type
[XmlRoot("DLR_schedule_requests", Namespace = "", IsNullable = false)]
public class DLRScheduleRequests
{
    /// <summary>
    /// Written as an attribute in the XML Schema instance namespace; the xsi prefix registered in
    /// Serialize gives it the xsi: prefix in the output.
    /// </summary>
    [XmlAttribute(AttributeName = "noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
    public string NoNamespaceSchemaLocation { get; set; } = "../schemas/dlr-nsg-schedule-request.xsd";
    
    [XmlElement("header")]
    public DLRHeader Header { get; set; }

    [XmlElement("body")]
    public DLRBody Body { get; set; }
}

// - Header
public class DLRHeader
{
    [XmlElement("originator")]
    public string Originator { get; set; }

    [XmlElement("recipient")]
    public string Recipient { get; set; }

    [XmlElement("schedule_valid_from")]
    
    [DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
    public DateTime ScheduleValidFrom { get; set; }

    [XmlElement("schedule_valid_to")]
    [DateTimeFormat("yyyy-MM-dd HH:mm:ss", DateTimeKind.Utc)]
    public DateTime ScheduleValidTo { get; set; }

    [XmlElement("request_reference")]
    public string RequestReference { get; set; }

    [XmlElement("satellite_name")]
    public string SatelliteName { get; set; }

    [XmlElement("generation_time")]
    public DateTime GenerationTime { get; set; }
}

// - Body
public class DLRBody
{
    /// <summary>
    /// XmlElement on a list writes each item as its own schedule_request element directly under
    /// body, with no wrapping element. The list starts empty so callers can add requests without
    /// creating it.
    /// </summary>
    [XmlElement("schedule_request")]
    public List<DLRScheduleRequest> ScheduleRequests { get; set; } = new();
}
public class DLRScheduleRequest
{
    [XmlElement("request_id")]
    public int RequestId { get; set; }

    [XmlElement("action")]
    public string Action { get; set; }

    [XmlElement("start_time")]
    public DateTime StartTime { get; set; }

    [XmlElement("end_time")]
    public DateTime EndTime { get; set; }

    [XmlElement("bands")]
    public string Bands { get; set; }

    [XmlElement("uplink")]
    public string Uplink { get; set; }
}
// - Serialization helper
public static class DLRScheduleRequestsSerializer
{
    public static void Serialize(DLRScheduleRequests obj, string filePath)
    {
        var settings = new XmlWriterSettings
        {
            Indent = true,
            OmitXmlDeclaration = false // Ensure the XML declaration is included
        };

        // The using declarations are disposed in reverse order: the XmlWriter, then the
        // StreamWriter, then the handle. This way buffered XML is flushed before the file handle
        // is released.
        using var Handler = FS.CreateFile(filePath);
        // A null encoding and a buffer size of -1 select the StreamWriter defaults. leaveOpen is
        // true, so disposing the writer leaves the stream's lifetime to the handle.
        using var writer = new StreamWriter(Handler.Stream, null, -1, true);
        using var xmlWriter = XmlWriter.Create(writer, settings);

        // Passing an explicit namespace set replaces the xsi and xsd declarations XmlSerializer
        // adds by default. Only the xsi prefix and an empty default namespace are declared.
        var namespaces = new XmlSerializerNamespaces();
        namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
        namespaces.Add("", ""); // Explicitly add default namespace

        var serializer = new XmlSerializer(typeof(DLRScheduleRequests));
        serializer.Serialize(xmlWriter, obj, namespaces);
    }
}




public class SopLayerPoint
{
    public readonly SopPoint SopPoint;
    /// <summary>
    /// Set for points created through SopLayerPath.Points and null for a path itself. GetPath
    /// resolves which of the two owns the point.
    /// </summary>
    private readonly SopLayerPath parentPath;
    public readonly DPoint MapPosition;
    public readonly string SatelliteName;
    public readonly SopLayerSatelliteInformation SatProps;
    public readonly ICoordTransform FromWgs84Transform;
    /// <summary>
    /// Used for the Time_UTC display value and for every exported time field.
    /// </summary>
    public readonly DateTime RoundedTime;

    public SopLayerPath GetPath()
    {
        // A SopLayerPath is its own path, since its base is built with a null parent. Any other
        // point falls back to the parent that was passed in.
        return this as SopLayerPath ?? parentPath;
    }
    
    #region PropertyGrid exposed properties
    [PropGrid] public string Satellite => SatelliteName;
    /// <summary>
    /// FFF drops trailing zero fractions, so 12:00:00.500 shows as 12:00:00.5 and 12:00:00.000
    /// shows as 12:00:00.
    /// </summary>
    [PropGrid] public string Time_UTC => RoundedTime.ToString("yyyy-MM-dd HH:mm:ss.FFF");
    [PropGrid] public double Lon => Math.Round(SopPoint.Position.X, 6);
    [PropGrid] public double Lat => Math.Round(SopPoint.Position.Y, 6);
    [PropGrid] public double Height_km => Math.Round(SopPoint.Height_above_Ell / 1000, 3);
    /// <summary>
    /// Subtracts a fixed radius from the length of the ECEF position vector and converts to
    /// kilometres. For example, a vector length of 6,878,137 m gives 500 km.
    /// </summary>
    [PropGrid] public double SphericalHeight_km => Math.Round((SopPoint.SatPos.PositionECEF.Length() - 6378137.0) / 1000, 3);
    [PropGrid] public double Heading => Math.Round(SopPoint.Heading, 2);
    [PropGrid] public double OffNadir => Math.Round(SopPoint.Ona, 2);
    [PropGrid] public double Roll => Math.Round(SopPoint.Roll, 2);
    [PropGrid] public double Pitch => Math.Round(SopPoint.Pitch, 2);
    [PropGrid] public double GSD_m => Math.Round(SopPoint.Gsd, 2);
    [PropGrid] public double SatAz => Math.Round(SopPoint.TargetAzimuth, 2);
    [PropGrid] public double SatEl => Math.Round(SopPoint.TargetElevation, 2);
    [PropGrid] public double SatRange_km => Math.Round(SopPoint.TargetRange / 1000, 3);
    [PropGrid] public bool? Obstructed => SopPoint.Obstructed;
    [PropGrid] public double SunAz => Math.Round(SopPoint.SunAzimuth, 2);
    [PropGrid] public double SunEl => Math.Round(SopPoint.SunElevation, 2);
    [PropGrid] public bool? InShadow => SopPoint.InShadow;

    /// <summary>
    /// Reads the owning path's value, so every point of a pass shows the same cloud cover as the
    /// pass.
    /// </summary>
    [PropGrid]
    public int CloudCover => GetPath().PathCloudCover;
    #endregion

    

    /// <summary>
    /// The keys must match the column names from GetFeatureTableColumns. Values are the rounded
    /// display values, apart from Time_UTC, which is stored as a DateTime to match its column type.
    /// </summary>
    public void FillFeatureAttributes(FeatureRow feature)
    {
        feature["Satellite"] = Satellite;
        feature["Time_UTC"] = RoundedTime;
        feature["Lon"] = Lon;
        feature["Lat"] = Lat;
        feature["Height_km"] = Height_km;
        feature["SphericalHeight_km"] = SphericalHeight_km;
        feature["Heading"] = Heading;
        feature["OffNadir"] = OffNadir;
        feature["Roll"] = Roll;
        feature["Pitch"] = Pitch;
        feature["GSD_m"] = GSD_m;
        feature["SatAz"] = SatAz;
        feature["SatEl"] = SatEl;
        feature["SatRange_km"] = SatRange_km;
        // The obstruction and shadow flags are written only when known; otherwise the field is
        // left unset for this feature.
        if (Obstructed.HasValue)
            feature["Obstructed"] = Obstructed.Value;
        feature["SunAz"] = SunAz;
        feature["SunEl"] = SunEl;
        if (InShadow.HasValue)
            feature["InShadow"] = InShadow.Value;
        feature["CloudCover"] = CloudCover;
    }

    /// <summary>
    /// A new list of column objects is built on each call, so each created table receives its own
    /// columns.
    /// </summary>
    public static List<System.Data.DataColumn> GetFeatureTableColumns()
    {
        return
        [
            DataTableHelpers.CreateColumn("Satellite", typeof(string), null, true, 50),
            DataTableHelpers.CreateColumn("Time_UTC", typeof(DateTime), null,  true),
            DataTableHelpers.CreateColumn("Lon", typeof(double), null,true),
            DataTableHelpers.CreateColumn("Lat", typeof(double), null, true),
            DataTableHelpers.CreateColumn("Height_km", typeof(double), null, true),
            DataTableHelpers.CreateColumn("SphericalHeight_km", typeof(double), null, true),
            DataTableHelpers.CreateColumn("Heading", typeof(double), null, true),
            DataTableHelpers.CreateColumn("OffNadir", typeof(double), null,  true),
            DataTableHelpers.CreateColumn("Roll", typeof(double), null, true),
            DataTableHelpers.CreateColumn("Pitch", typeof(double), null, true),
            DataTableHelpers.CreateColumn("GSD_m", typeof(double), null, true),
            DataTableHelpers.CreateColumn("SatAz", typeof(double), null, true),
            DataTableHelpers.CreateColumn("SatEl", typeof(double), null, true),
            DataTableHelpers.CreateColumn("SatRange_km", typeof(double), null, true),
            DataTableHelpers.CreateColumn("Obstructed", typeof(bool), null, true),
            DataTableHelpers.CreateColumn("SunAz", typeof(double), null, true),
            DataTableHelpers.CreateColumn("SunEl", typeof(double), null,  true),
            DataTableHelpers.CreateColumn("InShadow", typeof(bool), null, true),
            DataTableHelpers.CreateColumn("CloudCover", typeof(double), null,  true),
            
            ];
    }
    
    public static bool LayerHasAllFields(FeatureLayer layer)
    {
        // Compares column names only; types and other column settings are not checked.
        return GetFeatureTableColumns().All(c => layer.FeatureTable.Columns.Contains(c.ColumnName));
    }
    
    /// <summary>
    /// The geometry is the WGS84 position of the propagated point, not the projected MapPosition,
    /// matching the WGS84 table.
    /// </summary>
    public static FeatureTable ExportPoints(ProcessInfo processInfo, string file, IEnumerable<SopLayerPoint> points)
    {
        var loader = FeatureTableLoader.CreateLoader(file, "Points");
        var table = loader.CreateNew(GeometryType.Point, false, GetFeatureTableColumns(), SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out var driverInfo, new FeatureTableCreationOptions(true, null, null));
        using (table.Edit())
        {
            foreach (var point in points)
            {
                var feature = table.CreateAndAttachNewFeature();
                feature.BeginEdit();
                point.FillFeatureAttributes(feature);
                feature.Geometry = new DPoint(point.SopPoint.Position, SpatRefHelpers.GcsWgs84);
                feature.EndEdit();
                // Cancellation is checked after each feature is finished. A cancel throws out of
                // the loop with the features written so far already in the table.
                processInfo.ThrowIfCancellationRequested();
            }
        }

        return table;
    }

    /// <summary>
    /// Each point's coverage comes from GetCoverageAreaPolygonWgs84. A point whose coverage could
    /// not be built gets a feature with a null geometry.
    /// </summary>
    public static FeatureTable ExportCoverageAreas(ProcessInfo processInfo, string file, IEnumerable<SopLayerPoint> points)
    {
        var loader = FeatureTableLoader.CreateLoader(file, "CoverageAreas");
        var table = loader.CreateNew(GeometryType.MultiPolygon, false, GetFeatureTableColumns(), SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out var driverInfo, new FeatureTableCreationOptions(true, null, null));
        using (table.Edit())
        {
            foreach (var point in points)
            {
                var feature = table.CreateAndAttachNewFeature();
                feature.BeginEdit();
                point.FillFeatureAttributes(feature);
                feature.Geometry = point.GetCoverageAreaPolygonWgs84();
                feature.EndEdit();
                processInfo.ThrowIfCancellationRequested();
            }
        }

        return table;
    }

    public SopLayerPoint(SopPoint swathPoint, SopLayerPath parentPath, SopLayerSatelliteInformation satelliteInformation, string satelliteName, ICoordTransform fromWgs84Transform)
    {
        SopPoint = swathPoint;
        this.parentPath = parentPath;
        SatProps = satelliteInformation;
        SatelliteName = satelliteName;
        FromWgs84Transform = fromWgs84Transform;

        // The rounded time is computed once here and reused for display and export.
        RoundedTime = SopPoint.Time.Round(10000);

        // With a transform, the position is projected into the transform's target reference
        // system. If TryTransform fails, MapPosition stays null. Without a transform, the WGS84
        // position is used unchanged.
        if (fromWgs84Transform != null)
        {
            if (fromWgs84Transform.TryTransform(SopPoint.Position, out var point))
                MapPosition = new DPoint(point, fromWgs84Transform.TargetSpatRef);
        }
        else
        {
            MapPosition = new DPoint(SopPoint.Position, SpatRefHelpers.GcsWgs84);
        }
    }

    public virtual DGeometry GetGeometry(bool potentialCoverage)
    {
        return MapPosition;
    }

    /// <summary>
    /// For potential coverage, the point is returned together with its projected coverage area
    /// (when one exists) in one collection in the map's reference system.
    /// </summary>
    public virtual DGeometry GetSelectionGeometry(bool potentialCoverage)
    {
        if (potentialCoverage == false)
            return MapPosition;

        var geometries = new List<DGeometry>();
        geometries.Add(MapPosition);

        var coverageArea = GetCoverageAreaPolygon();
        if (coverageArea != null) geometries.Add(coverageArea);

        return new DGeometryCollection(geometries.ToImmutableArray(), MapPosition.SpatRef, false);
    }

    private DMultiPolygon coverageAreaPolygonWgs84;
    /// <summary>
    /// Builds the coverage area on first use and keeps it. A null result is not remembered, so a
    /// later call tries again.
    /// </summary>
    public DMultiPolygon GetCoverageAreaPolygonWgs84()
    {
        if (coverageAreaPolygonWgs84 == null)
        {

            DMultiPolygon coverage = null;
            try
            {
                // Only optical Earth observation satellites get a coverage area; every other type
                // yields null.
                if (SatProps.Type == SatelliteInformation.SatelliteType.OpticalEarthObservation)
                {
                    // The outer edge is the largest off-nadir angle plus half the field of view.
                    // For example, a maximum of 30 and a FOV of 2 give 31.
                    var angle = SatProps.MaxOffNadirAngle + SatProps.FOV / 2;

                    if (angle > 0)
                    {
                        coverage = new DMultiPolygon(SopPoint.CalculateCoverageAreaPolygon(angle));

                        // With a positive minimum off-nadir angle, the area close to nadir is cut
                        // out. For example, a minimum of 10 and a FOV of 2 give an inner angle of
                        // 9, leaving a ring between 9 and 31.
                        if (coverage != null && SatProps.MinOffNadirAngle > 0)
                        {
                            var innerAngle = SatProps.MinOffNadirAngle - SatProps.FOV / 2;

                            var innerPolygon = SopPoint.CalculateCoverageAreaPolygon(innerAngle);

                            if (innerPolygon != null)
                            {
                                // The difference may come back as a general geometry, so only its
                                // polygon parts are kept as the multipolygon.
                                coverage = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(coverage, innerPolygon));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            coverageAreaPolygonWgs84 = coverage;
        }

        return coverageAreaPolygonWgs84;
    }


    private DMultiPolygon coverageAreaPolygon;
    /// <summary>
    /// Projects the cached WGS84 coverage with the same transform as MapPosition and caches the
    /// result separately, so each projection happens once per point.
    /// </summary>
    public DMultiPolygon GetCoverageAreaPolygon()
    {
        if (coverageAreaPolygon == null)
        {
            var wgs = GetCoverageAreaPolygonWgs84();
            coverageAreaPolygon = wgs?.CreateTransformedMultiPolygon(FromWgs84Transform);
        }

        return coverageAreaPolygon;
    }
}

/// <summary>
/// Represents a whole pass, positioned at the pass's closest point.
/// </summary>
public class SopLayerPath : SopLayerPoint
{
    public readonly SopPath Path;
    private DSinglePolygon swathPolygon;
    private SopLayerPoint[] points;

    /// <summary>
    /// Paths without a WGS84 swath polygon are skipped. The exported swath is the unprojected WGS84
    /// polygon, independent of the SatEl check used by SwathPolygon.
    /// </summary>
    public static FeatureTable ExportPaths(ProcessInfo processInfo, string file, IEnumerable<SopLayerPath> paths)
    {
        var loader = FeatureTableLoader.CreateLoader(file, "Swaths");
        var table = loader.CreateNew(GeometryType.MultiPolygon, false, GetFeatureTableColumns(), SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out var driverInfo, new FeatureTableCreationOptions(true, null, null));
        using (table.Edit())
        {
            foreach (var path in paths.Where(p => p.Path.SwathPolygon != null))
            {
                var feature = table.CreateAndAttachNewFeature();
                feature.BeginEdit();
                path.FillFeatureAttributes(feature);
                feature.Geometry = new DMultiPolygon(path.Path.SwathPolygon);
                feature.EndEdit();
                processInfo.ThrowIfCancellationRequested();
            }
        }

        return table;
    }

    /// <summary>
    /// The constructor always overwrites this with the value it receives.
    /// </summary>
    public readonly int PathCloudCover = -9999;
    /// <summary>
    /// The base is given the closest point with a null parent, so GetPath on a path returns the
    /// path itself.
    /// </summary>
    public SopLayerPath(SopPath path, SopLayerSatelliteInformation satelliteInformation, string satelliteName, ICoordTransform fromWgs84Transform, int pathCloudCover)
        : base(path.ClosestPoint, null, satelliteInformation, satelliteName, fromWgs84Transform)
    {
        Path = path;
        PathCloudCover = pathCloudCover;
    }

    public DSinglePolygon SwathPolygon
    {
        get
        {
            if (swathPolygon == null)
            {
                // A swath is projected only when the satellite is above the horizon at the closest
                // point. Because SatEl is rounded to two decimals, an elevation of 0.004 counts as
                // 0 and yields no swath.
                if (SatEl > 0)
                {
                    swathPolygon = Path.SwathPolygon?.CreateTransformedSinglePolygon(FromWgs84Transform);
                }
            }

            return swathPolygon;
        }
    }

    /// <summary>
    /// Without potential coverage the result is just the projected swath, possibly null. With it,
    /// the point and swath are included when a swath exists, plus the potential swath when
    /// available. If neither is available, the result is null.
    /// </summary>
    public override DGeometry GetGeometry(bool potentialCoverage)
    {
        if (potentialCoverage == false)
            return SwathPolygon;

        var geometries = new List<DGeometry>();
        if (SwathPolygon != null)
        {
            geometries.Add(MapPosition);
            geometries.Add(SwathPolygon);
        }

        var potentialSwath = GetPotentialSwathPolygon();
        if (potentialSwath != null) geometries.Add(potentialSwath);

        if (geometries.Count > 0)
            return new DGeometryCollection(geometries.ToImmutableArray(), MapPosition.SpatRef, false);

        return null;
    }

    /// <summary>
    /// Without potential coverage, the closest point is added next to the swath so both can be
    /// selected. With it, the result of GetGeometry is wrapped in a further collection.
    /// </summary>
    public override DGeometry GetSelectionGeometry(bool potentialCoverage)
    {
        var geometries = new List<DGeometry>();

        if (potentialCoverage == false && SwathPolygon != null)
        {
            geometries.Add(MapPosition);
        }

        var geom = GetGeometry(potentialCoverage);

        if (geom != null)
            geometries.Add(geom);

        if (geometries.Count > 0)
            return new DGeometryCollection(geometries.ToImmutableArray(), MapPosition.SpatRef, false);

        return null;
    }

    public SopLayerPoint[] Points
    {
        get
        {
            if (points == null)
            {
                // Built once on first access. Each wrapper gets this path as parent and shares its
                // satellite data and transform.
                points = Path.PathPoints.Select(
                        p => new SopLayerPoint(p, this, SatProps, SatelliteName, FromWgs84Transform))
                    .ToArray();
            }

            return points;
        }
    }


    public DMultiPolygon GetPotentialSwathPolygonWgs84()
    {
        // Not cached; every call asks the path to compute the polygon again.
        return Path.GetPotentialSwathPolygonWgs84(SatProps);
    }

    private DMultiPolygon potentialSwathPolygon;
    /// <summary>
    /// Projects the potential swath with the path's transform and caches the projected result.
    /// </summary>
    public DMultiPolygon GetPotentialSwathPolygon()
    {
        if (potentialSwathPolygon == null)
        {
            var wgs = GetPotentialSwathPolygonWgs84();
            potentialSwathPolygon = wgs?.CreateTransformedMultiPolygon(FromWgs84Transform);
        }

        return potentialSwathPolygon;
    }


    public static FeatureTable ExportPotentialSwaths(ProcessInfo processInfo, string file, IEnumerable<SopLayerPath> paths)
    {
        // Uses its own three columns instead of the full point column set, because each feature
        // spans a whole pass.
        var fields = new List<System.Data.DataColumn>
        {
            DataTableHelpers.CreateColumn("Satellite", typeof(string), null, true, 50),
            DataTableHelpers.CreateColumn("Time_UTC_Start", typeof(DateTime), null, true),
            DataTableHelpers.CreateColumn("Time_UTC_End", typeof(DateTime), null, true)
        };

        var loader = FeatureTableLoader.CreateLoader(file, "PotentialCoverages");
        var table = loader.CreateNew(GeometryType.MultiPolygon, false, fields, SpatRefHelpers.GcsWgs84, SpatRefHelpers.GcsWgs84, out var driverInfo, new FeatureTableCreationOptions(true, null, null));
        using (table.Edit())
        {
            // Paths without a potential swath are skipped. The polygon is computed once for this
            // filter and again for the geometry below.
            foreach (var path in paths.Where(p => p.GetPotentialSwathPolygonWgs84() != null))
            {
                var feature = table.CreateAndAttachNewFeature();
                feature.BeginEdit();
                feature["Satellite"] = path.Satellite;
                // The start and end times come from the first and last entries of Points, so they
                // follow the order of Path.PathPoints.
                feature["Time_UTC_Start"] = path.Points[0].RoundedTime;
                feature["Time_UTC_End"] = path.Points[path.Points.Length-1].RoundedTime;
                feature.Geometry = path.GetPotentialSwathPolygonWgs84();
                feature.EndEdit();
                processInfo.ThrowIfCancellationRequested();
            }
        }

        return table;
    }
}
