/*
 * Builds one column per leaf property of a JSON array's first element, plus one for each array
 * named ql_wf or geometry, and reads that column's value back out of any element.
 * AddColumnMappings walks the sample element depth-first and keeps the current property names on a
 * shared path list. AddColumnMapping turns that path into a unique column name and a type taken
 * from the sample value. Each mapping keeps the unstripped path, and GetValue follows it through
 * later elements.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Json.Feature
{
	/// <summary>
	/// Defines mapping of DataColumn to json properties.
	/// </summary>
	public class JsonColumnMapping : IJsonColumnMapping
	{
        /// <summary>
        /// Checked in this order against the start of the name, so "properties.attributes.x" loses
        /// both prefixes and becomes "x".
        /// </summary>
        static string[] RemoveFromColumnNames = { "properties.", "attributes." };

        /// <summary>
        /// Columns that are typed as double, whatever the type of the sample value is.
        /// 
        /// The values are <see cref="JToken.Path" /> style values, which use the bracket form for array 
        /// indices.
        /// </summary>
        static string[] DoubleTypedColumns = { "geonames[0].lat", "geonames[0].lng" };

        public static IJsonColumnMapping[] GetColumnMappings(JArray jArray)
        {
            // Only the first element is sampled, so properties that appear only in later elements
            // get no column. An empty or null array returns null, not an empty array.
            if (jArray?.First != null)
            {
                // Keys are case-insensitive, so "Name" and "name" collide and the second one is
                // renamed.
                var mappings = new Dictionary<string,IJsonColumnMapping>(StringComparer.InvariantCultureIgnoreCase);
                var propertyPath = new List<string>();
                AddColumnMappings(mappings, propertyPath, jArray.First);
                if(mappings.Count > 0)
                    return mappings.Values.ToArray();
            }
            return null;
        }

        private static void AddColumnMappings(Dictionary<string, IJsonColumnMapping> mappings, List<string> propertyPath, JToken token)
        {
            foreach (var p in token.Children<JProperty>())
            {
                // The path list is shared by the whole recursion, so the name pushed here must be
                // popped in the finally block or every later column name would carry it.
                propertyPath.Add(p.Name);
                try
                {
                    if (p.Value.Type == JTokenType.Object)
                        AddColumnMappings(mappings, propertyPath, p.Value);
                    else if (p.Value.Type == JTokenType.Array)
                    {
                        // A ql_wf array becomes one column that holds the whole array, because
                        // GetValue returns non-value tokens as they are.
                        if ("ql_wf".Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                            AddColumnMapping(mappings, propertyPath, p);
                        else
                        {
                            AddColumnMappings(mappings, propertyPath, p.Value);
                            if ("geometry".Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                                AddColumnMapping(mappings, propertyPath, p);
                        }
                    }
                    else
                        AddColumnMapping(mappings, propertyPath, p);
                }
                finally
                {
                    propertyPath.RemoveAt(propertyPath.Count - 1);
                }
            }
        }

        private static void AddColumnMapping(Dictionary<string, IJsonColumnMapping> mappings, List<string> propertyPath, JProperty jProperty)
        {
            // Segments are joined with dots, so the path ["properties","name"] gives
            // "properties.name" and, after prefix stripping, "name". The path array itself is
            // copied first, because the shared list keeps changing.
            var path = propertyPath.ToArray();
            var columnName = path[0];
            for(int i = 1; i < path.Length; i++)
                columnName += "." + path[i];

            //Value may be null if this is the first line of a tailing read,
            //but if it is non-null, we want to match the type to the value.
            Type type;
            // A null JSON value, or an object or array, gives a column of type object. Otherwise
            // the column takes the CLR type of the parsed value, for example long for a JSON
            // integer.
            if (((jProperty.Value as JValue)?.Value) != null)
            {
                // The list is compared with the property's full Json.NET Path, which starts at the
                // document root.
                if(DoubleTypedColumns.Contains(jProperty.Path))
                {
                    type = typeof(double);
                }
                else
                {
                    type = (((JValue)jProperty.Value).Value).GetType();
                }
            }
            else
                type = typeof(object);

            foreach(var rfcName in RemoveFromColumnNames)
            {
                if (columnName.StartsWith(rfcName, StringComparison.InvariantCultureIgnoreCase))
                    columnName = columnName.Substring(rfcName.Length);
            }

            // nextName is called again until the name is not already a key, so no mapping is lost
            // to a duplicate.
            while (mappings.ContainsKey(columnName))
                MiscHelpers.nextName(ref columnName, 2);

            var col = new DataColumn(columnName, type);
            if (type == typeof(DateTime))
                col.DateTimeMode = DataSetDateTime.Utc;
            // The key is the final unique name, but the stored path is unstripped so that GetValue
            // can still navigate the original structure.
            mappings.Add(columnName, new JsonColumnMapping(col, path));
        }

        public DataColumn Column { get; }

        private readonly string[] property;

        private JsonColumnMapping(DataColumn column, string[] property)
		{
            this.Column = column;
			this.property = property;
		}

		/// <summary>
		/// This walks the path one segment at a time. With path ["a","b"] and element
		/// {"a":[{"b":1},{"b":2}]}, "a" gives the array, and at the last segment both b values are
		/// joined into "1, 2". A single match returns 1, and a scalar found before the path ends
		/// gives null.
		/// </summary>
		public object GetValue(JToken jToken)
		{
			for (int i = 0; i < property.Length; i++)
			{
				if (jToken == null || jToken is JValue)
                    return null;
				string name = property[i];

				if (jToken is JArray array)
				{
                    if (i == property.Length - 1)
                    {
                        var tokens = array.Where(t => !(t is JValue)).Select(t => t[name]).Where(v => v != null).ToList();
                        if (tokens.Count > 1)
                            return String.Join(", ", tokens.Select(v => v.Value<string>()));
                        if (tokens.Count == 1)
                            jToken = tokens[0];
                        else
                            return null;
                    }
                    else if (array.Count > 0 && !(array[0] is JValue))
                        jToken = array[0][name];
                    else
                        return null;
				}
				else
					jToken = jToken[name];
			}
            // A scalar is unwrapped to its CLR value. An object or array is returned as a JToken.
            return jToken is JValue jValue ? jValue.Value : jToken;
        }
	}
}
