/*
 * Loads per-feature-class editing rules from tables in the veha_system schema and installs them as
 * column helpers on a FeatureTable. Create reopens the connection if needed and reads subtype
 * field flags, attribute helper flags, sub_ and dom_ domain tables and predefined attributes into
 * private dictionaries. Each source is read inside its own try block, so a failure is logged as a
 * warning and loading moves on to the next source. ApplySchema removes the schema prefix from the
 * table name, looks it up in those dictionaries, and sets edit, readonly, hidden and
 * copy-prevention helpers and predefined attributes on the table.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Data.Feature.Helpers
{

    public class VehaSubTypeDomainsSchema : ISubTypeDomainsSchema
    {
        /// <summary>
        /// Name of the subtype column; ApplySchema passes that column to every subtype-based helper
        /// as the controlling column.
        /// </summary>
        readonly string SubTypeField;
        /// <summary>
        /// Domains from veha_system.sub_ tables, keyed by the table name without its prefix and
        /// then by f_code; ApplySchema uses them only for a column named fcsubtype.
        /// </summary>
        readonly Dictionary<string, Dictionary<object, SubtypeDomainEditHelper.Domain>> SubTypes = new();
        /// <summary>
        /// Domains from veha_system.dom_ tables, keyed by the base name and the geometry taken from
        /// the two-character suffix, then by f_code; ApplySchema looks them up by column name and
        /// table shape type.
        /// </summary>
        readonly Dictionary<(string, GeometryType), Dictionary<object, SubtypeDomainEditHelper.Domain>> SubTypeDomains = new();
        /// <summary>
        /// Predefined attribute sets for each feature class name, kept in pkid order.
        /// </summary>
        readonly Dictionary<string, List<PredefinedFeatureAttributes>> TablePredefinedAttributes = new();
        /// <summary>
        /// Feature class name, then column name, then the f_code values for which that column is
        /// hidden (flag 2 in sys_subtypefields).
        /// </summary>
        readonly Dictionary<string, Dictionary<string, UniqueList<object>>> HiddenSubtypeFields = new();
        /// <summary>
        /// Same layout as the hidden map, for f_code values that make the column readonly (flag 3).
        /// </summary>
        readonly Dictionary<string, Dictionary<string, UniqueList<object>>> ReadonlySubtypeFields = new();
        /// <summary>
        /// Columns that are hidden for a feature class whatever its subtype (flag 2 in
        /// sys_attributehelper).
        /// </summary>
        readonly Dictionary<string, List<string>> HiddenFields = new();
        /// <summary>
        /// Columns that are readonly for a feature class whatever its subtype (flag 3 in
        /// sys_attributehelper).
        /// </summary>
        readonly Dictionary<string, List<string>> ReadonlyFields = new();
        /// <summary>
        /// Columns whose values must not be copied (flag 4 in sys_attributehelper).
        /// </summary>
        readonly Dictionary<string, List<string>> PreventCopyFields = new();

        /// <summary>
        /// Private, so instances come only from Create, which fills the dictionaries.
        /// </summary>
        VehaSubTypeDomainsSchema(string subTypeField) => SubTypeField = subTypeField;

        /// <summary>
        /// Returns the stored list, or a new empty one that is not stored when the class or column
        /// has no entry; ApplySchema reads an empty list as no helper needed.
        /// </summary>
        UniqueList<object> GetHiddenSubtypesFieldList(string fc_name, string column)
        {
            if (HiddenSubtypeFields.TryGetValue(fc_name, out var subTypeFields) && subTypeFields.TryGetValue(column, out var list))
                return list;
            return new UniqueList<object>();
        }

        /// <summary>
        /// Same lookup as the hidden list, against the readonly map.
        /// </summary>
        UniqueList<object> GetReadonlySubtypesFieldList(string fc_name, string column)
        {
            if (ReadonlySubtypeFields.TryGetValue(fc_name, out var subTypeFields) && subTypeFields.TryGetValue(column, out var list))
                return list;
            return new UniqueList<object>();
        }

        /// <summary>
        /// Applies the loaded rules to one table; it uses only the dictionaries filled by Create.
        /// </summary>
        public void ApplySchema(FeatureTable dataTable)
        {
            var fc_name = dataTable.CreationInfo.Name;
            // Only the part before the first dot is dropped, so "db.pipe_l" becomes "pipe_l" and
            // "a.b.c" becomes "b.c".
            var singleDot = fc_name.IndexOf('.');
            if (singleDot >= 0)
                fc_name = fc_name.Substring(singleDot + 1);
            var mainColumn = dataTable.Columns[SubTypeField];
            foreach (DataColumn column in dataTable.Columns)
            {
                var readonlyList = GetReadonlySubtypesFieldList(fc_name, column.ColumnName);
                var hiddenList = GetHiddenSubtypesFieldList(fc_name, column.ColumnName);

                // Check for geometry-specific domain first (applies when subtype determines geometry type)
                if (SubTypeDomains.TryGetValue((column.ColumnName, dataTable.ShapeType), out var domain))
                {
                    // A geometry-specific domain takes precedence. It is matched on the column
                    // name, not on fc_name, so dom_pipe_l applies to a column named "pipe" in any
                    // polyline table.
                    dataTable.GetOrCreateColumnHelper(column).EditHelper = new SubtypeDomainEditHelper(column, mainColumn, domain, true)
                    {
                      AddValueToDisplayName  = false,
                    };
                }
                else if ("fcsubtype".Equals(column.ColumnName, StringComparison.OrdinalIgnoreCase))
                {
                    // Check for regular subtype domain
                    if (SubTypes.TryGetValue(fc_name, out domain))
                    {
                        dataTable.GetOrCreateColumnHelper(column).EditHelper = new SubtypeDomainEditHelper(column, mainColumn, domain, true)
                        {
                            AddValueToDisplayName = false,
                        };
                    }
                }

                // Readonly and hidden helpers are added only when some f_code lists this column,
                // and each gets the subtype column and that list.
                if (readonlyList.Count > 0)
                    dataTable.GetOrCreateColumnHelper(column).ReadonlyColumnHelper = new SubtypeReadonlyColumnHelper(column, mainColumn, readonlyList, true);

                if (hiddenList.Count > 0)
                    dataTable.GetOrCreateColumnHelper(column).HiddenColumnHelper = new SubtypeHiddenColumnHelper(column, mainColumn, hiddenList, true);
            }
            // These assignments run after the column loop, so for a listed field they replace any
            // subtype-based hidden or readonly helper set above.
            if (HiddenFields.TryGetValue(fc_name, out var hiddenFields))
                foreach (string fieldName in hiddenFields)
                    dataTable.GetOrCreateColumnHelper(fieldName).HiddenColumnHelper = new AlwaysHiddenColumnHelper(true);
            if (ReadonlyFields.TryGetValue(fc_name, out var readonlyFields))
                foreach (string fieldName in readonlyFields)
                    dataTable.GetOrCreateColumnHelper(fieldName).ReadonlyColumnHelper = new AlwaysReadonlyColumnHelper(true);
            if (PreventCopyFields.TryGetValue(fc_name, out var preventCopyFields))
                foreach (string fieldName in preventCopyFields)
                {
                    // Both the copy flag and its locked flag are set for each listed field.
                    var columnHelper = dataTable.GetOrCreateColumnHelper(fieldName);
                    columnHelper.PreventValueCopying = true;
                    columnHelper.PreventValueCopyingLocked = true;
                }

            // Predefined attributes are applied in the order they were loaded, which is pkid
            // order.
            if (TablePredefinedAttributes.TryGetValue(fc_name, out var predefinedAttributes))
                foreach (var predefinedFeatureAttributes in predefinedAttributes)
                    dataTable.SetSourcePredefinedAttribute(predefinedFeatureAttributes);
        }

        /// <summary>
        /// Builds a schema from five kinds of veha_system tables. A source that throws leaves its
        /// dictionaries partly or fully empty instead of failing Create.
        /// </summary>
        public static VehaSubTypeDomainsSchema Create(string subtypeField, WrappedDBConnection connection)
        {
            // Keeps the handle from ReOpenIfClosed until Create returns, so every query below runs
            // on an open connection.
            using var _ = connection.ReOpenIfClosed();
            var schema = new VehaSubTypeDomainsSchema(subtypeField);

            // Load all attributehelper configurations from single consolidated table
            try
            {
                // Each row carries a JSON object that maps column names to an integer flag for one
                // f_code of one feature class.
                using var dreader = connection.CreateCommand(
                    "SELECT fc_name, f_code, attributes FROM veha_system.sys_subtypefields"
                ).ExecuteReader();
                while (dreader.Read())
                {
                    // A DBNull in any cast column throws. The catch sits outside the loop, so one
                    // bad row stops the remaining rows of this table.
                    var tmp = JsonConvert.DeserializeObject<Dictionary<string, int>>((string)dreader[2]);
                    if (tmp is not null)
                    {
                        // Both per-class maps are created for every row with valid JSON, even when
                        // no flag 2 or 3 follows.
                        var fc_name = (string)dreader[0];
                        // Get or create dictionaries for this feature class
                        if (!schema.ReadonlySubtypeFields.TryGetValue(fc_name, out var readonlyFields))
                        {
                            readonlyFields = new Dictionary<string, UniqueList<object>>();
                            schema.ReadonlySubtypeFields.Add(fc_name, readonlyFields);
                        }

                        if (!schema.HiddenSubtypeFields.TryGetValue(fc_name, out var hiddenFields))
                        {
                            hiddenFields = new Dictionary<string, UniqueList<object>>();
                            schema.HiddenSubtypeFields.Add(fc_name, hiddenFields);
                        }

                        var f_code = (string)dreader[1];
                        // Example: fc_name "pipe_l", f_code "A1", {"diameter":3,"depth":2} adds
                        // "A1" to readonly["pipe_l"]["diameter"] and hidden["pipe_l"]["depth"];
                        // any other flag value is ignored.
                        foreach (var kv in tmp)
                        {
                            if (kv.Value == 3)
                            {
                                // Readonly for this subtype
                                if (!readonlyFields.TryGetValue(kv.Key, out var list))
                                {
                                    list = new UniqueList<object>();
                                    readonlyFields.Add(kv.Key, list);
                                }

                                list.Add(f_code);
                            }
                            else if (kv.Value == 2)
                            {
                                // Hidden for this subtype
                                if (!hiddenFields.TryGetValue(kv.Key, out var list))
                                {
                                    list = new UniqueList<object>();
                                    hiddenFields.Add(kv.Key, list);
                                }

                                list.Add(f_code);
                            }
                        }
                    }
                }
            }
            catch (Exception e) { GlobalLog.LogWarning(e, "sys_subtypefields"); }
            try
            {
                // Each row maps field names to arrays of flags, with no subtype involved.
                using var dreader = connection.CreateCommand(
                    "SELECT fc_name, attributes FROM veha_system.sys_attributehelper"
                ).ExecuteReader();
                while (dreader.Read())
                {
                    // Read fc_name and attributes (JSON with field:[kinds] mapping)
                    var attrJson = (string)dreader[1];
                    // Example: {"owner":[2,4]} makes owner hidden and not copyable; flags other
                    // than 2, 3 and 4 are ignored.
                    var rawFlags = JsonConvert.DeserializeObject<Dictionary<string, int[]>>(attrJson);
                    if (rawFlags is null)
                        continue;
                    // Dictionary.Add throws if a second row has the same fc_name with non-empty
                    // lists; the outer catch then ends loading of this table.
                    var fc_name = (string)dreader[0];
                    // Build lists for hidden, readonly, and preventcopy fields
                    var hiddenFields = new List<string>();
                    var readonlyFields = new List<string>();
                    var preventCopyFields = new List<string>();

                    foreach (var fieldFlags in rawFlags)
                        foreach (var flag in fieldFlags.Value)
                            switch (flag)
                            {
                                case 2: hiddenFields.Add(fieldFlags.Key); break;
                                case 3: readonlyFields.Add(fieldFlags.Key); break;
                                case 4: preventCopyFields.Add(fieldFlags.Key); break;
                            }

                    // Store lists for later use in ApplySchema
                    if (hiddenFields.Count > 0)
                        schema.HiddenFields.Add(fc_name, hiddenFields);

                    if (readonlyFields.Count > 0)
                        schema.ReadonlyFields.Add(fc_name, readonlyFields);

                    if (preventCopyFields.Count > 0)
                        schema.PreventCopyFields.Add(fc_name, preventCopyFields);
                }
            }
            catch (Exception e) { GlobalLog.LogWarning(e, "sys_attributehelper"); }
            // Not inside a try block, so an exception while listing tables propagates out of
            // Create.
            var subTables = (from n in connection.GetTableNames(false) where n.StartsWith("veha_system.") select n).ToArray();

            // Load subtype domains
            var subPrefix = "veha_system.sub_";
            // Each sub_ table has its own try block, so a failing table is skipped alone.
            foreach (var subType in from n in subTables where n.StartsWith(subPrefix) select n)
            {
                try
                {
                    // Rows are grouped by f_code into one domain each, mapping id to an (id,
                    // description) entry; ORDER BY id sets the insertion order.
                    var newDomain = new Dictionary<object, SubtypeDomainEditHelper.Domain>();
                    using var dreader = connection.CreateCommand(
                        $"SELECT id, description, f_code FROM {subType} ORDER BY id"
                    ).ExecuteReader();
                    while (dreader.Read())
                    {
                        var fCode = dreader[2];
                        if (!newDomain.TryGetValue(fCode, out var domain))
                        {
                            domain = new SubtypeDomainEditHelper.Domain
                            {
                                Name = subType // Store original table name (e.g., "veha_system.sub_pipe_l")
                            };
                            newDomain.Add(fCode, domain);
                        }
                        domain.Add(dreader[0], new(dreader[0], (string)dreader[1]));
                    }
                    // "veha_system.sub_pipe_l" becomes the key "pipe_l", which ApplySchema
                    // compares with the stripped table name.
                    var tableName = subType.Substring(subPrefix.Length);
                    schema.SubTypes.Add(tableName, newDomain);
                }
                catch (Exception e)
                {
                    GlobalLog.LogWarning(e, subType);
                }
            }

            // Load domains for subtypes (e.g., veha_system.dom_pipe_l)
            var domPrefix = "veha_system.dom_";
            foreach (var domainTable in from n in subTables where n.StartsWith(domPrefix) select n)
            {
                try
                {
                    // Parse table name: veha_system.dom_pipe_l -> base name "pipe", geometry "_l"
                    var tableName = domainTable.Substring(domPrefix.Length, domainTable.Length - 2 - domPrefix.Length); // Extract "pipe"
                    var geomSuffix = domainTable.Substring(domainTable.Length - 2); // Extract "_l"

                    // Map geometry suffix to GeometryType
                    var geomType = GeometryType.Polygon; // default (_a)
                    if (geomSuffix == "_l") geomType = GeometryType.Polyline;
                    else if (geomSuffix == "_p") geomType = GeometryType.Point;

                    var newDomain = new Dictionary<object, SubtypeDomainEditHelper.Domain>();
                    using var dreader = connection.CreateCommand(
                        $"SELECT id, description, f_code FROM {domainTable} ORDER BY id"
                    ).ExecuteReader();
                    while (dreader.Read())
                    {
                        var fCode = dreader[2];
                        if (!newDomain.TryGetValue(fCode, out var domain))
                        {
                            domain = new SubtypeDomainEditHelper.Domain
                            {
                                Name = domainTable // Store original table name
                            };
                            newDomain.Add(fCode, domain);
                        }

                        domain.Add(dreader[0], new(dreader[0], (string)dreader[1]));
                    }

                    // A base name can appear once per geometry, for example pipe with Polyline and
                    // pipe with Point.
                    schema.SubTypeDomains.Add((tableName, geomType), newDomain);
                }
                catch (Exception e)
                {
                    GlobalLog.LogWarning(e, domainTable);
                }
            }

            // Load predefined attributes
            try
            {
                // Rows are read in pkid order, so each class's list keeps that order.
                using var dreader = connection
                                     .CreateCommand(
                                          "SELECT name, attributes, fc_name FROM veha_system.sys_predefinedattributes ORDER BY pkid")
                                     .ExecuteReader();
                while (dreader.Read())
                {
                    var fc_name = (string)dreader[2];
                    // The list is created before the JSON check, so a class whose JSON is null
                    // still gets an empty list.
                    if (!schema.TablePredefinedAttributes.TryGetValue(fc_name, out var predefinedAttributes))
                    {
                        predefinedAttributes = new List<PredefinedFeatureAttributes>();
                        schema.TablePredefinedAttributes.Add(fc_name, predefinedAttributes);
                    }

                    var tmp = JsonConvert.DeserializeObject<Dictionary<string, object>>((string)dreader[1]);
                    if (tmp is null)
                        continue;
                    // Null values are dropped and the rest become invariant-culture strings under
                    // case-insensitive keys; {"Diameter":150.5,"Note":null} yields
                    // {"Diameter":"150.5"}.
                    predefinedAttributes.Add(new PredefinedFeatureAttributes(
                                                  (string)dreader[0],
                                                  true,
                                                  tmp
                                                      .Where(p => p.Value != null)
                                                      .ToDictionary(p => p.Key, 
                            p=>Convert.ToString(p.Value,CultureInfo.InvariantCulture),
                            StringComparer.OrdinalIgnoreCase)));
                }
            }
            catch (Exception e) { GlobalLog.LogWarning(e, "predefinedattributes"); }

            // Returned even when every source failed; ApplySchema then finds no entries and adds
            // no helpers.
            return schema;
        }
    }
}
