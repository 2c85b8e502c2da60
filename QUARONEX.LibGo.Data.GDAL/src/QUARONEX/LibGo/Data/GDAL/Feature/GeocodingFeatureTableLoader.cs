/*
 * Opens a geocoding result as a feature table. The query is sent through an OgrGeocodingSession
 * chosen by the connection string, and the returned layer is wrapped in a FeatureTable through a
 * GDALFeatureTableUpdater. Shape type, Z awareness and source spatial reference come from the
 * loader's settings when they are set, and otherwise from the result layer. The session is
 * released on every path, and the result layer is disposed only when building the table fails. The
 * loader can be copied with a different connection or rebuilt from exported XML.
 */
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public sealed class GeocodingFeatureTableLoader : FeatureTableLoader
{
    /// <summary>
    /// The loader reports no support for where-clause or geometry filters, so any filter values it
    /// stores are not applied by this loader.
    /// </summary>
    public override bool IsTempFeatureTable => false;
    public override bool SupportsFilterWhereClause => false;
    public override bool SupportsFilterGeometry => false;

    public GeocodingFeatureTableLoader(string connection, string name, string query, SpecialColumnNames? specialColumnNames, string? filterWhereClause,
        DGeometry? filterGeometry, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef?> srcSpatRefSetting,
        OverrideColumnProperty[]? overrideColumnProperties)
        : base(connection, null, name, query, specialColumnNames, filterWhereClause, filterGeometry, null, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties) { }

    /// <summary>
    /// Only the connection changes; every other stored setting is copied unchanged into the new
    /// loader.
    /// </summary>
    public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
    {
        return new GeocodingFeatureTableLoader(adjustedConnection, Name, Query, SpecialColumnNames, FilterWhereClause, FilterGeometry, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting,
            OverrideColumnProperties);
    }

    /// <summary>
    /// Returns null when the geocoder yields no layer. The session is released in the finally block
    /// in that case too.
    /// </summary>
    protected override FeatureTable? OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform? fwTransform, ICoordTransform? bwTransform)
    {
        var session = OgrGeocodingSession.GetGeocodingSession(Connection);
        try
        {
            var geocodingLayer = session.Geocode(Name, Query);
            if (geocodingLayer != null)
            {
                try
                {
                    GeometryType shapeType;
                    bool zAware, mAware, addFTAttributes;
                    // An explicit shape type overrides the layer definition. M values and extra
                    // attributes are then turned off, and Z awareness comes from ZAwareSetting.
                    if (ShapeTypeSetting.IsSet)
                    {
                        shapeType = ShapeTypeSetting.Value;
                        zAware = ZAwareSetting.Value;
                        mAware = false;
                        addFTAttributes = false;
                    }
                    else
                    {
                        using var ldef = geocodingLayer.Layer.GetLayerDefn();
                        GDALFeatureTableHelpers.GetShapeType(ldef.GetGeomType(), out shapeType, out zAware, out mAware, out addFTAttributes);
                        // Single-part types are widened to their multi-part forms. For example, a
                        // layer reporting Polygon becomes a MultiPolygon table, and a Line layer
                        // becomes a Polyline table.
                        if (shapeType == GeometryType.Polygon)
                        {
                            shapeType = GeometryType.MultiPolygon;
                        }
                        else if (shapeType == GeometryType.Line)
                        {
                            shapeType = GeometryType.Polyline;
                        }
                    }
                    var fileTableCaps = new FeatureTableCaps(false);
                    ISpatRef srcSpatRef;
                    if (SrcSpatRefSetting.IsSet)
                    {
                        srcSpatRef = SrcSpatRefSetting.Value;
                    }
                    else
                    {
                        // If the geocoding layer reports no spatial reference, WGS84 is assumed.
                        srcSpatRef = geocodingLayer.GetSpatRef() ?? SpatRefHelpers.GcsWgs84;
                    }
                    var ft = new FeatureTable();
                    new GDALFeatureTableUpdater<FeatureTable>(processInfo, ft, this, geocodingLayer, true, fileTableCaps, shapeType, zAware, mAware, addFTAttributes, srcSpatRef, destSpatRef,
                        fwTransform, bwTransform);
                    return ft;
                }
                catch
                {
                    geocodingLayer.Dispose();
                    throw;
                }
            }
            return null;
        }
        finally
        {
            session.ReleaseLayerSource();
        }
    }

    public static FeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
    {
        ImportInfoFromXml(importSettings, xmlNode, errorLogger, out var connection, out var name, out var query, out var specialColumnNames, out var filterWhereClause, out var filterGeometry,
            out var secondaryWorkingUnitFilter, out var shapeTypeSetting, out var zAwareSetting, out var srcSpatRefSetting, out var overrideColumnProperties);
        // Older or partial XML may carry no query. In that case the table name itself is used as
        // the geocoding query.
        query ??= name;
        return new GeocodingFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, filterGeometry, shapeTypeSetting, zAwareSetting, srcSpatRefSetting,
            overrideColumnProperties);
    }
}
