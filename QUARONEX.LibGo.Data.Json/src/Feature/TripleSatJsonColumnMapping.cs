using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Json.Feature
{
	/// <summary>
	/// Defines mapping of DataColumn to TripleSat json property-valued pairs.
	/// </summary>
	public class TripleSatJsonColumnMapping : IJsonColumnMapping
	{
        public readonly string Id;

		/// <summary>
		/// Columns come from the first row only; each row is an array of id/value items. Returns
		/// null when the array is empty or no items are found.
		/// </summary>
		public static IJsonColumnMapping[] GetColumnMappings(JArray jArray)
		{
			if(jArray?.First != null)
            {
                var mappings = new Dictionary<string,IJsonColumnMapping>(StringComparer.InvariantCultureIgnoreCase);
                AddColumnMappings(mappings, jArray.First);
				if(mappings.Count > 0)
					return mappings.Values.ToArray();
			}
			return null;
		}

		private static void AddColumnMappings(Dictionary<string, IJsonColumnMapping> mappings, JToken token)
		{
			foreach (var j in token)
            {
				AddColumnMapping(mappings, j);
			}
		}

		private static void AddColumnMapping(Dictionary<string, IJsonColumnMapping> mappings, JToken token)
		{
			// The item id becomes the column name; a duplicate id in the first row makes
			// Dictionary.Add throw.
			var columnName = token["id"].Value<string>();

            //Value may be null if this is the first line of a tailing read,
            //but if it is non-null, we want to match the type to the value.
            Type type;
			if ((token["value"] as JValue)?.Value != null)
				type = (((JValue)(token["value"])).Value).GetType();
			else
				type = typeof(object);
			var col = new DataColumn(columnName, type);
			if (type == typeof(DateTime))
				col.DateTimeMode = DataSetDateTime.Utc;
			mappings.Add(columnName, new TripleSatJsonColumnMapping(col, columnName));
		}

        public DataColumn Column { get; }

		public TripleSatJsonColumnMapping(DataColumn column, string id)
		{
			this.Column = column;
            this.Id = id;
		}

		/// <summary>
		/// Returns the value of the first item whose id equals Id, or null when there is no such
		/// item or its value is not a scalar.
		/// </summary>
		public object GetValue(JToken jToken)
		{
            return
                (jToken.Children()
                    .FirstOrDefault(
                         i => i["id"]?.Value<string>() == Id
                    )?[
                        "value"] as JValue
                    )?
                        .Value;
		}
    }
}
