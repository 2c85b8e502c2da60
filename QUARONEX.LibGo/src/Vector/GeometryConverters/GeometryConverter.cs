using System;
using System.Linq;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

/// <summary>
/// Holds one shared converter per format. A candidate replaces the current converter only when its
/// Priority is strictly lower, so a lower number ranks ahead and a tie keeps the converter already
/// installed.
/// </summary>
public static class GeometryConverter
{
    /// <summary>
    /// Converter for Wkb format.
    /// Initialized in static constructor with a <see cref="BasicWkbGeometryConverter"/> with a priority of 500,
    /// which overrides the possible existing instance.
    /// </summary>
    public static IWkbGeometryConverter WkbConverter
    {
        get
        {
            return wkbConverter;
        }
    }
    /// <summary>
    /// Starts at priority 500, so only a converter with Priority below 500 can replace it through
    /// Initialize.
    /// </summary>
    private static IWkbGeometryConverter wkbConverter = new BasicWkbGeometryConverter(500);

    /// <summary>
    /// Converter for EWkb format.
    /// Initialized in static constructor with a <see cref="BasicEWkbGeometryConverter"/> with a priority of 500,
    /// which overrides the possible existing instance.
    /// </summary>
    public static IEWkbGeometryConverter EWkbConverter
    {
        get
        {
            return ewkbConverter;
        }
    }
    private static IEWkbGeometryConverter ewkbConverter = new BasicEWkbGeometryConverter(500);

    /// <summary>
    /// Converter for Gpkg format.
    /// Initialized in static constructor with a <see cref="BasicGpkgGeometryConverter"/> with a priority of 500,
    /// which overrides the possible existing instance.
    /// </summary>
    public static IGeometryConverter<byte[]> GpkgConverter
    {
        get
        {
            return gpkgConverter;
        }
    }
    /// <summary>
    /// Exposed as IGeometryConverter&lt;byte[]&gt; through GpkgConverter, but stored with the
    /// narrower interface so Initialize accepts only IGpkgGeometryConverter candidates.
    /// </summary>
    private static IGpkgGeometryConverter gpkgConverter = new BasicGpkgGeometryConverter(500);

    /// <summary>
    /// No Init method sets this directly; it changes only when Initialize installs a new EWkb
    /// converter, so the two stay paired.
    /// </summary>
    public static IGeometryConverter<string> HexEWkbConverter
    {
        get
        {
            return hexEWkbConverter;
        }
    }

    /// <summary>
    /// Wraps its own BasicEWkbGeometryConverter instance rather than the one held in ewkbConverter,
    /// with the same priority of 500.
    /// </summary>
    private static IGeometryConverter<string> hexEWkbConverter = new HexEWkbGeometryConverter(new BasicEWkbGeometryConverter(500), 500);

    /// <summary>
    /// Empty (placeholder) converter for Wkt format.
    /// Can be overwritten/initialized by <see cref="Wkt.BasicWktGeometryConverter"/> in QUARONEX.LibGo.Wkt project.
    /// </summary>
    public static IGeometryConverter<string> WktConverter
    {
        get
        {
            return wktConverter;
        }
    }

    /// <summary>
    /// Null until some caller passes a converter to Initialize; callers of WktConverter must handle
    /// null.
    /// </summary>
    private static IGeometryConverter<string> wktConverter;
    

    /// <summary>
    /// Empty (placeholder) converter for Gml format.
    /// Can be overwritten/initialized by <see cref="Gml.BasicGmlGeometryConverter"/> in QUARONEX.LibGo.Gml project.
    /// </summary>
    public static IGeometryConverter<string> GmlConverter
    {
        get
        {
            return gmlConverter;
        }
    }

    private static IGeometryConverter<string> gmlConverter;

    /// <summary>
    /// Empty (placeholder) converter for Shape format.
    /// Can be overwritten/initialized by <see cref="Shape.BasicShapeGeometryConverter"/> in QUARONEX.LibGo.Shape project.
    /// </summary>
    public static IGeometryConverter<byte[]> ShapeConverter
    {
        get
        {
            return shapeConverter;
        }
    }

