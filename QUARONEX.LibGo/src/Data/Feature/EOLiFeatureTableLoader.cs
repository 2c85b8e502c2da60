/*
 * Builds a FeatureTable from an EOLi XML document opened through EOLiFeatureTableInfoSource. The
 * table name selects a node by a backslash path from the document element. Columns come from
 * EOLiColumnMapping on that node, and each child node of it becomes a row filled through the
 * mappings' property paths. When a polygon coordinates column is present, a WGS84 polygon geometry
 * is built per row and reprojected; otherwise geometry handling is left to the base table
 * initialization.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Immutable;
using System.Data;
using System.Globalization;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Loader for EOLi files.
/// </summary>
public sealed class EOLiFeatureTableLoader : FeatureTableLoader
{
    public const string PrefixEOLi = "EOLi:";

    public override bool IsTempFeatureTable => false;
    public override bool SupportsFilterWhereClause => false;
    public override bool SupportsFilterGeometry => false;

    public EOLiFeatureTableLoader(string connection, string filePath, string name,
        SpecialColumnNames specialColumnNames,
        Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
        Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        : base(connection, filePath, name, null, specialColumnNames,
              null, null, null,
              shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
    {
    }

    // XML serialization

    public static EOLiFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        ImportInfoFromXml(importSettings, xmlNode, errorLogger,
            out string connection, out string name, out _, out SpecialColumnNames specialColumnNames, out _,
            out _, out _, out Setting<GeometryType> shapeTypeSetting, out Setting<bool> zAwareSetting, out Setting<ISpatRef> srcSpatRefSetting,
            out OverrideColumnProperty[] overrideColumnProperties);

        // A non-null path means a local file; its text inside the connection is replaced by the
        // project-resolved absolute path, keeping the prefix and any pipe parts.
        string filePath = EOLiFeatureTableInfoSource.ExtractFilePath(connection);
        if (filePath != null)
        {
            // Adjust absolute path if file exists relative to project
            string absPath = importSettings.GetAbsolutePath(filePath, true);
            connection = connection.Replace(filePath, absPath);
        }

        return new EOLiFeatureTableLoader(connection, filePath, name, specialColumnNames, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
    }

    // Clone

    public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
    {
        // The file path is recomputed from the new connection rather than copied, so a web address
        // yields null.
        string filePath = EOLiFeatureTableInfoSource.ExtractFilePath(adjustedConnection);
        return new EOLiFeatureTableLoader(adjustedConnection, filePath, Name, SpecialColumnNames, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
    }

    // OpenExistingInternal

    protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
    {
        using var progress = processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee);
        XmlDocument xmlDoc = EOLiFeatureTableInfoSource.OpenXmlDocument(processInfo, Connection);
        XmlNode xmlNode = xmlDoc.DocumentElement;

        // A non-blank error element in the response is raised as an exception before any table is
        // built.
        XmlNode errorMessageNode = xmlDoc.GetFirstNode("ns2:errorMessage");
        if (errorMessageNode != null && !string.IsNullOrWhiteSpace(errorMessageNode.InnerText))
        {
            // Throw server error message
            throw new Exception(errorMessageNode.InnerText);
        }

        // For a name like "a\b" the node becomes the first "a" child of the document element, then
        // its first "b" child; RootTable keeps the document element itself.
        if (Name != EOLiFeatureTableInfoSource.RootTable)
        {
            string[] names = Name.Split('\\');
            for (int i = 0; i < names.Length; i++)
            {
                xmlNode = xmlNode.GetFirstChildNode(names[i]);
            }
        }

        FeatureTable featureTable = new() { TableName = Name };

        GeometryType shapeType = GeometryType.None;
        if (ShapeTypeSetting.IsSet) shapeType = ShapeTypeSetting.Value;

        bool zAware = false;
        if (ZAwareSetting.IsSet) zAware = ZAwareSetting.Value;

        ISpatRef srcSpatRef = null;
        if (SrcSpatRefSetting.IsSet) srcSpatRef = SrcSpatRefSetting.Value;

        char[] tupleSplit = [',', ' '];
        // Columns are derived from the first child of the selected node only, so elements that
        // appear only in later children get no column; null leaves the table without columns or
        // rows.
        var mappings = EOLiColumnMapping.GetColumnMappings(xmlNode);
        if (mappings != null && mappings.Length > 0)
        {
            // Add: columns
            string logPrefix = featureTable.TableName;
            if (!string.IsNullOrEmpty(logPrefix)) logPrefix += ": ";
            foreach (EOLiColumnMapping mapping in mappings)
            {
                featureTable.Columns.Add(mapping.Column);
            }

            // Decode: check special case
            DataColumn geometryPolygonColumn = featureTable.FindColumn("dataExt.geoEle.polygon.coordinates");
            if (geometryPolygonColumn == null) { geometryPolygonColumn = featureTable.FindColumn("ns2:dataExt.ns2:geoEle.ns2:polygon.ns2:coordinates"); }
            ICoordTransform reprojection = null;

            // A coordinates column overrides the shape type, Z and source reference settings, so
            // these polygons are treated as 2D WGS84. A given forward transform wins; otherwise
            // one is built only when the references differ and can be transformed.
            if (geometryPolygonColumn != null)
            {
                shapeType = GeometryType.Polygon;
                zAware = false;
                srcSpatRef = SpatRefHelpers.GcsWgs84;
                if (fwTransform != null)
                {
                    reprojection = fwTransform;
                }
                else if (!SpatRefHelpers.IsEqualOrCannotTransform(srcSpatRef, destSpatRef))
                {
                    reprojection = SpatRefHelpers.GetReprojectionTransform(srcSpatRef, destSpatRef);
                }
            }

            // Add rows
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                // Every child node of the selected node becomes one row; values whose path is
                // absent in that node stay unset.
                DataRow row = featureTable.NewRow();
                foreach (EOLiColumnMapping mapping in mappings)
                {
                    object value = mapping.GetValue(childNode);
                    if (value != null) row[mapping.Column] = value;
                }

                if (geometryPolygonColumn != null)
                {
                    try
                    {
                        if (row[geometryPolygonColumn] is string str && !string.IsNullOrEmpty(str))
                        {
                            // Values are split on commas and spaces and read in pairs, the second
                            // of each pair becoming X and the first Y: "10,20 11,21 12,22" gives
                            // (20,10), (21,11), (22,12). A trailing odd value is dropped by the
                            // integer division.
                            string[] tuples = str.Split(tupleSplit, StringSplitOptions.RemoveEmptyEntries);
                            int count = tuples.Length / 2;

                            ImmutableArrayFixedSizeBuilder<DVector2> points = new(count + 1);
                            for (int i = 0; i < count; i++)
                            {
                                points[i] = new DVector2(double.Parse(tuples[2 * i + 1], CultureInfo.InvariantCulture), double.Parse(tuples[2 * i + 0], CultureInfo.InvariantCulture));
                            }

                            // The builder has one extra slot so the first point can be repeated to
                            // close the ring.
                            points[count] = points[0];

                            ((FeatureRow)row).SetInternalGeometry(new DMultiPolygon(points.MoveToImmutable(), SpatRefHelpers.GcsWgs84).GetValid().CreateTransformed(reprojection));
                        }
                    }
                    catch (Exception e)
                    {
                        // A coordinate string that fails to parse only logs a warning naming the
                        // feature by its first column value, and the row is still added without
                        // geometry.
                        UnstructedLoggerExtensions.LogWarning(processInfo, e, $"{logPrefix}Could not get geometry of Feature '{(mappings.Length > 0 ? row[mappings[0].Column] : "unknown")}'");
                    }
                }

                featureTable.Rows.Add(row);
            }
        }

        // Without configured special column names, the database defaults are used.
        SpecialColumnNames specialColumnNames = SpecialColumnNames ?? SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.Databases);

        featureTable.InitializeFeatureTable(this, null, specialColumnNames, ShapeTypeSetting, null, shapeType, zAware, false, srcSpatRef, destSpatRef, fwTransform, bwTransform);
        featureTable.SetInitialGeometriesFromColumnValues(processInfo);

        return featureTable;
    }
}
