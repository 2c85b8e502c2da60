/*
 * Maps each SpecialColumn role to a column name, using a per-type table of default names plus
 * explicit overrides. SpecialColumnNamesCreator is the editable builder: it keeps only names that
 * differ from the default, and Create copies them into a SpecialColumnNames, whose GetCreator goes
 * back the other way. SpecialColumnNames resolves a name from its overrides first and then the
 * shared defaults. It also lists geometry-derived columns that a table lacks, and reads and writes
 * its overrides as XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using static QUARONEX.LibGo.Data.Feature.SpecialColumns.SpecialColumn;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns;

/// <summary>
/// Editable set of name overrides over one defaults type; the indexer always returns a name, either
/// overridden or default.
/// </summary>
public class SpecialColumnNamesCreator : IEnumerable<KeyValuePair<SpecialColumn, string>>
{
  public readonly SpecialColumnNamesDefaultsType DefaultsType;

  /// <summary>
  /// Holds only entries that differ from the default for DefaultsType, so its count is the number
  /// of real overrides.
  /// </summary>
  private readonly Dictionary<SpecialColumn, string> specialColumns = new Dictionary<SpecialColumn, string>();

  public SpecialColumnNamesCreator(SpecialColumnNamesDefaultsType defaultsType)
  {
    this.DefaultsType = defaultsType;
  }

  /// <summary>
  /// Counts overrides, not all roles; a fresh creator has 0.
  /// </summary>
  public int Count => specialColumns.Count;

  public string this[SpecialColumn column]
  {
    get
    {
      if (specialColumns.TryGetValue(column, out var name))
        return name;

      return SpecialColumnNames.GetDefault(DefaultsType, column);
    }

    // Assigning the default name removes the override instead of storing it, so setting a role
    // back to its default leaves no trace. A null or empty name differs from every default and is
    // stored, which makes GetMissingSpecialColumn skip that role.
    set
    {
      if (value != SpecialColumnNames.GetDefault(DefaultsType, column))
      {
        if (!specialColumns.TryAdd(column, value))
          specialColumns[column] = value;
      }
      else
      {
        specialColumns.Remove(column);
      }
    }
  }

  /// <summary>
  /// Copies the current overrides, so later edits to this creator do not reach the result.
  /// </summary>
  public SpecialColumnNames Create()
  {
    return new SpecialColumnNames(this);
  }

  /// <summary>
  /// Enumerates only the overrides, which is what the SpecialColumnNames constructor copies.
  /// </summary>
  public IEnumerator<KeyValuePair<SpecialColumn, string>> GetEnumerator()
  {
    return specialColumns.GetEnumerator();
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return specialColumns.GetEnumerator();
  }
}

/// <summary>
/// Name lookup whose overrides no public member changes after construction.
/// </summary>
public class SpecialColumnNames : IXmlExportable
{
  /// <summary>
  /// Null when there are no overrides; every reader checks for null and falls back to the defaults.
  /// </summary>
  private readonly Dictionary<SpecialColumn, string> specialColumns;

  public SpecialColumnNamesDefaultsType DefaultsType { get; }

  /// <summary>
  /// Lists the measure and count roles derived from a geometry; the Geometry_ encoding roles, such
  /// as Geometry_WKB, are not included.
  /// </summary>
  public static bool IsGeometrySpecialColumn(SpecialColumn column)
  {
    switch(column)
    {
    case Polyline_PartCount:
    case Geometry_VertexCount:
    case MultiPoint_PointCount:
    case Point_X:
    case Point_Y:
    case Point_Z:
    case Metric_AreaM2:
    case Polyline_Length:
    case Polygon_Area:
    case Polygon_Perimeter:
    case Polygon_OuterRingCount:
    case Polygon_InnerRingCount:
    case Metric_AreaHa:
    case Metric_AreaKm2:
    case Metric_LengthM:
    case Metric_LengthKm:
      return true;
    default:
      return false;
    }
  }

  /// <summary>
  /// Builds one default table per SpecialColumnNamesDefaultsType value, so GetDefault finds an
  /// entry for any defined type.
  /// </summary>
  private static Dictionary<SpecialColumnNamesDefaultsType, SpecialColumnNamesDefaults> CreateDefaults()
  {
    Dictionary<SpecialColumnNamesDefaultsType, SpecialColumnNamesDefaults> defaults = new();
    foreach (SpecialColumnNamesDefaultsType type in Enum.GetValues<SpecialColumnNamesDefaultsType>())
      defaults.Add(type, new SpecialColumnNamesDefaults(type));

    return defaults;
  }

  /// <summary>
  /// Built once at type initialization and shared by every instance and by the creator.
  /// </summary>
  private static readonly Dictionary<SpecialColumnNamesDefaultsType, SpecialColumnNamesDefaults> defaults = CreateDefaults();


  /// <summary>
  /// Default names for one defaults type, with an entry for every SpecialColumn value.
  /// </summary>
  internal class SpecialColumnNamesDefaults
  {
    internal readonly SpecialColumnNamesDefaultsType Type;
    private readonly Dictionary<SpecialColumn, string> defaultColumnNames;

    internal SpecialColumnNamesDefaults(SpecialColumnNamesDefaultsType type)
    {
      this.Type = type;
      defaultColumnNames = new Dictionary<SpecialColumn, string>();
      // These three types get no real defaults: every role is named after its enum value with an
      // "Undefined_" prefix.
      bool undefined = type is SpecialColumnNamesDefaultsType.Undefined or SpecialColumnNamesDefaultsType.SceneSearch or SpecialColumnNamesDefaultsType.None;
      // A null prefix concatenates to nothing, so other types start from the bare enum name, such
      // as "Point_X", and the block below then replaces it with "SHAPE_X".
      string prefix = undefined ? "Undefined_" : null;
      foreach (var item in Enum.GetValues<SpecialColumn>())
        defaultColumnNames.Add(item, prefix + item.ToString());

      // Roles not assigned in this block keep their enum name as the default.
      if (!undefined)
      {
        defaultColumnNames[SpecialColumn.Name] = "NAME";
        defaultColumnNames[SpecialColumn.Point_X] = "SHAPE_X";
        defaultColumnNames[SpecialColumn.Point_Y] = "SHAPE_Y";
        defaultColumnNames[SpecialColumn.Point_Z] = "SHAPE_Z";
        defaultColumnNames[SpecialColumn.Polyline_PartCount] = "SHAPE_PART";
        defaultColumnNames[SpecialColumn.Polygon_Area] = "SHAPE_AREA";
        defaultColumnNames[SpecialColumn.Polygon_OuterRingCount] = "SHAPE_OUTR";
        defaultColumnNames[SpecialColumn.Polygon_InnerRingCount] = "SHAPE_INR";
        defaultColumnNames[SpecialColumn.Geometry_VertexCount] = "VERTEX_CNT";
        defaultColumnNames[SpecialColumn.MultiPoint_PointCount] = "PNT_CNT";

        defaultColumnNames[SpecialColumn.Geometry_WKB] = "GEO_WKB";
        defaultColumnNames[SpecialColumn.Geometry_GPKG] = "GEO_GPKG";
        defaultColumnNames[SpecialColumn.Geometry_HEXEWKB] = "GEO_HEXEWKB";
        defaultColumnNames[SpecialColumn.Geometry_EWKB] = "GEO_EWKB";
        defaultColumnNames[SpecialColumn.Geometry_WKT] = "GEO_WKT";
        defaultColumnNames[SpecialColumn.Geometry_GML] = "GEO_GML";
        defaultColumnNames[SpecialColumn.Geometry_SHAPE] = "GEO_SHAPE";
        defaultColumnNames[SpecialColumn.Geometry_Postgis] = "GEO_PostGIS";
        defaultColumnNames[SpecialColumn.Geometry_SqlGeometry] = "GEO_SqlGeometry";
        defaultColumnNames[SpecialColumn.Geometry_SqlGeography] = "GEO_SqlGeography";
        defaultColumnNames[SpecialColumn.Geometry_Json] = "GEO_Json";
        defaultColumnNames[SpecialColumn.Geometry_JsonStr] = "GEO_JsonStr";

        defaultColumnNames[SpecialColumn.Geometry_TextCoordinateList] = "GEO_TextCoordinateList";
        defaultColumnNames[SpecialColumn.Geometry_TextCoordinateListInJsonArray] = "GEO_TextCoordinateListInJsonArray";

        // GeoDatabases and Esri map line length and polygon perimeter to the same "SHAPE_LENGTH" name, so
        // a table can only hold one of them under defaults.
        if (type is SpecialColumnNamesDefaultsType.GeoDatabases or SpecialColumnNamesDefaultsType.Esri)
        {
          defaultColumnNames[SpecialColumn.Polyline_Length] = "SHAPE_LENGTH";
          defaultColumnNames[SpecialColumn.Polygon_Perimeter] = "SHAPE_LENGTH";
        }
        else
        {                   
          defaultColumnNames[SpecialColumn.Polyline_Length] = "SHAPE_LEN";
          defaultColumnNames[SpecialColumn.Polygon_Perimeter] = "SHAPE_PERI";
        }

        // Metric names are the same for all types that are not undefined.
        defaultColumnNames[SpecialColumn.Metric_AreaM2] = "AREA_M2";
        defaultColumnNames[SpecialColumn.Metric_AreaHa] = "AREA_HA";
        defaultColumnNames[SpecialColumn.Metric_AreaKm2] = "AREA_KM2";
        defaultColumnNames[SpecialColumn.Metric_LengthM] = "LENGTH_M";
        defaultColumnNames[SpecialColumn.Metric_LengthKm] = "LENGTH_KM";

        defaultColumnNames[SpecialColumn.DateTime_Create] = "DT_CREATE";
        defaultColumnNames[SpecialColumn.DateTime_Update] = "DT_UPDATE";
      }
    }

    /// <summary>
    /// Every SpecialColumn value was added in the constructor, so any defined value resolves.
    /// </summary>
    internal string this[SpecialColumn column] => defaultColumnNames[column];
  }

  /// <summary>
  /// Copies the creator's overrides; when there are none, the dictionary stays null and only
  /// defaults apply.
  /// </summary>
  internal SpecialColumnNames(SpecialColumnNamesCreator creator)
  {
    this.DefaultsType = creator.DefaultsType;
    if (creator.Count > 0)
    {
      specialColumns = new Dictionary<SpecialColumn, string>();
      foreach (KeyValuePair<SpecialColumn, string> kvp in creator)
        specialColumns.Add(kvp.Key, kvp.Value);
    }
  }

  /// <summary>
  /// Keeps the given dictionary reference as it is; null means defaults only.
  /// </summary>
  private SpecialColumnNames(SpecialColumnNamesDefaultsType defaultsType, Dictionary<SpecialColumn, string> specialColumns)
  {
    this.DefaultsType = defaultsType;
    this.specialColumns = specialColumns;
  }

  /// <summary>
  /// Looks up the shared table for the type, then the role. For example, Esri with Polyline_Length
  /// gives "SHAPE_LENGTH", and Undefined with Point_X gives "Undefined_Point_X".
  /// </summary>
  public static string GetDefault(SpecialColumnNamesDefaultsType defaultsType, SpecialColumn column)
  {
    return defaults[defaultsType][column];
  }

  /// <summary>
  /// Yields an instance with no overrides, so every name comes from the defaults table.
  /// </summary>
  public static SpecialColumnNames CreateDefault(SpecialColumnNamesDefaultsType defaultsType)
  {
    return new SpecialColumnNames(defaultsType, null);
  }

  /// <summary>
  /// Rebuilds an editable creator; any override that equals the current default is dropped by the
  /// creator's setter.
  /// </summary>
  public SpecialColumnNamesCreator GetCreator()
  {
    SpecialColumnNamesCreator creator = new SpecialColumnNamesCreator(this.DefaultsType);
    if (specialColumns != null)
    {
      foreach (KeyValuePair<SpecialColumn, string> kvp in specialColumns)
        creator[kvp.Key] = kvp.Value;
    }
    return creator;
  }

  /// <summary>
  /// True only for an override with a non-empty name on a role that IsGeometrySpecialColumn
  /// accepts; default names never count.
  /// </summary>
  public bool HasExplicitlyDefinedGeometryColumn()
  {
    if (specialColumns != null)
    {
      foreach (KeyValuePair<SpecialColumn, string> pair in specialColumns)
      {
        if (!string.IsNullOrEmpty(pair.Value) && IsGeometrySpecialColumn(pair.Key))
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Number of overrides, or 0 when there are none.
  /// </summary>
  public int Count
  {
    get
    {
      if (specialColumns == null)
        return 0;
      
      return specialColumns.Count;
    }
  }

  /// <summary>
  /// Checks the overrides first, then the default for DefaultsType; an override stored as an empty
  /// string is returned as empty.
  /// </summary>
  public string this[SpecialColumn column]
  {
    get
    {
      if (specialColumns != null && specialColumns.TryGetValue(column, out string name))
        return name;

      return GetDefault(DefaultsType, column);
    }
  }

  /// <summary>
  /// Collects new columns for the geometry-derived roles that suit shapeType and are not yet in
  /// existingColumns. For example, a Point without zAware, with only "SHAPE_X" present, returns one
  /// double column named "SHAPE_Y" under the defaults of a type that is not undefined.
  /// </summary>
  public List<DataColumn> GetMissingGeometryColumns(ICollection<DataColumn> existingColumns, GeometryType shapeType, bool zAware, bool includeMetricColumns)
  {
    List<DataColumn> missingColumns = new List<DataColumn>();

    // Shape types not listed here return an empty list.
    switch (shapeType)
    {
      case GeometryType.MultiPoint:
        GetMissingSpecialColumn(existingColumns, MultiPoint_PointCount, typeof(int), ref missingColumns);
        break;
      case GeometryType.Point:
        GetMissingSpecialColumn(existingColumns, Point_X, typeof(double), ref missingColumns);
        GetMissingSpecialColumn(existingColumns, Point_Y, typeof(double), ref missingColumns);
        if (zAware)
          GetMissingSpecialColumn(existingColumns, Point_Z, typeof(double), ref missingColumns);
        break;
      // Polygons get area, perimeter, inner ring and vertex counts, plus metric area and length
      // columns only when includeMetricColumns is set.
      case GeometryType.Polygon:
      case GeometryType.SinglePolygon:
        GetMissingSpecialColumn(existingColumns, Polygon_Area, typeof(double), ref missingColumns);
        if (includeMetricColumns)
        {
          GetMissingSpecialColumn(existingColumns, Metric_AreaM2, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_AreaHa, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_AreaKm2, typeof(double), ref missingColumns);
        }
        GetMissingSpecialColumn(existingColumns, Polygon_Perimeter, typeof(double), ref missingColumns);
        if (includeMetricColumns)
        {
          GetMissingSpecialColumn(existingColumns, Metric_LengthM, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_LengthKm, typeof(double), ref missingColumns);
        }
        // The outer ring count is added for Polygon but not for SinglePolygon.
        if (shapeType == GeometryType.Polygon)
          GetMissingSpecialColumn(existingColumns, Polygon_OuterRingCount, typeof(int), ref missingColumns);
        GetMissingSpecialColumn(existingColumns, Polygon_InnerRingCount, typeof(int), ref missingColumns);
        GetMissingSpecialColumn(existingColumns, Geometry_VertexCount, typeof(int), ref missingColumns);
        break;
      // Paths, rings and polylines get length and vertex count; the part count is added only for
      // Polyline.
      case GeometryType.Path:
      case GeometryType.Ring:
      case GeometryType.Polyline:
        GetMissingSpecialColumn(existingColumns, Polyline_Length, typeof(double), ref missingColumns);
        if (includeMetricColumns)
        {
          GetMissingSpecialColumn(existingColumns, Metric_LengthM, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_LengthKm, typeof(double), ref missingColumns);
        }
        GetMissingSpecialColumn(existingColumns, Geometry_VertexCount, typeof(int), ref missingColumns);
        if (shapeType == GeometryType.Polyline)
          GetMissingSpecialColumn(existingColumns, Polyline_PartCount, typeof(int), ref missingColumns);
        break;
      // Mixed or unknown shapes get both area and length columns, but no perimeter and no counts
      // other than vertices.
      case GeometryType.GeometryCollection:
      case GeometryType.Unknown:
        GetMissingSpecialColumn(existingColumns, Polygon_Area, typeof(double), ref missingColumns);
        GetMissingSpecialColumn(existingColumns, Polyline_Length, typeof(double), ref missingColumns);
        if (includeMetricColumns)
        {
          GetMissingSpecialColumn(existingColumns, Metric_AreaM2, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_AreaHa, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_AreaKm2, typeof(double), ref missingColumns);
        }
        if (includeMetricColumns)
        {
          GetMissingSpecialColumn(existingColumns, Metric_LengthM, typeof(double), ref missingColumns);
          GetMissingSpecialColumn(existingColumns, Metric_LengthKm, typeof(double), ref missingColumns);
        }
        GetMissingSpecialColumn(existingColumns, Geometry_VertexCount, typeof(int), ref missingColumns);
        break;
    }
    return missingColumns;
  }

  /// <summary>
  /// Adds a column of dataType under the role's resolved name when that name is non-empty and
  /// FindColumn finds nothing under it.
  /// </summary>
  public void GetMissingSpecialColumn(IEnumerable<DataColumn> existingColumns, SpecialColumn column, Type dataType, ref List<DataColumn> missingColumns)
  {
    string name = this[column];
    // An empty or null override disables the role, so no column is proposed for it.
    if (!string.IsNullOrEmpty(name) && existingColumns.FindColumn(name) == null)
      missingColumns.Add(DataTableHelpers.CreateColumn(name, dataType, null, true));
  }

  /// <summary>
  /// Reads overrides from SpecialColumn child elements and the DefaultsType attribute, and returns
  /// null when neither yields anything.
  /// </summary>
  public static SpecialColumnNames ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
  {
    Dictionary<SpecialColumn, string> specialColumns = null;

    // A failure on one element is swallowed, including a second entry for the same Usage whose Add
    // throws. As a result, the first entry for a role is kept and the remaining elements are still
    // read.
    foreach (XmlNode specialColumnNode in xmlNode.SelectNodes("SpecialColumn"))
    {
      try
      {
        SpecialColumn usage = SpecialColumn.Name;
        string name = null;
        // An entry is added only when both attribute imports return true and the name is
        // non-empty.
        if (XmlHelper.importAttribute(importSettings, specialColumnNode, "Usage", ref usage, errorLogger)
          && XmlHelper.importAttribute(importSettings, specialColumnNode, "Name", ref name, errorLogger)
          && !string.IsNullOrEmpty(name))
        {
          if (specialColumns == null)
            specialColumns = new Dictionary<SpecialColumn, string>();
          specialColumns.Add(usage, name);
        }
      }
      catch
      {
      }
    }

    // Starting value for the DefaultsType handling below.
    SpecialColumnNamesDefaultsType defaultsType = SpecialColumnNamesDefaultsType.Databases;
    XmlNode defaultsTypeNode = xmlNode.Attributes.GetNamedItem("DefaultsType");
    // The text "Shapefiles" is read as Databases without going through the enum import; otherwise,
    // a failed optional import with no overrides returns null.
    if (defaultsTypeNode != null && defaultsTypeNode.Value == "Shapefiles")
      defaultsType = SpecialColumnNamesDefaultsType.Databases;
    else if (!XmlHelper.importOptionalAttribute(importSettings, xmlNode, "DefaultsType", ref defaultsType, errorLogger) && specialColumns == null)
      return null;
    return new SpecialColumnNames(defaultsType, specialColumns);
  }

  /// <summary>
  /// Always writes DefaultsType, then one SpecialColumn element with Usage and Name per override,
  /// which is the layout ImportFromXml reads.
  /// </summary>
  public void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
  {
    XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, xmlNode, "DefaultsType", DefaultsType);
    if(specialColumns!=null)
    {
      foreach (KeyValuePair<SpecialColumn, string> specialColumn in specialColumns)
      {
        XmlNode specialColumnNode = xmlNode.OwnerDocument.CreateElement("SpecialColumn");
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, specialColumnNode, "Usage", specialColumn.Key);
        XmlHelper.exportAttribute(exportSettings, xmlNode.OwnerDocument, specialColumnNode, "Name", specialColumn.Value);
        xmlNode.AppendChild(specialColumnNode);

      }      
    }
  }
}
