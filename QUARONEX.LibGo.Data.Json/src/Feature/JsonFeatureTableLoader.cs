/*
 * Loads a JSON source into a FeatureTable, one row per JSON feature and one column per mapping.
 * ImportFromXml reads the saved settings and makes the file path in the connection absolute.
 * OpenExistingInternal opens the JSON through JsonFeatureTableInfoSource and collects arrays of
 * features, using Name as a JSON path unless it is the root table. It builds column mappings from
 * the first collected array and fills rows from every array. It then initializes the table and
 * builds geometries from the column values. When no array is found, it logs a warning with a
 * likely error string from the JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Json.Feature
{
    public sealed class JsonFeatureTableLoader : FeatureTableLoader
    {
        public override bool IsTempFeatureTable => false;

        public override bool SupportsFilterWhereClause => false;

        public override bool SupportsFilterGeometry => false;

        /// <summary>
        /// The base receives null for the arguments this constructor has no parameter for, so a
        /// query or filter is never handed on.
        /// </summary>
        public JsonFeatureTableLoader(string connection, string filePath, string name, SpecialColumnNames specialColumnNames, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties) : base(connection, filePath, name, null, specialColumnNames, null, null, null, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
        {
        }

        public static JsonFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, System.Xml.XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            // The query and filter values read here are discarded, because the constructor takes
            // none of them.
            ImportInfoFromXml(importSettings, xmlNode, errorLogger, out var connection, out var name, out var query,
                out var specialColumnNames, out var filterWhereClause, out var filterGeometry, out var workingUnitFilter,
                out var shapeTypeSetting, out var zAwareSetting, out var srcSpatRefSetting,
                out var overrideColumnProperties);

            // When no file path can be extracted, the connection is kept exactly as stored.
            var filePath = JsonFeatureTableInfoSource.ExtractFilePath(connection);
            if (filePath != null)
            {
                var absPath = importSettings.GetAbsolutePath(filePath, true);
                // Replace changes every occurrence of the stored path text in the connection,
                // while the loader still receives the unchanged filePath.
                connection = connection.Replace(filePath, absPath);
            }

            return new JsonFeatureTableLoader(connection, filePath, name, specialColumnNames,
                shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
        }
        
        public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
        {
            // The file path is taken again from the new connection, and all other settings are
            // copied.
            var filePath = JsonFeatureTableInfoSource.ExtractFilePath(adjustedConnection);
            return new JsonFeatureTableLoader(adjustedConnection, filePath, Name, SpecialColumnNames,
                ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }
        
        protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform,
            ICoordTransform bwTransform)
        {
            // Pbc may be null, and then no progress is shown; otherwise the marquee lasts until
            // the table is returned.
            using (processInfo.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.MarqueeAnimation))
            {
                var tables = JsonFeatureTableInfoSource.OpenJson(processInfo, Connection);

                var jArrays = new List<JArray>();
                foreach (var jObject in tables)
                {
                    // The checks run in a fixed order. An array at path Name is used directly. A
                    // top-level array contributes the Name arrays of its elements. Any other
                    // single match becomes a one-row array. No match makes the whole token one
                    // row. Example: Name "data.items" on {"data":{"items":[a,b]}} yields [a,b].
                    if (Name != JsonFeatureTableInfoSource.RootTable)
                    {
                        var filteredSelect = jObject.SelectToken(Name);
                        if (jObject.SelectToken(Name) is JArray jArray)
                        {
                            jArrays.Add(jArray);
                        }
                        else if (jObject is JArray arrayObject)
                        {
                            // Elements whose Name match is not an array add nothing, so this
                            // branch can leave jArrays empty.
                            foreach (var selected in arrayObject)
                            {
                                if (selected.SelectToken(Name) is JArray jAr)
                                {
                                    jArrays.Add(jAr);
                                }
                            }
                        }
                        else if (filteredSelect != null)
                        {
                            var nArray = new JArray();
                            nArray.Add(filteredSelect);
                            jArrays.Add(nArray);
                        }
                        else
                        {
                            var deflatedArray = new JArray();
                            deflatedArray.Add(jObject);
                            jArrays.Add(deflatedArray);
                        }
                    }
                    else
                    {
                        // For the root table, a top-level array is used as is and any other token
                        // becomes a single row.
                        if (jObject is JArray objArray)
                        {
                            jArrays.Add(objArray);
                        }
                        else
                        {
                            var deflatedArray = new JArray();
                            deflatedArray.Add(jObject);
                            jArrays.Add(deflatedArray);
                        }
                    }
                }

                var featureTable = new FeatureTable { TableName = Name };

                if (jArrays.Count > 0)
                {
                    IJsonColumnMapping[]? mappings;
                    // Only the first collected array decides the mapping kind and columns.
                    // Features in later arrays are read through the same mappings.
                    if (JsonFeatureTableInfoSource.IsTripleSat(jArrays[0]))
                        mappings = TripleSatJsonColumnMapping.GetColumnMappings(jArrays[0]);
                    else
                        mappings = JsonColumnMapping.GetColumnMappings(jArrays[0]);

                    // With null or empty mappings the table gets no columns and no rows, but it is
                    // still initialized below.
                    if (mappings != null && mappings.Length != 0)
                    {
                        foreach (var mapping in mappings)
                            featureTable.Columns.Add(mapping.Column);

                        foreach (var jArray in jArrays)
                        {
                            foreach (var feature in jArray)
                            {
                                var dRow = featureTable.NewRow();
                                foreach (var mapping in mappings)
                                {
                                    try
                                    {
                                        var o = mapping.GetValue(feature);
                                        // A null result leaves the cell at the column's default.
                                        if (o != null)
                                        {
                                            // IConvertible values are converted to the column type
                                            // with the invariant culture, so the string "3.5"
                                            // becomes 3.5 in a double column under any current
                                            // culture. Other objects are stored as they are.
                                            if (o is IConvertible)
                                                dRow[mapping.Column] = Convert.ChangeType(
                                                    o, mapping.Column.DataType, CultureInfo.InvariantCulture);
                                            else
                                                dRow[mapping.Column] = o;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure affects only this cell; the row is still added
                                        // with the other values.
                                        processInfo.LogWarning(ex, "Could not get value for column " + mapping.Column.ColumnName);
                                    }
                                }

                                featureTable.Rows.Add(dRow);
                            }
                        }
                    }
                }
                else
                {
                    var firstObject = tables.FirstOrDefault();
                    // Looks through the first top-level token for the first string whose path
                    // contains one of the keywords. For {"error":{"message":"Not found"}}, the
                    // path "error.message" matches and "Not found" is logged.
                    var value = firstObject?.SelectTokens("$..*").FirstOrDefault(t =>
                            t.Type == JTokenType.String && (
                                t.Path.ContainsNoCase("msg") ||
                                t.Path.ContainsNoCase("message") ||
                                t.Path.ContainsNoCase("error") ||
                                t.Path.ContainsNoCase("exception") ||
                                t.Path.ContainsNoCase("warning") ||
                                t.Path.ContainsNoCase("info")))?
                        .Value<string>();
                    if (!string.IsNullOrEmpty(value))
                        processInfo.LogWarning(value);
                }

                // Any geometry type (Unknown) is used unless a shape type was set explicitly.
                var geometryType = GeometryType.Unknown;
                if (ShapeTypeSetting.IsSet)
                    geometryType = ShapeTypeSetting.Value;

                // Default feature table column names are used when none were configured.
                var specialColumnNames = SpecialColumnNames ??
                                         SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.FeatureTable);
                
                // The Z flag and the source spatial reference are read from their settings' values
                // whether or not they were set. The shape type falls back to Unknown when unset.
                featureTable.InitializeFeatureTable(this, null, specialColumnNames, ShapeTypeSetting, null,
                    geometryType, ZAwareSetting.Value, false, SrcSpatRefSetting.Value, destSpatRef,
                    fwTransform, bwTransform);

                // Geometries are built from the column values only after the table has been
                // initialized with its special column names and spatial references.
                featureTable.SetInitialGeometriesFromColumnValues(processInfo);

                return featureTable;
            }
        }
    }
}
