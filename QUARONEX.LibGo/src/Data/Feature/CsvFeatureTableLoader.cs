/*
 * Reads a delimited text file into a FeatureTable and saves or restores the reader's settings as
 * XML. The first line is the header, and each later line becomes at most one feature. The
 * feature's geometry is built from configured coordinate columns, and its other fields become
 * typed attribute columns. Columns typed as TimeAndValue are collected instead into one
 * time-series column. ImportFromXml and ExportToXml write and read the same element names, and the
 * GetWithAdjusted methods rebuild a loader with one setting replaced. OpenExistingInternal builds
 * the table schema from the header, then parses rows one at a time, filters them and appends them.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// The x, y and z column arrays run in parallel: their i-th entries name the columns that give a
/// row's i-th vertex. A row with two x/y pairs therefore yields a two-vertex geometry.
/// </summary>
public sealed class CsvFeatureTableLoader : FeatureTableLoader
{
    /// <summary>
    /// Base name of the column that receives time-series lists. It gets a numeric suffix when an
    /// attribute column already has this name.
    /// </summary>
    public const string TimeSeriesColumnName = "timeseries";

    public override bool IsTempFeatureTable => false;

    /// <summary>
    /// Filtering is done only by geometry, and OpenExistingInternal applies it while reading rows.
    /// </summary>
    public override bool SupportsFilterWhereClause => false;

    public override bool SupportsFilterGeometry => true;

    /// <summary>
    /// Turned into a single character by GetColumnSeparatorString when the file is opened.
    /// </summary>
    private ColumnSeparatorString columnSeparator;

    /// <summary>
    /// Every occurrence is replaced by the invariant decimal point before numeric parsing, so
    /// "12,5" with a "," separator becomes 12.5.
    /// </summary>
    private string decimalSeparator;

    /// <summary>
    /// Maps a column name to its .NET type. Entries typed TimeAndValue do not become attribute
    /// columns; their names are read as yyyyMMdd dates. If the map is null or holds only such
    /// entries, every non-empty header becomes a string column.
    /// </summary>
    private Dictionary<string, Type>? columns;

    private string[] xColumns;
    private string[] yColumns;
    private string[] zColumns;

    /// <summary>
    /// Receives the split, unquoted fields of a data row. A row for which it returns false is
    /// skipped, but it still advances the row counter used for FIDs.
    /// </summary>
    private Predicate<string[]>? predicate;

    public CsvFeatureTableLoader(string filePath, ColumnSeparatorString columnSeparator, string decimalSeparator, string xColumn, string yColumn, string zColumn, Dictionary<string, Type>? columns, ISpatRef? srcSpatRef)
        : this(filePath, columnSeparator, decimalSeparator, xColumn, yColumn, zColumn, columns, srcSpatRef, null, null)
    { }

    /// <summary>
    /// Single-vertex form: z-awareness follows from whether zColumn is non-empty. When it is empty,
    /// the z array is left empty, so the length check of the general constructor is not needed.
    /// </summary>
    public CsvFeatureTableLoader(string filePath, ColumnSeparatorString columnSeparator, string decimalSeparator, string xColumn, string yColumn, string zColumn, Dictionary<string, Type>? columns, ISpatRef? srcSpatRef, DGeometry? filterGeometry, OverrideColumnProperty[]? overrideColumnProperties)
        : base(filePath, filePath, null, null, null, null, filterGeometry, null, new Setting<GeometryType>(GeometryType.Point), new Setting<bool>(!string.IsNullOrEmpty(zColumn)), new Setting<ISpatRef?>(srcSpatRef), overrideColumnProperties)
    {
        this.columnSeparator = columnSeparator;
        this.decimalSeparator = decimalSeparator;
        this.columns = columns;

        this.xColumns = [xColumn];
        this.yColumns = [yColumn];
        this.zColumns = string.IsNullOrEmpty(zColumn) ? Array.Empty<string>() : [zColumn];
    }

    /// <summary>
    /// General form: the loader is z-aware only when zColumns is non-null and non-empty. The
    /// geometry type decides how the vertices of each row are assembled.
    /// </summary>
    public CsvFeatureTableLoader(string filePath, ColumnSeparatorString columnSeparator, string decimalSeparator, string[] xColumns, string[] yColumns, string[] zColumns, GeometryType geometryType, Dictionary<string, Type>? columns, ISpatRef? srcSpatRef, DGeometry? filterGeometry, OverrideColumnProperty[]? overrideColumnProperties, Predicate<string[]>? predicate = null)
        : base(filePath, filePath, null, null, null, null, filterGeometry, null, new Setting<GeometryType>(geometryType), new Setting<bool>(zColumns?.Length > 0), new Setting<ISpatRef?>(srcSpatRef), overrideColumnProperties)
    {
        this.columnSeparator = columnSeparator;
        this.decimalSeparator = decimalSeparator;
        this.columns = columns;

        this.xColumns = xColumns;
        this.yColumns = yColumns;
        this.zColumns = zColumns;
        this.predicate = predicate;

        // Every vertex needs both an x and a y column, and a z column too when z-aware.
        // OpenExistingInternal indexes all three arrays by the same position.
        if (this.xColumns.Length != this.yColumns.Length || (ZAwareSetting.Value && this.xColumns.Length != this.zColumns.Length)) {
            throw new("Geometry columns definition is inconsistent.");
        }
    }

    /// <summary>
    /// Restores a loader from the elements written by ExportToXml. It also accepts the
    /// single-column xColumn/yColumn/zColumn elements when the array elements are absent.
    /// </summary>
    public static CsvFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger? errorLogger)
    {
        ImportInfoFromXml(importSettings, xmlNode, errorLogger, out string filePath, out string name, out _, out _, out _, out DGeometry filterGeometry,
            out _, out Setting<GeometryType> shapeTypeSetting, out Setting<bool> zAwareSetting, out Setting<ISpatRef?> srcSpatRefSetting, out OverrideColumnProperty[] overrideColumnProperties);
        // Relative paths stored in the XML are resolved against the import settings.
        filePath = importSettings.GetAbsolutePath(filePath, true);

        // These starting values are passed by reference to the XmlHelper import calls, which may
        // overwrite them.
        ColumnSeparatorString columnSeparatorString = ColumnSeparatorString.Semicolon;
        string? decimalSeparator = null;
        Dictionary<string, Type>? columns = new();

        string[]? xColumns = null;
        string[]? yColumns = null;
        string[]? zColumns = null;

        XmlHelper.importValue(importSettings, xmlNode, "columnSeparator", ref columnSeparatorString, errorLogger);
        XmlHelper.importValue(importSettings, xmlNode, "decimalSeparator", ref decimalSeparator, errorLogger);

        // first check new way; if it does not work, assume it's an old xml
        if (!XmlHelper.importOptionalValue<string[]>(importSettings, xmlNode, "xColumns", ref xColumns, errorLogger))
        {
            string xColumn = null;
            XmlHelper.importValue<string?>(importSettings, xmlNode, "xColumn", ref xColumn, errorLogger);
            xColumns = [xColumn];
        }
        if (!XmlHelper.importOptionalValue<string[]>(importSettings, xmlNode, "yColumns", ref yColumns, errorLogger))
        {
            string yColumn = null;
            XmlHelper.importValue<string?>(importSettings, xmlNode, "yColumn", ref yColumn, errorLogger);
            yColumns = [yColumn];
        }
        // Z columns are looked for only when the base settings say z-aware. If neither form yields
        // a non-blank name, zColumns stays null, and the new loader ends up not z-aware because
        // its constructor tests zColumns?.Length > 0.
        if (zAwareSetting.Value && !XmlHelper.importOptionalValue<string[]>(importSettings, xmlNode, "zColumns", ref zColumns, errorLogger))
        {
            string zColumn = null;
            bool isZColumn = XmlHelper.importValue<string?>(importSettings, xmlNode, "zColumn", ref zColumn, errorLogger);
            if (isZColumn && !String.IsNullOrWhiteSpace(zColumn))
            {
                zColumns = [zColumn];
            }
        }

        // Point is kept when the XML has no geometryType element.
        GeometryType geometryType = GeometryType.Point;
        XmlHelper.importOptionalValue<GeometryType>(importSettings, xmlNode, "geometryType", ref geometryType, errorLogger);

        // Expects a Columns element, which ExportToXml always writes. A repeated Name makes
        // Dictionary.Add throw.
        foreach (XmlNode node in XmlHelper.GetChildNodes(XmlHelper.GetFirstChildNode(xmlNode, "Columns")!, "Column"))
        {
            string colName = null;
            string colType = null;
            XmlHelper.importValue<string?>(importSettings, node, "Name", ref colName, errorLogger);
            XmlHelper.importValue<string?>(importSettings, node, "Type", ref colType, errorLogger);

            columns.Add(colName, XmlHelper.GetGlobalType(colType));
        }

        return new CsvFeatureTableLoader(filePath, columnSeparatorString, decimalSeparator, xColumns, yColumns, zColumns, geometryType, columns, srcSpatRefSetting.Value, filterGeometry, overrideColumnProperties);
    }

    /// <summary>
    /// Writes the geometry columns always in the array form, and writes z columns only when
    /// z-aware, matching what ImportFromXml reads first.
    /// </summary>
    public override XmlNode ExportToXml(ExportImportSettings exportSettings, XmlDocument xmlDoc)
    {
        var node = base.ExportToXml(exportSettings, xmlDoc);

        XmlHelper.exportValue(exportSettings, xmlDoc, node, "columnSeparator", columnSeparator);
        XmlHelper.exportValue(exportSettings, xmlDoc, node, "decimalSeparator", decimalSeparator);
        XmlHelper.exportValue(exportSettings, xmlDoc, node, "xColumns", xColumns);
        XmlHelper.exportValue(exportSettings, xmlDoc, node, "yColumns", yColumns);
        if (ZAwareSetting.Value)
        {
            XmlHelper.exportValue(exportSettings, xmlDoc, node, "zColumns", zColumns);
        }
        XmlHelper.exportValue(exportSettings, xmlDoc, node, "geometryType", ShapeTypeSetting.Value);

        // The Columns element is written even when the column map is null, so it is present for
        // the import that reads it.
        var columnsNode = XmlHelper.createNode(xmlDoc, node, "Columns");
        if (columns != null) {
            foreach (var column in columns)
            {
                var columnNode = XmlHelper.createNode(xmlDoc, columnsNode, "Column");
                XmlHelper.exportValue(exportSettings, xmlDoc, columnNode, "Name", column.Key);
                XmlHelper.exportValue(exportSettings, xmlDoc, columnNode, "Type", XmlHelper.GetTypeString(column.Value));
            }
        }

        return node;
    }

    /// <summary>
    /// Copies every setting except the connection. The row predicate is not passed on, so the copy
    /// reads rows without one.
    /// </summary>
    public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
         => new CsvFeatureTableLoader(adjustedConnection, columnSeparator, decimalSeparator, xColumns, yColumns, zColumns, ShapeTypeSetting.Value, columns, SrcSpatRefSetting.Value, FilterGeometry, OverrideColumnProperties);

    /// <summary>
    /// Same as above but with a new filter geometry; the predicate is again not carried over.
    /// </summary>
    public override FeatureTableLoader GetWithAdjustedFilterGeometry(DGeometry newFilterGeometry)
         => new CsvFeatureTableLoader(Connection, columnSeparator, decimalSeparator, xColumns, yColumns, zColumns, ShapeTypeSetting.Value, columns, SrcSpatRefSetting.Value, newFilterGeometry, OverrideColumnProperties);

    /// <summary>
    /// Reads the header, resolves coordinate column positions and builds the schema: FID,
    /// attributes and an optional time series. It then streams the remaining lines, turning each
    /// into a feature or logging a warning.
    /// </summary>
    protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef? destSpatRef, ICoordTransform? fwTransform, ICoordTransform? bwTransform)
    {
        // Marquee progress indicator, disposed when the method returns.
        using var pbc = processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee);
        string infoPrefix = Name;
        if (!String.IsNullOrEmpty(infoPrefix)) { infoPrefix += ": "; }

        // Unknown separator settings map to '\0'.
        char columnSeparatorString = GetColumnSeparatorString(columnSeparator);

        // If you want to split the string, we have to take care of the scenarios where your data values contains separator characters.
        // This means if there is any separator character within inverted commas we should ignore it. Below regex takes care of that.
        // Eg: abc,bcd,"cde,edf",def will be split into Array(abc | bcd | "cde,edf" | def) instead of Array(abc | bcd | "cde | edf" | def)
        Regex regexCSVParser = new Regex(columnSeparatorString + "(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))", RegexOptions.Compiled);
        // Column positions of the geometry columns in header order, filled in the same order as
        // the configured arrays.
        var xColumnIndex = new List<int>();
        var yColumnIndex = new List<int>();
        var zColumnIndex = new List<int>();
        var dataColumnByIndex = new Dictionary<int, DataColumn>();

        // The first line read is the header; all later lines are treated as data.
        using var stream = FS.OpenFile(Connection);
        using var reader = new StreamReader(stream.Stream);
        string? line = reader.ReadLine();

        // Header names are upper-cased and made unique, and empty names keep their place. For example,
        // "a;A;a" gives A, A_1, A_2.
        string[] headerColumnNames = GetUniqueGetColumnNames(line, regexCSVParser).ToArray();
        // Used per row to decide whether the fast single-character split is good enough.
        int headerColumnNamesLength = headerColumnNames.Length;

        // Matching ignores case, and FindIndex takes the first match. Because headers are
        // upper-cased and suffixed, a configured name that refers to a repeated header must use
        // its suffixed form, such as X_1. Names not found are simply not added, and the count
        // check below reports them.
        for (int i = 0; i < xColumns.Length; i++)
        {
            int index = Array.FindIndex<string>(headerColumnNames, p => String.Equals(p, xColumns[i], StringComparison.InvariantCultureIgnoreCase));
            if (index > -1)
            {
                xColumnIndex.Add(index);
            }
            index = Array.FindIndex<string>(headerColumnNames, p => String.Equals(p, yColumns[i], StringComparison.InvariantCultureIgnoreCase));
            if (index > -1)
            {
                yColumnIndex.Add(index);
            }
            if (ZAwareSetting.Value)
            {
                index = Array.FindIndex<string>(headerColumnNames, p => String.Equals(p, zColumns[i], StringComparison.InvariantCultureIgnoreCase));
                if (index > -1)
                {
                    zColumnIndex.Add(index);
                }
            }
        }

        // Time-series columns are removed here so that they do not also become attribute columns.
        Dictionary<string, Type>? typeDict = columns?.Where(c => c.Value != typeof(TimeAndValue)).ToDictionary();
        if (typeDict == null || typeDict.Count == 0)
        {
            // Take it from head
            typeDict = [];
            // Empty header names are skipped because they cannot be column names. They still hold
            // their index in headerColumnNames, so the other positions stay correct.
            for (int i = 0; i < headerColumnNames.Length; i++)
            {
                if (headerColumnNames[i].Length > 0)
                {
                    typeDict.Add(headerColumnNames[i], typeof(string));
                }
            }
        }

        // A missing geometry column would shift the per-vertex index lists, so the load stops here
        // rather than building wrong geometries.
        if (xColumnIndex.Count != xColumns.Length || yColumnIndex.Count != yColumns.Length || (ZAwareSetting.Value && zColumnIndex.Count != zColumns.Length))
        {
            throw new("Not all geometry columns were found.");
        }

        // The invariant culture's decimal separator is ".", and it replaces the configured
        // decimalSeparator in every numeric value.
        var decSepString = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

        FeatureTable featureTable = new FeatureTable();
        // FID is a non-null unique primary key filled from the zero-based data row counter.
        var fidColumn = new DataColumn("FID", typeof(int)) { Unique = true, AllowDBNull = false };
        featureTable.Columns.Add(fidColumn);
        featureTable.PrimaryKey = new DataColumn[] { fidColumn };

        // Attribute columns are added in the order of the type map.
        foreach (KeyValuePair<string, Type> kvp in typeDict)
        {
            featureTable.Columns.Add(kvp.Key, kvp.Value);
        }

        Dictionary<int, DateTime>? dateTimeColumns = null;
        UniqueList<string>? timeAndValueColumns = columns?.Where(c => c.Value == typeof(TimeAndValue)).Select(c => c.Key).ToUniqueList();
        DataColumn? dataColumnTimeseries = null;
        if (timeAndValueColumns?.Count > 0)
        {
            // If "timeseries" and "timeseries_1" both exist, the loop stops at suffix 2 and the
            // column is named "timeseries_2".
            string tsColumnName = TimeSeriesColumnName;
            if (featureTable.Columns.Contains(tsColumnName))
            {
                int suffix = 1;
                while (featureTable.Columns.Contains(tsColumnName + "_" + suffix))
                {
                    suffix += 1;
                }

                tsColumnName += "_" + suffix;
            }
            dataColumnTimeseries = featureTable.Columns.Add(tsColumnName, typeof(object));
            // Maps the header position of each time-series column to the UTC date parsed from its
            // header name, so "20240101" becomes 1 January at midnight UTC. A matched header not
            // in yyyyMMdd form makes ParseExact throw, and the whole load fails.
            dateTimeColumns = Enumerable.Range(0, headerColumnNames.Length)
                                        .Where(nx => timeAndValueColumns.Contains(headerColumnNames[nx]))
                                        .Select(ny => new KeyValuePair<int, DateTime>(ny, DateTime.ParseExact(headerColumnNames[ny], "yyyyMMdd", null, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal))).ToDictionary();
        }

        // Falls back to the database defaults when no special column names are configured.
        SpecialColumnNames specialColumnNames = SpecialColumnNames!;
        if (specialColumnNames == null)
        {
            specialColumnNames = SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.Databases);
        }

        featureTable.TableName = Name;
        featureTable.InitializeFeatureTable(this, null,
                                       specialColumnNames,
                                       ShapeTypeSetting, fidColumn, ShapeTypeSetting.Value, ZAwareSetting.Value, false,
                                       SrcSpatRefSetting.Value, destSpatRef, fwTransform, bwTransform);

        // Links header positions to table columns by name. Headers without a table column, such as
        // time-series dates when a type map is given, are not copied as attributes.
        for (int nx = 0; nx < headerColumnNames.Length; nx++)
        {
            if (featureTable.Columns.Contains(headerColumnNames[nx]))
            {
                dataColumnByIndex.Add(nx, featureTable.Columns[headerColumnNames[nx]]);
            }
        }

        // The filter geometry is taken in the source spatial reference, the same one the row
        // geometries are built in. Its extent is kept only when it is an envelope, and that
        // enables the extent-only test below.
        var filterGeometry = GetFilterGeometry(featureTable.SrcSpatRef);
        Extent? filterExtent = filterGeometry is DEnvelope ? filterGeometry.Extent : null;

        // Counts every data line, including skipped and failing ones. It serves as FID, and row +
        // 1 serves as the line number in warnings.
        int row = 0;

        // The geographic x check runs only for non-z-aware data in a geographic source reference.
        bool checkGeoX = (SrcSpatRefSetting.Value?.IsGeographic()).GetValueOrDefault()
                      && (!ZAwareSetting.Value);

        // EndLoadData sits in the finally block so that the table leaves load mode even when
        // reading throws.
        featureTable.BeginLoadData();
        try
        {
            while (!reader.EndOfStream)
            {
                line = reader.ReadLine();
                // The plain split is tried first. When its field count differs from the header,
                // the quote-aware regex split is used. For example, with three header columns,
                // 1;"a;b";2 gives four plain pieces but three regex pieces.
                var data = line.Split(columnSeparatorString);
                if (headerColumnNamesLength != data.Length)
                {
                    data = regexCSVParser.Split(line);
                }

                // A field containing a quote is first trimmed of spaces, then of quotes, so  "abc"
                // becomes abc. A field without quotes keeps its spaces.
                for (int i = 0; i < data.Length; i++)
                {
                    var str = data[i];
                    if (str.Contains('\"'))
                    {
                        str = str.Trim(' ');
                    }
                    data[i] = str.Trim('\"');
                }

                // Any failure in this block, including attribute conversion, logs a warning and
                // drops only this row.
                try
                {
                    if (predicate == null || predicate(data))
                    {
                        DGeometry? geo = null;
                        // A geometry failure is caught on its own: geo stays null, and the row can
                        // still become a feature without geometry.
                        try
                        {
                            // Builds the i-th vertex from the i-th configured x, y and z columns.
                            var vectorArray = new DVector2[xColumns.Length];
                            var zValues = ZAwareSetting.Value ? new double[xColumns.Length] : null;

                            for (int i = 0; i < xColumns.Length; i++)
                            {
                                vectorArray[i] = new DVector2(double.Parse(data[xColumnIndex[i]].Replace(decimalSeparator, decSepString), CultureInfo.InvariantCulture),
                                                                        double.Parse(data[yColumnIndex[i]].Replace(decimalSeparator, decSepString), CultureInfo.InvariantCulture));
                                if (zValues != null)
                                {
                                    zValues[i] = double.Parse(data[zColumnIndex[i]].Replace(decimalSeparator, decSepString), CultureInfo.InvariantCulture);
                                }
                            }

                            if(checkGeoX) {
                                GeometryHelpers.CheckGeographicX(vectorArray, out double x1, out double x2);
                            }

                            // Point uses only the first vertex. The other shapes use all vertices
                            // as one part. A geometry type not listed here leaves geo null.
                            if (ShapeTypeSetting.Value == GeometryType.Point)
                            {
                                if (zValues == null)
                                {
                                    geo = new DPoint(vectorArray[0], featureTable.SrcSpatRef);
                                }
                                else
                                {
                                    geo = new DPoint(vectorArray[0].X, vectorArray[0].Y, zValues[0], featureTable.SrcSpatRef);
                                }
                            }
                            else if (ShapeTypeSetting.Value == GeometryType.MultiPoint)
                            {
                                var vectorImmutableArray = vectorArray.ToImmutableArray();
                                // Without z values a default ImmutableArray is passed, which is
                                // how the constructors receive "no z".
                                var zValuesImmutableArray = zValues?.ToImmutableArray() ?? default;
                                geo = new DMultiPoint(vectorImmutableArray, zValuesImmutableArray, featureTable.SrcSpatRef);
                            }
                            else if (ShapeTypeSetting.Value == GeometryType.Path)
                            {
                                var vectorImmutableArray = vectorArray.ToImmutableArray();
                                var zValuesImmutableArray = zValues?.ToImmutableArray() ?? default;
                                geo = new DLine(vectorImmutableArray, zValuesImmutableArray, featureTable.SrcSpatRef);
                            }
                            else if (ShapeTypeSetting.Value == GeometryType.Polyline)
                            {
                                var vectorImmutableArray = vectorArray.ToImmutableArray();
                                var zValuesImmutableArray = zValues?.ToImmutableArray() ?? default;
                                // A polyline gets exactly one path made of all the row's vertices.
                                geo = new DPolyline(new DLine(vectorImmutableArray, zValuesImmutableArray, featureTable.SrcSpatRef));
                            }
                            else if (ShapeTypeSetting.Value == GeometryType.SinglePolygon)
                            {
                                var vectorImmutableArray = vectorArray.ToImmutableArray();
                                var zValuesImmutableArray = zValues?.ToImmutableArray() ?? default;
                                // All vertices form the single ring of one polygon.
                                geo = new DSinglePolygon(new DRing(vectorImmutableArray, zValuesImmutableArray, featureTable.SrcSpatRef));
                            }
                            else if (ShapeTypeSetting.Value == GeometryType.Polygon)
                            {
                                var vectorImmutableArray = vectorArray.ToImmutableArray();
                                var zValuesImmutableArray = zValues?.ToImmutableArray() ?? default;
                                // Wrapped as a multipolygon with one part.
                                geo = new DMultiPolygon(new DSinglePolygon(new DRing(vectorImmutableArray, zValuesImmutableArray, featureTable.SrcSpatRef)));
                            }
                        }
                        catch (Exception geoParseException)
                        {
                            processInfo.LogWarning(geoParseException, infoPrefix + string.Format("Could not parse geometry for line {0}", (row + 1) + ": " + line));
                        }

                        // With an envelope filter, a feature is kept only if its extent intersects
                        // the envelope; a null geometry is dropped. With any other filter, the
                        // exact GeometryOperator.Intersects test decides.
                        bool includeFeature = true;
                        if (filterGeometry != null)
                        {
                            if (geo != null && filterExtent is not null && Extent.Intersects(geo.Extent, filterExtent.Value))
                            {
                                // go with it; test improves performance
                            }
                            else if (filterExtent is not null || !GeometryOperator.Intersects(filterGeometry, geo, GeoOpCheckMode.DefaultValidateOnly)) 
                            {
                                includeFeature = false;
                            }
                        }

                        if (includeFeature)
                        {
                            // The FID is the row counter, so FIDs have gaps wherever rows were
                            // skipped or failed.
                            FeatureRow feature = featureTable.CreateNewFeature()!;
                            feature.BeginEdit();
                            feature[fidColumn] = row;
                            if (geo != null)
                            {
                                // The geometry is stored in the destination reference through the
                                // table's forward transform.
                                feature.SetInternalGeometry(geo.CreateTransformed(featureTable.TransToDest));
                            }
                            // The index check guards against rows with fewer fields than the
                            // header. Empty values leave the field unset.
                            foreach (var kvp in dataColumnByIndex)
                            {
                                if (kvp.Key < data.Length)
                                {
                                    var value = data[kvp.Key];
                                    if (!String.IsNullOrEmpty(value))
                                    {
                                        // Only numeric types get the decimal separator replaced.
                                        // Other types, such as strings or dates, are converted as
                                        // written using the invariant culture.
                                        if (kvp.Value.DataType.IsNumericType())
                                        {
                                            feature[kvp.Value] = Convert.ChangeType(value.Replace(decimalSeparator, decSepString), kvp.Value.DataType, CultureInfo.InvariantCulture)!;
                                        }
                                        else
                                        {
                                            feature[kvp.Value] = Convert.ChangeType(value, kvp.Value.DataType, CultureInfo.InvariantCulture)!;
                                        }
                                    }
                                }
                            }
                            if (dataColumnTimeseries != null)
                            {
                                // Each time-series entry is the number of days since 1970-01-01,
                                // stored as a short, paired with the value stored as a Half. For
                                // example, a column named 19700111 gives day 10. The values are
                                // parsed with the invariant culture after the configured decimal
                                // separator is replaced.
                                var ts = dateTimeColumns!.Select(c => ((short)(((c.Value) - DateTime.UnixEpoch).Days), Half.Parse(data[c.Key].Replace(decimalSeparator, decSepString), CultureInfo.InvariantCulture))).ToList();
                                // A value that Half.Parse rejects throws into the outer catch, so
                                // the whole row is dropped, not just its time series.
                                feature[dataColumnTimeseries] = ts;
                            }

                            // After the row is attached, AcceptChanges makes loaded rows look
                            // unmodified, so later edits are the only changes the table reports.
                            featureTable.AttachNewFeature(feature);
                            feature.AcceptChanges(); // this marks the feature as unmodified
                            feature.EndEdit();
                        }
                    }
                }
                catch (Exception parseException)
                {
                    processInfo.LogWarning(parseException, infoPrefix + string.Format(ResLibGoDataStrings.Could_not_parse_line___0___, (row + 1) + ": " + line));
                }

                // Incremented after each line whatever its outcome, which keeps FIDs tied to line
                // positions.
                row += 1;
            }
        }
        finally
        {
            featureTable.EndLoadData();
        }

        return featureTable;
    }

    /// <summary>
    /// Maps the separator setting to the character used by both the plain split and the parser
    /// regex.
    /// </summary>
    public static char GetColumnSeparatorString(ColumnSeparatorString columnSeparatorString)
    {
        if (columnSeparatorString == ColumnSeparatorString.Comma)
        {
            return ',';
        }
        else if (columnSeparatorString == ColumnSeparatorString.Semicolon)
        {
            return ';';
        }
        else if (columnSeparatorString == ColumnSeparatorString.Tabulator)
        {
            return '\t';
        }
        else if (columnSeparatorString == ColumnSeparatorString.Space)
        {
            return ' ';
        }
        else
        {
            return '\0';
        }
    }

    /// <summary>
    /// Splits the header with the quote-aware regex. Each name loses leading spaces and quotes and
    /// trailing quotes; trailing spaces are kept. The name is then upper-cased with the current
    /// culture.
    /// </summary>
    public static List<string> GetUniqueGetColumnNames(string firstline, Regex csvParser)
    {
        string[] columnNames = csvParser.Split(firstline);
        var finalNames = new List<string>();
        foreach (var name in columnNames)
        {
            string fld = name.TrimStart(' ', '\"').TrimEnd('\"');
            if (fld.Length > 0)
            {
                string finalName = fld.ToUpper();
                int idx = 1;
                // Suffixes are tried from _1 upward until one is free. For example, "A;A_1;a"
                // gives A, A_1 and then A_2, because A_1 is already taken.
                while (finalNames.Contains(finalName))
                {
                    finalName = fld.ToUpper() + "_" + (idx++).ToString();
                }
                finalNames.Add(finalName);
            }
            else
            {
                // An empty name keeps its position so header and data indices stay aligned.
                finalNames.Add(fld);
            }
        }
        return finalNames;
    }
}