    private static IGeometryConverter<byte[]> shapeConverter;


    /// <summary>
    /// Empty (placeholder) converter for json geometry format using JObject from Json.Net.
    /// Can be overwritten/initialized by <see cref="BasicJsonObjectGeometryConverter"/> from Json.Net project.
    /// </summary>
    public static IGeometryConverter<object> JsonObjectConverter
    {
        get
        {
            return jsonObjectConverter;
        }
    }
    /// <summary>
    /// Null until InitJsonObjectConverter is called with a non-null converter.
    /// </summary>
    private static IGeometryConverter<object> jsonObjectConverter;

    /// <summary>
    /// Initialize or Overwrite the latest coordinate converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_jsonObjectConverter">coordinate converter to initialize the jsonObjectConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitJsonObjectConverter(IGeometryConverter<object> _jsonObjectConverter)
    {
        // A null argument is ignored, so passing null never clears an installed converter.
        if (_jsonObjectConverter != null)
        {
            // Lower Priority wins. With a current converter at 500, a candidate at 400 replaces
            // it, while 500 or 600 is ignored.
            if (jsonObjectConverter == null || _jsonObjectConverter.Priority < jsonObjectConverter.Priority)
            {
                jsonObjectConverter = _jsonObjectConverter;
            }
        }
    }

    /// <summary>
    /// Empty (placeholder) converter for json geometry format using string.
    /// Can be overwritten/initialized by <see cref="BasicJsonStringGeometryConverter"/> from System.Text.Json.
    /// </summary>
    public static IGeometryConverter<string> JsonStringConverter
    {
        get
        {
            return jsonStringConverter;
        }
    }
    private static IGeometryConverter<string> jsonStringConverter;

    /// <summary>
    /// Initialize or Overwrite the latest converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_jsonStringConverter">coordinate converter to initialize the jsonStringConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitJsonStringConverter(IGeometryConverter<string> _jsonStringConverter)
    {
        if (_jsonStringConverter != null)
        {
            if (jsonStringConverter == null || _jsonStringConverter.Priority < jsonStringConverter.Priority)
            {
                jsonStringConverter = _jsonStringConverter;
            }
        }
    }

    

    /// <summary>
    /// Empty (placeholder) converter for TextCoordinateListInJsonArrayConverter.
    /// </summary>
    public static IGeometryConverter<object> TextCoordinateListConverter
    {
        get
        {
            return textCoordinateListConverter;
        }
    }

    private static IGeometryConverter<object> textCoordinateListConverter;

    /// <summary>
    /// Initialize or Overwrite the latest converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_textCoordinateListInJsonArrayConverter">converter to initialize the textCoordinateListInJsonArrayConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitTextCoordinateListConverter(IGeometryConverter<object> _textCoordinateListInJsonArrayConverter)
    {
        if (_textCoordinateListInJsonArrayConverter != null)
        {
            if (textCoordinateListConverter == null || _textCoordinateListInJsonArrayConverter.Priority < textCoordinateListConverter.Priority)
            {
                textCoordinateListConverter = _textCoordinateListInJsonArrayConverter;
            }
        }
    }


    /// <summary>
    /// Empty (placeholder) converter for PostGIS format.
    /// Can be overwritten/initialized in provider projects.
    /// </summary>
    public static IGeometryConverter<object> PostgisConverter
    {
        get
        {
            return postgisConverter;
        }
    }

    private static IGeometryConverter<object> postgisConverter;

    /// <summary>
    /// Initialize or Overwrite the latest converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_postgisConverter">converter to initialize the postgisConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitPostgisConverter(IGeometryConverter<object> _postgisConverter)
    {
        if (_postgisConverter != null)
        {
            if (postgisConverter == null || _postgisConverter.Priority < postgisConverter.Priority)
            {
                postgisConverter = _postgisConverter;
            }
        }
    }

    /// <summary>
    /// Empty (placeholder) converter for SQL Server SqlGeometry format.
    /// Can be overwritten/initialized in provider projects.
    /// </summary>
    public static IGeometryConverter<object> SqlGeometryConverter
    {
        get
        {
            return sqlGeometryConverter;
        }
    }

