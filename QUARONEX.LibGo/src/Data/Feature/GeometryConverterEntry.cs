/*
 * Lists the ways a feature table can build its geometry from ordinary columns.
 * GetGeometryConverterEntries yields entries in a fixed order, offering a format only when its
 * static GeometryConverter is set. An X,Y entry is added for point types and a corner entry for
 * polygons, and GeometryType.None yields nothing. Each entry checks whether a column type could be
 * its source. In TryCreateGeometryConverter it may add column setters and set the converter passed
 * by ref. When it cannot build a converter, it leaves that value as it was.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter;
using QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
#nullable enable
namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Subclasses set the converter only when they can build one, so callers can test the ref value
/// afterwards to see whether an entry succeeded.
/// </summary>
public abstract class GeometryConverterEntry
{
    /// <summary>
    /// Used as the display text through ToString.
    /// </summary>
    public readonly string Name;
    /// <summary>
    /// The shown entries pass null for Native and X,Y and false for PolygonCorners.
    /// </summary>
    public readonly bool? ZAware;

    public abstract bool IsPossibleSourceType(Type type);

    public abstract void TryCreateGeometryConverter(FeatureTable featureTable,
        List<IGeometryColumnValueSetter> geometryColumnValueSetters,
        ref IColumnToGeometryConverter columnToGeometryConverter);

    public static IEnumerable<GeometryConverterEntry> GetGeometryConverterEntries(GeometryType geometryType)
    {
        if (geometryType == GeometryType.None)
        {
            yield break;
        }

        if (GeometryConverter.PostgisConverter != null)
        {
            // Each generic entry carries a list of the special columns it can read. Related
            // encodings such as PostGIS, EWKB and HEXEWKB appear in each other's lists.
            yield return GenericGeometryConverterEntry.Create<object>("PostGIS", GeometryConverter.PostgisConverter, specialColumns: new[]
                { SpecialColumn.Geometry_Postgis, SpecialColumn.Geometry_HEXEWKB, SpecialColumn.Geometry_EWKB });
        }

        if (GeometryConverter.SqlGeometryConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<object>("SqlGeometry", GeometryConverter.SqlGeometryConverter, specialColumns: new[]
                { SpecialColumn.Geometry_SqlGeometry });
        }

        if (GeometryConverter.SqlGeographyConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<object>("SqlGeography", GeometryConverter.SqlGeographyConverter, specialColumns: new[]
                { SpecialColumn.Geometry_SqlGeography });
        }

        if (GeometryConverter.JsonObjectConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<object>("JsonObject", GeometryConverter.JsonObjectConverter, false, new[]
                { SpecialColumn.Geometry_Json, SpecialColumn.Geometry_JsonStr });
        }

        // Offered for points (the query layer form's point type is MultiPoint).
        if (geometryType == GeometryType.Point || geometryType == GeometryType.MultiPoint)
        {
            // Offered for Point and MultiPoint only, so other geometry types never see the X,Y
            // choice.
            yield return new PointCoordinatesConverterEntry();
        }
        
        if (geometryType == GeometryType.Polygon)
        {
            // Offered for Polygon only; MultiPolygon gets no corner entry.
            yield return new PolygonCornersConverterEntry();
        }

        if (GeometryConverter.WkbConverter != null)
        {
            // The generic entries from here on are typed by source value: byte arrays for the
            // binary formats, strings for WKT, HexEWKB, GML and JsonString, and object for
            // TextCoordinateList.
            yield return GenericGeometryConverterEntry.Create<byte[]>("WKB", GeometryConverter.WkbConverter, specialColumns: new[]
                { SpecialColumn.Geometry_WKB });
        }

        if (GeometryConverter.EWkbConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<byte[]>("EWKB", GeometryConverter.EWkbConverter, specialColumns: new[]
                { SpecialColumn.Geometry_EWKB, SpecialColumn.Geometry_HEXEWKB, SpecialColumn.Geometry_Postgis });
        }

        if (GeometryConverter.GpkgConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<byte[]>("GPKG", GeometryConverter.GpkgConverter, specialColumns: new[]
                { SpecialColumn.Geometry_GPKG });
        }

        if (GeometryConverter.ShapeConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<byte[]>("SHAPE", GeometryConverter.ShapeConverter, specialColumns: new[]
                { SpecialColumn.Geometry_SHAPE });
        }

        if (GeometryConverter.WktConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<string>("WKT", GeometryConverter.WktConverter, specialColumns: new[]
                { SpecialColumn.Geometry_WKT });
        }

        if (GeometryConverter.HexEWkbConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<string>("HexEWKB", GeometryConverter.HexEWkbConverter, specialColumns: new[]
                { SpecialColumn.Geometry_HEXEWKB, SpecialColumn.Geometry_EWKB, SpecialColumn.Geometry_Postgis });
        }

        if (GeometryConverter.GmlConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<string>("GML", GeometryConverter.GmlConverter, specialColumns: new[]
                { SpecialColumn.Geometry_GML });
        }

        if (GeometryConverter.JsonStringConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<string>("JsonString", GeometryConverter.JsonStringConverter, false, new[]
                { SpecialColumn.Geometry_JsonStr, SpecialColumn.Geometry_Json });
        }

        if (GeometryConverter.TextCoordinateListConverter != null)
        {
            yield return GenericGeometryConverterEntry.Create<object>("TextCoordinateList", GeometryConverter.TextCoordinateListConverter, false, 
                new[] { SpecialColumn.Geometry_TextCoordinateList });
        }
    }

    protected GeometryConverterEntry(string name, bool? zAware)
    {
        Name = name;
        ZAware = zAware;
    }

    public override string ToString()
    {
        return Name;
    }
}

/// <summary>
/// Represents geometry stored natively. It accepts any column type and builds nothing.
/// </summary>
public sealed class NativeGeometryConverterEntry : GeometryConverterEntry
{
    public NativeGeometryConverterEntry() : base("Native", null)
    {
    }

    /// <summary>
    /// The empty body leaves both the setter list and the ref converter unchanged.
    /// </summary>
    public override void TryCreateGeometryConverter(FeatureTable featureTable, List<IGeometryColumnValueSetter> geometryColumnValueSetters, ref IColumnToGeometryConverter columnToGeometryConverter)
    {
    }

    public override bool IsPossibleSourceType(Type type) => true;
}

public sealed class PointCoordinatesConverterEntry : GeometryConverterEntry
{
    public PointCoordinatesConverterEntry() : base("X,Y", null)
    {
    }

    /// <summary>
    /// Only numeric column types can hold a coordinate.
    /// </summary>
    public override bool IsPossibleSourceType(Type type) => DataTableHelpers.IsNumericType(type);
    
    public override void TryCreateGeometryConverter(FeatureTable featureTable, List<IGeometryColumnValueSetter> geometryColumnValueSetters, ref IColumnToGeometryConverter columnToGeometryConverter)
    {
        // Each coordinate is found through the table's special column name and must be a numeric
        // column. Z is looked up only for Z-aware tables.
        DataColumn xColumn = featureTable.FindNumericColumn(featureTable.SpecialColumnNames[SpecialColumn.Point_X]);
        DataColumn yColumn = featureTable.FindNumericColumn(featureTable.SpecialColumnNames[SpecialColumn.Point_Y]);
        DataColumn zColumn = featureTable.ZAware ? featureTable.FindNumericColumn(featureTable.SpecialColumnNames[SpecialColumn.Point_Z]) : null;
        // Setters are added one by one for whichever coordinate columns exist, even when X or Y is
        // missing.
        if (xColumn != null)
        {
            geometryColumnValueSetters.Add(new XPositionColumnSetter(xColumn));
        }

        if (yColumn != null)
        {
            geometryColumnValueSetters.Add(new YPositionColumnSetter(yColumn));
        }

        if (zColumn != null)
        {
            geometryColumnValueSetters.Add(new ZPositionColumnSetter(zColumn));
        }

        // A point converter needs a set shape type other than None and both X and Y columns; a
        // missing Z column is passed as null.
        if (featureTable.ShapeTypeSetting.IsSet &&
            featureTable.ShapeTypeSetting.Value != GeometryType.None &&
            xColumn != null && yColumn != null)
        {
            columnToGeometryConverter = new XYZColumnToPointConverter(xColumn, yColumn, zColumn, featureTable.ZAware);
        }
    }
}

public sealed class PolygonCornersConverterEntry : GeometryConverterEntry
{
    public PolygonCornersConverterEntry() : base("PolygonCorners", false)
    {
    }

    /// <summary>
    /// Returns false for every type, so no single column is offered as the source for this entry.
    /// </summary>
    public override bool IsPossibleSourceType(Type type) => false;

    public override void TryCreateGeometryConverter(FeatureTable featureTable, List<IGeometryColumnValueSetter> geometryColumnValueSetters, ref IColumnToGeometryConverter columnToGeometryConverter)
    {
        if (featureTable.ShapeTypeSetting.IsSet &&
            featureTable.ShapeTypeSetting.Value != GeometryType.None)
        {
            // The eight columns are ordered upper-left, upper-right, lower-right, lower-left, each
            // as X then Y. This order is the one the polygon converter receives.
            DataColumn[] dataColumns = new[]
            {
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.ULX]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.ULY]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.URX]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.URY]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.LRX]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.LRY]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.LLX]), 
                featureTable.FindColumn(featureTable.SpecialColumnNames[SpecialColumn.LLY])
            };
            // All eight corner columns must be found. If any is missing, nothing is set and no
            // setters are added.
            if (dataColumns.All(c => c != null))
            {
                columnToGeometryConverter = new CornerColumnsToPolygonConverter(dataColumns);
            }
        }
    }
}
