/*
 * Loads a database schema's subtype, domain and attribute-rule tables once in Create, then applies
 * them to feature tables through ApplySchema. Create reads each table named with the schema's sub_
 * prefix into subtype lists, and sys_domains into value-to-label maps. It reads
 * sys_attributehelper into per-table hidden, read-only and no-copy field lists, and
 * sys_predefinedattributes into predefined attribute sets. Each read sits in its own try, so a
 * failing table is logged and the rest still loads. ApplySchema looks up the table name without
 * its schema prefix and installs column helpers from what was loaded. In the attribute code lists,
 * 2 is read as hidden, 3 as read-only and 4 as no-copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.Data.Feature.Helpers
{
    public class SubTypeDomainsSchema:ISubTypeDomainsSchema
    {
        /// <summary>
        /// One row of a sub_ table. HiddenFields and ReadOnlyFields hold lowercased field names,
        /// while FieldDomains keeps its JSON keys as stored.
        /// </summary>
        private class SubType
        {
#nullable enable
            public required int ID { get; init; }
            public required string Name { get; init; }
            public required Dictionary<string, string> FieldDomains { get; init; }
            public required UniqueList<string> HiddenFields { get; init; }
            public required UniqueList<string> ReadOnlyFields { get; init; }
#nullable disable
        }

        /// <summary>
        /// Name of the column whose value selects the subtype of a row.
        /// </summary>
        private readonly string SubTypeField;
        private readonly string DomainSchema;
        /// <summary>
        /// Keyed by the table-name part after the sub_ prefix; all maps use the default,
        /// case-sensitive string comparer.
        /// </summary>
        private readonly Dictionary<string, List<SubType>> SubTypes = new ();
        /// <summary>
        /// Domain name to a map from raw JSON key to display label.
        /// </summary>
        private readonly Dictionary<string, Dictionary<object, string>> Domains = new ();
        private readonly Dictionary<string, List<PredefinedFeatureAttributes>> TablePredefinedAttributes = new ();
        private readonly Dictionary<string, List<string>> HiddenFields = new ();
        private readonly Dictionary<string, List<string>> ReadonlyFields = new ();
        private readonly Dictionary<string, List<string>> PreventCopyFields = new ();

        private SubTypeDomainsSchema(string domainSchema, string subTypeField)
        {
            DomainSchema = domainSchema;
            SubTypeField = subTypeField;
        }

        public void ApplySchema(FeatureTable dataTable)
        {
            var tableName = dataTable.CreationInfo.Name;
            // Only the text after the first dot is kept, e.g. "gis.parcels" becomes "parcels" and
            // "a.b.c" becomes "b.c".
            var idx = tableName.IndexOf('.');
            if(idx >= 0)
                tableName = tableName.Substring(idx + 1);

            SubTypes.TryGetValue(tableName, out var subTypes);
            // Subtype helpers are installed only when both the subtype list and the subtype column
            // exist.
            var subTypeCol = dataTable.Columns[SubTypeField];
            if (subTypes != null && subTypeCol != null)
            {
                var editColHelper = dataTable.GetOrCreateColumnHelper(subTypeCol);
                // Turns the subtype column into a lookup from subtype ID to subtype name.
                editColHelper.EditHelper = new LookUpEditHelper(subTypeCol, subTypes.ToDictionary(s=>(object)s.ID, s=>new LookUpEntry(s.ID, s.Name, null)), true);
                foreach (DataColumn col in dataTable.Columns)
                {
                    var columnEditHelpers = new Dictionary<object, SubtypeDomainEditHelper.Domain>();
                    // FieldDomains is looked up with the lowercased column name, so only lowercase
                    // keys in the JSON match a column.
                    foreach (var subType in subTypes.Where(p=>p.FieldDomains.ContainsKey(col.ColumnName.ToLower())))
                    {
                        var fieldDomain = subType.FieldDomains[col.ColumnName.ToLower()];
                        var domain = new SubtypeDomainEditHelper.Domain() { Name = fieldDomain };
                        // A subtype that names a domain that was not loaded from sys_domains is
                        // skipped for this column.
                        if (!Domains.TryGetValue(fieldDomain, out var domainValues))
                        {
                            GlobalLog.LogWarning($"ApplySchema: domain {fieldDomain} is not loaded for {dataTable.TableName}");
                            continue;
                        }
                        foreach (var d in domainValues)
                        {
                            // The stored keys are converted to the column's type, e.g. "3" becomes
                            // int 3 for an Int32 column; a key that cannot convert throws out of
                            // ApplySchema.
                            var value = Convert.ChangeType(d.Key, col.DataType, CultureInfo.InvariantCulture);
                            domain.Add(value, new LookUpEntry(value, d.Value, null));
                        }
                        // Keyed by subtype ID; the domain in force then depends on the row's
                        // subtype value.
                        columnEditHelpers.Add(subType.ID, domain);
                    }
                    if (columnEditHelpers.Count > 0)
                        dataTable.GetOrCreateColumnHelper(col).EditHelper = new SubtypeDomainEditHelper(col, subTypeCol, columnEditHelpers, true);

                    // Subtype IDs for which this column is read-only or hidden; the helpers check
                    // the row's subtype column against these.
                    var roSubTypes = subTypes.Where(s => s.ReadOnlyFields.Contains(col.ColumnName.ToLower())).Select(s => (object)s.ID).ToUniqueList();
                    var hidSubTypes = subTypes.Where(s => s.HiddenFields.Contains(col.ColumnName.ToLower())).Select(s => (object)s.ID).ToUniqueList();
                    
                    if (roSubTypes.Count > 0)
                        dataTable.GetOrCreateColumnHelper(col).ReadonlyColumnHelper = new SubtypeReadonlyColumnHelper(col, subTypeCol, roSubTypes, true);
                    if (hidSubTypes.Count > 0)
                        dataTable.GetOrCreateColumnHelper(col).HiddenColumnHelper = new SubtypeHiddenColumnHelper(col, subTypeCol, hidSubTypes, true);
                }
            }

            // Table-wide rules are set after the subtype helpers, so they replace a
            // subtype-dependent hidden or read-only helper on the same column.
            if (HiddenFields.TryGetValue(tableName, out var hidden))
            {
                foreach (var field in hidden)
                {
                    // Field names here keep the case stored in sys_attributehelper, and names the
                    // table lacks are only logged.
                    if (dataTable.Columns.Contains(field))
                        dataTable.GetOrCreateColumnHelper(field).HiddenColumnHelper = new AlwaysHiddenColumnHelper(true);
                    else 
                        GlobalLog.LogWarning($"ApplySchema: {field} does not belong to {dataTable.TableName}");
                }
            }
            if (ReadonlyFields.TryGetValue(tableName, out var readonly_))
            {
                foreach (var field in readonly_)
                {
                    if (dataTable.Columns.Contains(field))
                        dataTable.GetOrCreateColumnHelper(field).ReadonlyColumnHelper = new AlwaysReadonlyColumnHelper(true);
                    else
                        GlobalLog.LogWarning($"ApplySchema: {field} does not belong to {dataTable.TableName}");
                }
            }
            if (PreventCopyFields.TryGetValue(tableName, out var preventCopy))
            {
                foreach (var field in preventCopy)
                {
                    if (dataTable.Columns.Contains(field))
                    {
                        // The Locked flag is set as well as PreventValueCopying itself.
                        dataTable.GetOrCreateColumnHelper(field).PreventValueCopying = true;
                        dataTable.GetOrCreateColumnHelper(field).PreventValueCopyingLocked = true;
                    }
                    else
                        GlobalLog.LogWarning($"ApplySchema: {field} does not belong to {dataTable.TableName}");
                }
            }

            // Predefined sets are registered in the order they were read, which is sorted by name.
            if (TablePredefinedAttributes.TryGetValue(tableName, out var predefinedAttributes))
                foreach (var predefinedFeatureAttributes in predefinedAttributes)
                    dataTable.SetSourcePredefinedAttribute(predefinedFeatureAttributes);
        }

        /// <summary>
        /// Builds and fills a schema in one pass over the connection, which ReOpenIfClosed keeps
        /// usable for the whole method.
        /// </summary>
        public static SubTypeDomainsSchema Create(string domainSchema, string subTypeField, WrappedDBConnection connection)
        {
            using var _ = connection.ReOpenIfClosed();
            var schema = new SubTypeDomainsSchema(domainSchema, subTypeField);

            var subPrefix = domainSchema + ".sub_";
            // Table names match the prefix ignoring case; e.g. schema "gis" with table
            // "gis.sub_parcels" gives "parcels".
            foreach (var table in connection.GetTableNames(false).Where(n => n.StartsWith(subPrefix, StringComparison.InvariantCultureIgnoreCase)))
            {
                try
                {
                    var tableName = table.Substring(subPrefix.Length);
                    var subTypes = new List<SubType>();
                    // Columns are read by position: 0 id, 1 name, 2 domain JSON, 3 helper JSON.
                    using var subReader = connection.CreateCommand($"SELECT id, name, attributedomains, attributehelper FROM {table} ORDER BY id").ExecuteReader();
                    while (subReader.Read())
                    {
                        // The helper JSON maps a field to its codes, e.g. {"Owner":[2,3]} makes
                        // "owner" hidden and read-only for this subtype.
                        var attributeHelper = JsonConvert.DeserializeObject< Dictionary<string, int[]>>(subReader.GetString(3));
                        subTypes.Add(new SubType()
                        {
                            ID = subReader.GetInt32(0),
                            Name = subReader.GetString(1),
                            FieldDomains = JsonConvert.DeserializeObject<Dictionary<string, string>>(subReader.GetString(2)),
                            HiddenFields = attributeHelper.Where(p=> p.Value.Contains(2)).Select(p=>p.Key.ToLower()).ToUniqueList(),
                            ReadOnlyFields = attributeHelper.Where(p=> p.Value.Contains(3)).Select(p=>p.Key.ToLower()).ToUniqueList()
                        });
                    }
                    // If two tables reduce to the same name, e.g. "gis.sub_x" and "GIS.SUB_x", Add
                    // throws for the second one, and it is logged and skipped.
                    schema.SubTypes.Add(tableName, subTypes);
                }
                catch(Exception ex)
                {
                    GlobalLog.LogWarning(ex, table);
                }
            }

            try
            {
                // A failure stops reading sys_domains, but the domains added before it stay.
                using var domReader = connection.CreateCommand($"SELECT name, domain FROM {domainSchema}.sys_domains").ExecuteReader();
                while (domReader.Read())
                {
                    var domainName = domReader.GetString(0);
                    var domain = JsonConvert.DeserializeObject<Dictionary<object, string>>(domReader.GetString(1));
                    schema.Domains.Add(domainName, domain);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "sys_domains");
            }

            try
            {
                using var attrHelperReader = connection.CreateCommand($"SELECT fc_name, attributes FROM {domainSchema}.sys_attributehelper").ExecuteReader();
                while (attrHelperReader.Read())
                {
                    // A row whose JSON is null adds nothing, and codes other than 2, 3 and 4 are
                    // ignored.
                    var attributes = JsonConvert.DeserializeObject<Dictionary<string, int[]>>(attrHelperReader.GetString(1));
                    if (attributes != null)
                    {
                        var tableName = attrHelperReader.GetString(0);
                        var hiddenFields = new List<string>();
                        var readonlyFields = new List<string>();
                        var preventCopyFields = new List<string>();
                        foreach (var p in attributes)
                        {
                            foreach (var v in p.Value)
                            {
                                if (v == 2)
                                    hiddenFields.Add(p.Key);
                                else if (v == 3)
                                    readonlyFields.Add(p.Key);
                                else if (v == 4)
                                    preventCopyFields.Add(p.Key);
                            }
                        }

                        // A table gets a list only if it has at least one field for that code; a
                        // repeated fc_name throws on Add and ends this loop.
                        if (hiddenFields.Count > 0)
                            schema.HiddenFields.Add(tableName, hiddenFields);
                        if (readonlyFields.Count > 0)
                            schema.ReadonlyFields.Add(tableName, readonlyFields);
                        if (preventCopyFields.Count > 0)
                            schema.PreventCopyFields.Add(tableName, preventCopyFields);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "sys_attributehelper");
            }

            try
            {
                using var predefinedAttributesReader = connection.CreateCommand($"SELECT fc_name, name, attributes FROM {domainSchema}.sys_predefinedattributes ORDER BY name").ExecuteReader();
                while (predefinedAttributesReader.Read())
                {
                    var tableName = predefinedAttributesReader.GetString(0);
                    // The list is registered before the JSON is parsed, so a row with null
                    // attributes still leaves an empty list for its table.
                    if (!schema.TablePredefinedAttributes.TryGetValue(tableName, out var predefinedAttributes))
                    {
                        predefinedAttributes = new List<PredefinedFeatureAttributes>();
                        schema.TablePredefinedAttributes.Add(tableName, predefinedAttributes);
                    }

                    var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(predefinedAttributesReader.GetString(2));
                    if (dict is null)
                        continue;
                    // Attribute names in each set are matched ignoring case.
                    predefinedAttributes.Add(new PredefinedFeatureAttributes(predefinedAttributesReader.GetString(1), true,
                        dict.ToDictionary(p=>p.Key, p=>p.Value, StringComparer.OrdinalIgnoreCase)));

                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex, "predefinedattributes");
            }

            return schema;
        }
    }
}