    private static IGeometryConverter<object> sqlGeometryConverter;

    /// <summary>
    /// Initialize or Overwrite the latest converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_sqlGeometryConverter">converter to initialize the sqlGeometryConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitSqlGeometryConverter(IGeometryConverter<object> _sqlGeometryConverter)
    {
        if (_sqlGeometryConverter != null)
        {
            if (sqlGeometryConverter == null || _sqlGeometryConverter.Priority < sqlGeometryConverter.Priority)
            {
                sqlGeometryConverter = _sqlGeometryConverter;
            }
        }
    }

    /// <summary>
    /// Empty (placeholder) converter for SQL Server SqlGeography format.
    /// Can be overwritten/initialized in provider projects.
    /// </summary>
    public static IGeometryConverter<object> SqlGeographyConverter
    {
        get
        {
            return sqlGeographyConverter;
        }
    }

    private static IGeometryConverter<object> sqlGeographyConverter;

    /// <summary>
    /// Initialize or Overwrite the latest converter to use.
    /// Only depth could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_sqlGeographyConverter">converter to initialize the sqlGeographyConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void InitSqlGeographyConverter(IGeometryConverter<object> _sqlGeographyConverter)
    {
        if (_sqlGeographyConverter != null)
        {
            if (sqlGeographyConverter == null || _sqlGeographyConverter.Priority < sqlGeographyConverter.Priority)
            {
                sqlGeographyConverter = _sqlGeographyConverter;
            }
        }
    }


    /// <summary>
    /// Initialize or Overwrite the latest converters to use.
    /// Only converters could be initialized or overwrite by a converter with higher priority (depth).
    /// </summary>
    /// <param name="_wkbConverter">converter to initialize the wkbConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    /// <param name="_ewkbConverter">converter to initialize the ewkbConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    /// <param name="_gpkgConverter">converter to initialize the gpkgConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    /// <param name="_wktConverter">converter to initialize the wktConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    /// <param name="_gmlConverter">converter to initialize the gmlConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    /// <param name="_shapeConverter">converter to initialize the shapeConverter or to overwrite the previous one if it has lower priority (depth) than this new one.</param>
    public static void Initialize(IWkbGeometryConverter _wkbConverter, IEWkbGeometryConverter _ewkbConverter, IGpkgGeometryConverter _gpkgConverter, IGeometryConverter<string> _wktConverter, IGeometryConverter<string> _gmlConverter, IGeometryConverter<byte[]> _shapeConverter)
    {
        // Each argument is judged on its own: a null or lower-ranked one is skipped and the others
        // may still be installed.
        if (_wkbConverter != null)
        {
            if (wkbConverter == null || _wkbConverter.Priority < wkbConverter.Priority)
            {
                wkbConverter = _wkbConverter;
            }
        }

        if (_ewkbConverter != null)
        {
            if (ewkbConverter == null || _ewkbConverter.Priority < ewkbConverter.Priority)
            {
                ewkbConverter = _ewkbConverter;
                // Rebuilds the hex wrapper around the newly accepted EWkb converter, using its
                // priority, so hex and binary EWkb use the same converter.
                hexEWkbConverter = new HexEWkbGeometryConverter(_ewkbConverter, _ewkbConverter.Priority);
            }
        }

        if (_gpkgConverter != null)
        {
            if (gpkgConverter == null || _gpkgConverter.Priority < gpkgConverter.Priority)
            {
                gpkgConverter = _gpkgConverter;
            }
        }

        if (_wktConverter != null)
        {
            if (wktConverter == null || _wktConverter.Priority < wktConverter.Priority)
            {
                wktConverter = _wktConverter;
            }
        }

        if (_gmlConverter != null)
        {
            if (gmlConverter == null || _gmlConverter.Priority < gmlConverter.Priority)
            {
                gmlConverter = _gmlConverter;
            }
        }

        if (_shapeConverter != null)
        {
            if (shapeConverter == null || _shapeConverter.Priority < shapeConverter.Priority)
            {
                shapeConverter = _shapeConverter;
            }
        }
    }

}
