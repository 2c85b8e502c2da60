/*
 * Loads an Atom feed into a FeatureTable. AtomFeatureTableInfoSource supplies the entry elements,
 * each entry becomes one row, and each child element of an entry becomes a column whose name and
 * type come from GetProperty. Columns are created the first time a name appears, so the schema
 * follows the order in which values turn up across entries. After the rows are filled, the table
 * is initialized with the special-column and spatial settings, and geometries are built from
 * column values.
 */
using System.Globalization;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class AtomFeatureTableLoader : FeatureTableLoader
{
    #region Public properties

    /// <summary>
    /// This case-insensitive prefix marks a connection string as Atom; both the provider and the
    /// info source test for it.
    /// </summary>
    public const string PrefixAtom = "Atom:";

    ///<inheritdoc/>
    public override bool IsTempFeatureTable => false;

    ///<inheritdoc/>
    public override bool SupportsFilterWhereClause => false;

    ///<inheritdoc/>
    public override bool SupportsFilterGeometry => false;

    #endregion // Public properties
    #region Constructors

    /// <summary>
    /// The base receives null in place of the arguments this loader does not take.
    /// </summary>
    public AtomFeatureTableLoader(string connection, string filePath, string name,
                                  SpecialColumnNames? specialColumnNames,
                                  Setting<GeometryType> shapeTypeSetting,
                                  Setting<bool> zAwareSetting,
                                  Setting<ISpatRef?> srcSpatRefSetting,
                                  OverrideColumnProperty[]? overrideColumnProperties)
        : base(connection, filePath, name, null,
               specialColumnNames, null, null, null, shapeTypeSetting,
               zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
    {
    }
    #endregion

    #region Import from xml

    /// <summary>
    /// Query and filter values read from the XML are discarded. A local file path is made absolute
    /// against the import settings and substituted for every occurrence in the connection. A remote
    /// connection keeps its address and passes a null file path.
    /// </summary>
    public static AtomFeatureTableLoader ImportFromXml(ExportImportSettings importSettings,
                                                       XmlNode xmlNode,
                                                       ImportErrorLogger errorLogger)
    {
        ImportInfoFromXml(importSettings, xmlNode, errorLogger,
                          out string connection, out string name, out string? query,
                          out SpecialColumnNames? specialColumnNames,
                          out string? filterWhereClause, out DGeometry? filterGeometry,
                          out WorkingUnitFilter? workingUnitFilter,
                          out Setting<GeometryType> shapeTypeSetting,
                          out Setting<bool> zAwareSetting,
                          out Setting<ISpatRef?> srcSpatRefSetting,
                          out OverrideColumnProperty[]? overrideColumnProperties);

        string? filePath = AtomFeatureTableInfoSource.ExtractFilePath(connection);

        if (filePath != null)
        {
            string newFilePath = importSettings.GetAbsolutePath(filePath, true);
            connection = connection.Replace(filePath, newFilePath);
        }

        return new AtomFeatureTableLoader(connection, filePath!, name, specialColumnNames, shapeTypeSetting,
                                          zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
    }

    /// <inheritdoc/>
    public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
    {
        // Keeps every setting except the connection and its derived file path, which is null for
        // remote feeds.
        string? filePath = AtomFeatureTableInfoSource.ExtractFilePath(adjustedConnection);

        return new AtomFeatureTableLoader(adjustedConnection, filePath!, Name, SpecialColumnNames, ShapeTypeSetting,
                                          ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
    }
    #endregion

    #region Protected members

    ///<inheritdoc/>
    protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo,
                                                         ISpatRef? destSpatRef,
                                                         ICoordTransform? fwTransform,
                                                         ICoordTransform? bwTransform)
    {
        // The marquee progress scope covers both download and parsing, and is disposed when the
        // table is returned.
        using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee))
        {
            var xmlNodes = AtomFeatureTableInfoSource.OpenXmlDocument(processInfo, Connection, Name);
            var featureTable = new FeatureTable { TableName = Name };

            GeometryType shapeType = GeometryType.None;

            // Unset settings fall back to no shape type, no Z values and no source spatial
            // reference.
            if (ShapeTypeSetting.IsSet)
            {
                shapeType = ShapeTypeSetting.Value;
            }

            bool zAware = false;

            if (ZAwareSetting.IsSet)
            {
                zAware = ZAwareSetting.Value;
            }

            ISpatRef? srcSpatRef = null;

            if (SrcSpatRefSetting.IsSet)
            {
                srcSpatRef = SrcSpatRefSetting.Value;
            }

            foreach (var xmlNode in xmlNodes)
            {
                try
                {
                    // A row whose properties throw is logged as a warning and skipped, for example
                    // on bad int text or on a value its column type rejects. Columns that row
                    // already added remain.
                    var row = featureTable.NewRow();

                    foreach (XmlNode propertyNode in xmlNode.ChildNodes)
                    {
                        GetProperty(propertyNode, out string name, out var type,
                                    out object? value);

                        // A column takes the type of the first value seen for its name, and rows
                        // added earlier have no value set for it.
                        if (!featureTable.Columns.Contains(name))
                        {
                            featureTable.Columns.Add(DataTableHelpers.CreateColumn(name, type, null, false));
                        }

                        // When an entry repeats a name, as with several link elements sharing a
                        // rel, the last value wins.
                        row[name] = value;
                    }

                    featureTable.Rows.Add(row);
                }
                catch (Exception ex)
                {
                    processInfo.LogWarning(ex);
                }
            }

            var specialColumnNames = SpecialColumnNames;

            // Without configured special column names, the database defaults are used.
            specialColumnNames ??= SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.Databases);

            featureTable.InitializeFeatureTable(this, null, specialColumnNames, ShapeTypeSetting, null, shapeType, zAware,
                                                false, srcSpatRef, destSpatRef, fwTransform, bwTransform);

            // Geometries are built only after the rows and special columns are in place.
            featureTable.SetInitialGeometriesFromColumnValues(processInfo);

            return featureTable;
        }
    }

    /// <summary>
    /// Maps one child element to a column, by default using the element name, string type and inner
    /// text, so the name keeps any namespace prefix. With a name attribute, the attribute names the
    /// column and int or date elements get typed values. For example, &lt;int
    /// name="size"&gt;42&lt;/int&gt; gives column size holding 42, and date text is parsed with
    /// invariant culture, read as UTC when no zone is given, and stored in UTC.
    /// </summary>
    private void GetProperty(XmlNode propertyNode, out string name, out Type type,
                             out object? value)
    {
        name = propertyNode.Name;
        type = typeof(string);
        value = propertyNode.InnerText;

        var titleAttribute = propertyNode.Attributes!.GetNamedItem("name");

        if (titleAttribute != null)
        {
            name = titleAttribute.Value!;

            if (propertyNode.Name == "int")
            {
                type = typeof(int);

                if (propertyNode.InnerText != null)
                {
                    value = int.Parse(propertyNode.InnerText);
                }
            }

            if (propertyNode.Name == "date")
            {
                type = typeof(DateTime);

                if (propertyNode.InnerText != null &&
                    DateTime.TryParse(propertyNode.InnerText, CultureInfo.InvariantCulture,
                                      DateTimeStyles.AssumeUniversal, out var dateTime))
                {
                    value = dateTime.ToUniversalTime();
                }
            }
        }

        // A link element is named by its rel and valued by its href, so <link rel="enclosure"
        // href="x"/> gives column enclosure holding x.
        if (propertyNode.Name == "link")
        {
            var hrefAttribute = propertyNode.Attributes.GetNamedItem("href");

            if (hrefAttribute != null)
            {
                value = hrefAttribute.Value;
            }

            var relAttribute = propertyNode.Attributes.GetNamedItem("rel");

            if (relAttribute != null)
            {
                name = relAttribute.Value!;
            }
        }

        // DataRow cells take DBNull.Value rather than null.
        if (value == null)
        {
            value = DBNull.Value;
        }
    }

    #endregion
}
