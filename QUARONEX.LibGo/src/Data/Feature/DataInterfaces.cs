/*
 * Helpers for System.Data columns: cleaning field names, finding columns by name with an optional
 * type condition, building display labels, copying and creating columns, clearing a view's sort,
 * and remapping column-name dictionaries, plus small classes that pair a column with another
 * value. Each name lookup compares names with InvariantCultureIgnoreCase and returns the first
 * match, while FindSimilarColumn picks the shortest name that contains the search text. Dissolver
 * groups ids into disjoint sets: Merge folds one set into the one with the lower Id, and every
 * slot in its list points at the group that owns that id, so EnumerateDissolvedGroups yields each
 * set once. GetDissolved applies this to every pair of items using a caller-supplied predicate.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using System.Data;
using System.Collections.Generic;
using System;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using System.Linq;
using QUARONEX.LibGo.PropertyBag.Localization;

namespace QUARONEX.LibGo.Data.Feature
{
	/// <summary>
	/// Holds a pair of columns, A and B, both fixed at construction; the class itself gives no
	/// meaning to either side.
	/// </summary>
	public class DataColumnMapping
	{
        public readonly DataColumn A;
        public readonly DataColumn B;
        public DataColumnMapping(DataColumn a, DataColumn b)
        {
            A = a;
            B = b;
        }
    }

    public static class DataTableHelpers
    {
        /// <summary>
        /// CleanFieldName turns each of these characters into an underscore and
        /// ContainsInvalidFieldNameChars looks for them; both read only this list, so a character
        /// added here changes both.
        /// </summary>
        private static readonly char[] invalidFieldNameChars = new[] { ' ', ',', '~', '(', ')', '#', '\\', '/', '=', '>', '<', '+', '-', '*', '%', '&', '|', '^', '\'', '"', '[', ']', '?', '!' };
        /// <summary>
        /// Replaces the listed characters one at a time, so "Area (m2)" becomes "Area__m2_";
        /// letters, digits and unlisted characters pass through, and a null name throws at the
        /// first Replace.
        /// </summary>
        public static string CleanFieldName(string fieldName)
        {
            foreach (char c in invalidFieldNameChars)
            {
                fieldName = fieldName.Replace(c, '_');
            }
            return fieldName;
        }
        /// <summary>
        /// Returns true at the first listed character it finds, using a string Contains for each
        /// character; an empty name returns false.
        /// </summary>
        public static bool ContainsInvalidFieldNameChars(string fieldName)
        {
            foreach (char c in invalidFieldNameChars)
            {
                if (fieldName.Contains(c.ToString()))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Extension form for a DataColumnCollection: it casts the collection and calls the
        /// enumerable overload, so both forms follow the same matching rules.
        /// </summary>
        public static bool TryFindColumn(this DataColumnCollection columns, string columnName, out DataColumn foundColumn)
        {
            return TryFindColumn(columns.Cast<DataColumn>(), columnName, out foundColumn);
        }
        /// <summary>
        /// Scans in collection order and stops at the first column whose name equals columnName
        /// under InvariantCultureIgnoreCase; a null or empty name returns false with foundColumn
        /// null and scans nothing.
        /// </summary>
        public static bool TryFindColumn(IEnumerable<DataColumn> columns, string? columnName, out DataColumn? foundColumn)
        {
            foundColumn = null;
            if (string.IsNullOrEmpty(columnName))
                return false;
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundColumn = column;
                    return true;
                }
            }
            return false;
        }
        public static DataColumn? FindColumn(this DataColumnCollection columns, string? columnName)
        {
            return FindColumn(columns.Cast<DataColumn>(), columnName);
        }
        /// <summary>
        /// Uses the same matching rule as TryFindColumn but returns the column or null, so a caller
        /// can't tell a missing column from a null or empty name.
        /// </summary>
        public static DataColumn? FindColumn(this IEnumerable<DataColumn> columns, string? columnName)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return column;
                }
            }
            return null;
        }
        public static DataColumn? FindDateTimeOrTextColumn(DataColumnCollection columns, string? columnName)
        {
            return FindDateTimeOrTextColumn(columns.Cast<DataColumn>(), columnName);
        }
        /// <summary>
        /// A column whose name matches but whose type is neither string nor DateTime doesn't end
        /// the search, so a later column with the same name in other casing can still be returned.
        /// </summary>
        public static DataColumn? FindDateTimeOrTextColumn(IEnumerable<DataColumn> columns, string? columnName)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (column.DataType == typeof(string) || column.DataType == typeof(DateTime))
                        return column;
                }
            }
            return null;
        }
        public static DataColumn? FindNumericColumn(DataColumnCollection columns, string? columnName)
        {
            return FindNumericColumn(columns.Cast<DataColumn>(), columnName);
        }
        /// <summary>
        /// Scans like FindDateTimeOrTextColumn but accepts any type that IsNumericType approves; a
        /// matching Boolean or string column is passed over.
        /// </summary>
        public static DataColumn? FindNumericColumn(IEnumerable<DataColumn> columns, string? columnName)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (IsNumericType(column.DataType))
                        return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the column with the specified column Name and type.
        /// </summary>
        /// <returns>The column.</returns>
        /// <param name="columns">Columns.</param>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnType">Column type.</param>
        public static DataColumn? FindColumn(DataColumnCollection columns, string? columnName, Type columnType)
        {
            return FindColumn(columns.Cast<DataColumn>(), columnName, columnType);
        }
        /// <summary>
        /// The DataType must equal columnType exactly, so a column of int doesn't match a request
        /// for long.
        /// </summary>
        public static DataColumn? FindColumn(IEnumerable<DataColumn> columns, string? columnName, Type columnType)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase) && column.DataType == columnType)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the column with the specified column Name and type.
        /// This function will return a similar name if ColumnName is not found.
        /// </summary>
        /// <returns>The column.</returns>
        /// <param name="columns">Columns.</param>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnType">Column type.</param>
        public static DataColumn? FindSimilarColumn(this DataColumnCollection columns, string? columnName, Type columnType)
        {
            if (string.IsNullOrEmpty(columnName))
                return null;
            DataColumn? similarColumn = null;
            string toUpper = columnName!.ToUpper();
            int lengthSim = int.MaxValue;
            int countCol = columns.Count;
            // Walks from the last column to the first and keeps any column of exactly columnType
            // whose upper-cased name contains the upper-cased search text and is no longer than
            // the best match so far. Because ties use <=, the lowest-index column wins among names
            // of equal length. Example: searching "ID" over ROW_ID (6 characters) and ID (2), both
            // of columnType, keeps ID, so an exact name beats any longer one.
            for (int i = countCol - 1; i >= 0; i--)
            {
                if (columns[i].ColumnName.ToUpper().Contains(toUpper) && columns[i].ColumnName.Length <= lengthSim
                    && columns[i].DataType == columnType)
                {
                    similarColumn = columns[i];
                    lengthSim = columns[i].ColumnName.Length;
                }
            }
            return similarColumn;
        }
        /// <summary>
        /// Classifies the type by its TypeCode. The eight integral types, float, double and decimal
        /// count as numeric. Null, bool, char, string, DateTime and Nullable&lt;T&gt; return false.
        /// An enum reports its underlying integral TypeCode and so counts as numeric.
        /// </summary>
        public static bool IsNumericType(this Type? type)
        {
            if (type == null)
                return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Unwraps Nullable&lt;T&gt; first, so int? counts as numeric here even though
        /// IsNumericType alone rejects it.
        /// </summary>
        public static bool IsUnderlyingNumericType(Type? type)
        {
            if (type == null)
                return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                type = Nullable.GetUnderlyingType(type);
            }
            return IsNumericType(type);
        }
        /// <summary>
        /// Builds a label of the form Name [type(suffix)], where type is the localized
        /// FeatureFieldType text, or the CLR type name when the field type is Other. Only the first
        /// matching suffix rule applies, in this order: string MaxLength, precision with width,
        /// width alone, DateTimeMode, array element type. Example: a string column CITY with
        /// MaxLength 40 gets (40). A column with Precision 10 and Width 2 gets (10,2), with
        /// precision first.
        /// </summary>
        public static string GetColumnNameAndType(this DataColumn column)
        {
            var localizedTypes = LocalizedEnums.Default.GetEnumLocalization<FeatureFieldType>();

            var fieldType = FeatureFieldTypeHelpers.GetFieldType(column.DataType);
            string typeStr;
            if (fieldType == FeatureFieldType.Other)
            {
                typeStr = column.DataType.Name;
            }
            else
            {
                typeStr = localizedTypes.GetText(fieldType);
            }

            string suffix = "";
            if (column.DataType == typeof(string) && column.MaxLength > 0)
            {
                suffix = "(" + column.MaxLength.ToString() + ")";
            }
            else if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Precision) && column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
            {
                suffix = "(" + column.ExtendedProperties[ExtendedColumnProperty.Precision]?.ToString() + "," + column.ExtendedProperties[ExtendedColumnProperty.Width]?.ToString() + ")";
            }
            else if (column.ExtendedProperties.ContainsKey(ExtendedColumnProperty.Width))
            {
                suffix = "(" + column.ExtendedProperties[ExtendedColumnProperty.Width]?.ToString() + ")";
            }
            else if (column.DataType == typeof(DateTime))
            {
                suffix = "(" + column.DateTimeMode.ToString() + ")";
            }
            else if (column.DataType == typeof(Array))
            {
                // The element type comes from the extended properties; when it is missing or not a
                // Type, no suffix is added.
                if (column.ExtendedProperties[ExtendedColumnProperty.ArrayElementType] is Type elemType)
                {
                    var arrFieldType = FeatureFieldTypeHelpers.GetFieldType(elemType);
                    string arrTypeString;
                    if (arrFieldType == FeatureFieldType.Other)
                    {
                        arrTypeString = column.DataType.Name;
                    }
                    else
                    {
                        arrTypeString = localizedTypes.GetText(arrFieldType);
                    }
                    suffix = "(" + arrTypeString + ")";
                }
            }
            return column.ColumnName + " [" + typeStr + suffix + "]";
        }
        public static DataColumn CreateColumnCopy(this DataColumn column)
        {
            return CreateColumnCopy(column, column.ColumnName);
        }
        /// <summary>
        /// Copies type, nullability, default, DateTimeMode, MaxLength, ReadOnly and Unique into a
        /// new column that belongs to no table; settings not listed, such as Caption, Expression or
        /// AutoIncrement, are not carried over. Extended property values are assigned by reference,
        /// so the old and new column share any mutable value.
        /// </summary>
        public static DataColumn CreateColumnCopy(this DataColumn column, string newName)
        {
            DataColumn colNew = new DataColumn(newName, column.DataType)
            {
                AllowDBNull = column.AllowDBNull,
                DefaultValue = column.DefaultValue,
                DateTimeMode = column.DateTimeMode,
                MaxLength = column.MaxLength,
                ReadOnly = column.ReadOnly,
                Unique = column.Unique
            };
            foreach (var key in column.ExtendedProperties.Keys)
            {
                colNew.ExtendedProperties[key] = column.ExtendedProperties[key];
            }
            return colNew;
        }
        /// <summary>
        /// Builds the column through the five-argument overload with no default value and editable
        /// set, then replaces the AllowDBNull = true that overload sets, so the caller gets the
        /// isNullable value it asked for.
        /// </summary>
        public static DataColumn CreateColumn(string name, Type type, bool isNullable = true, int maxLength = -1)
        {
            DataColumn col = CreateColumn(name, type, null, true, maxLength);
            col.AllowDBNull = isNullable;
            return col;
        }
        public static DataColumn CreateColumn(this string _Name, Type _Type, object _DefaultValue)
        {
            return CreateColumn(_Name, _Type, _DefaultValue, true, -1);
        }
        public static DataColumn CreateColumn(this string _Name, Type _Type, object _DefaultValue, bool _Editable)
        {
            return CreateColumn(_Name, _Type, _DefaultValue, _Editable, -1);
        }
        /// <summary>
        /// ReadOnly is the inverse of _Editable. _Length becomes MaxLength only for string columns
        /// and only when it is positive; for other types it is ignored.
        /// </summary>
        public static DataColumn CreateColumn(this string _Name, Type _Type, object _DefaultValue, bool _Editable, int _Length)
        {
            DataColumn col = new DataColumn(_Name, _Type)
            {
                AllowDBNull = true, //apparently must be true in INGRES Db
                DefaultValue = _DefaultValue,
                ReadOnly = !_Editable
            };
            if (_Length > 0 && _Type == typeof(string)) col.MaxLength = _Length;
            return col;
        }
        /// <summary>
        /// Clears the view's whole Sort when any column in the list appears in the sort expression,
        /// and returns whether it did. The check is a plain substring test, so a column named ID
        /// also clears a sort of "ROW_ID ASC". A null view or an empty sort returns false.
        /// </summary>
        public static bool CheckSortForColumnsToBeDeleted(DataView? dataView, IEnumerable<DataColumn> columnsToBeDeleted)
        {
            bool sortWasReset = false;
            if (dataView != null)
            {
                string? sort = dataView.Sort;
                if (!string.IsNullOrEmpty(sort))
                {
                    foreach (DataColumn column in columnsToBeDeleted)
                    {
                        if (sort.Contains(column.ColumnName))
                        {
                            sortWasReset = true;
                            break;
                        }
                    }
                    if (sortWasReset)
                        dataView.Sort = null;
                }
            }
            return sortWasReset;
        }
        /// <summary>
        /// Keeps only mappings whose source key has an entry in columnRenames and re-keys them
        /// under the new name with the same value; a mapping with no rename is dropped. Example:
        /// mappings {a→x, b→y} with renames {a→a2} give {a2→x}. If two keys are renamed to the same
        /// name, Add throws ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetAdjustedColumnMappings(this Dictionary<string, string> columnMappings, Dictionary<string, string> columnRenames)
        {
            var result = new Dictionary<string, string>();
            foreach (var kvp in columnMappings)
            {
                if (columnRenames.TryGetValue(kvp.Key, out string? newSrcColumn))
                {
                    result.Add(newSrcColumn, kvp.Value);
                }
            }
            return result;
        }
        /// <summary>
        /// Swaps keys and values; when several keys map to the same value, the first one met in the
        /// dictionary's enumeration wins and the rest are skipped.
        /// </summary>
        public static Dictionary<string, string> GetReversedColumnMappings(Dictionary<string, string> columnMappings)
        {
            var result = new Dictionary<string, string>();
            foreach (var kvp in columnMappings)
            {
                if (!result.ContainsKey(kvp.Value))
                    result.Add(kvp.Value, kvp.Key);
            }
            return result;
        }
    }

    /// <summary>
    /// Pairs a column with an integer field index; both are fixed at construction.
    /// </summary>
    public class ExternalColumnMapping
    {
        public readonly DataColumn Column;
        public readonly int FieldIndex;

        public ExternalColumnMapping(DataColumn column, int fieldIndex)
        {
            Column = column; FieldIndex = fieldIndex;
        }
    }

	/// <summary>
	/// Pairs a column with the DissolveStatsOperation chosen for it; both are fixed at
	/// construction.
	/// </summary>
	public class DissolveColumnStatsInfo
	{
		public readonly DataColumn Column;
		public readonly DissolveStatsOperation Operation;
		public DissolveColumnStatsInfo(DataColumn column, DissolveStatsOperation operation)
		{
			this.Column = column;
			this.Operation = operation;
		}
	}

    /// <summary>
    /// Disjoint-set grouping over ids 0..n-1. Each slot in groups points at the DissolveGroup that
    /// currently owns that id. A group represents its set when it sits at the index equal to its
    /// own Id, and that Id is always the lowest id in the set.
    /// </summary>
    public class Dissolver
    {
        public class DissolveGroup
        {
            public readonly int Id;
            /// <summary>
            /// Ids absorbed after Id, in merge order; the list stays null while the group holds
            /// only Id, which is why Count adds one.
            /// </summary>
            public List<int> AdditionalIds = null;

            public int Count => 1 + (AdditionalIds != null ? AdditionalIds.Count : 0);
            public DissolveGroup(int id)
            {
                this.Id = id;
            }
            public IEnumerable<int> EnumerateIds()
            {
                yield return Id;
                if (AdditionalIds != null)
                {
                    foreach (var id in AdditionalIds)
                        yield return id;
                }
            }
        }
        /// <summary>
        /// Tests each unordered pair once, n(n-1)/2 calls in total, and merges on true. Merging is
        /// transitive: if a joins b and b joins c, all three end up in one group even when a and c
        /// never matched. Nothing runs until the result is enumerated. Each group yields its
        /// lowest-index item first, and an unmatched item comes out as a single-item group.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GetDissolved<T>(T[] items, Func<T, T, bool> shouldBeMergedFunc)
        {
            var dissolver = new Dissolver(items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                for (int j = i + 1; j < items.Length; j++)
                {
                    if (shouldBeMergedFunc(items[i], items[j]))
                        dissolver.Merge(i, j);
                }
            }
            foreach (var group in dissolver.EnumerateDissolvedGroups())
                yield return group.EnumerateIds().Select((id) => items[id]);
        }

        private List<DissolveGroup> groups;
        public Dissolver(int startCount)
        {
            groups = new List<DissolveGroup>(startCount);
            for (int id = 0; id < startCount; id++)
                groups.Add(new DissolveGroup(id));
        }
        /// <summary>
        /// Appends a single-id group and returns its id, which equals the count of groups before
        /// the call.
        /// </summary>
        public int AddGroup()
        {
            int newId = groups.Count;
            groups.Add(new DissolveGroup(newId));
            return newId;
        }
        /// <summary>
        /// Looks up the groups that now own both ids and returns if they are the same. Otherwise
        /// the group with the higher Id is folded into the lower one. Example with three ids:
        /// Merge(0,2) gives group 0 ids [0,2]; Merge(2,1) then finds group 0 and group 1, keeps
        /// group 0, and ends with [0,2,1], with slots 1 and 2 pointing at group 0.
        /// </summary>
        public void Merge(int aIdx, int bIdx)
        {
            var groupA = groups[aIdx];
            var groupB = groups[bIdx];
            if (groupA == groupB)
                return;
            if (groupA.Id > groupB.Id)
                MiscHelpers.Swap(ref groupA, ref groupB);
            if (groupA.AdditionalIds == null)
            {
                // When only B has a list, A adopts B's list object rather than copying it.
                if (groupB.AdditionalIds != null)
                    groupA.AdditionalIds = groupB.AdditionalIds;
                else
                    groupA.AdditionalIds = new List<int>();
            }
            else
            {
                if (groupB.AdditionalIds != null)
                    groupA.AdditionalIds.AddRange(groupB.AdditionalIds);
            }

            groupA.AdditionalIds.Add(groupB.Id);
            // Redirects B's own slot and then every slot B had absorbed, so later Merge calls on
            // any of those ids find A.
            groups[groupB.Id] = groupA;
            if (groupB.AdditionalIds != null)
            {
                foreach (var id in groupB.AdditionalIds)
                    groups[id] = groupA;
            }
        }
        /// <summary>
        /// Yields only the groups stored at the index equal to their Id, in ascending Id order;
        /// absorbed slots are skipped because they point at a group with a lower Id.
        /// </summary>
        public IEnumerable<DissolveGroup> EnumerateDissolvedGroups()
        {
            for (int i = 0; i < groups.Count; i++)
            {
                var item = groups[i];
                if (item.Id == i)
                    yield return item;
            }
        }
        public IEnumerable<IEnumerable<int>> EnumerateDissolvedIds()
        {
            foreach (var group in EnumerateDissolvedGroups())
                yield return group.EnumerateIds();
        }
    }
}
