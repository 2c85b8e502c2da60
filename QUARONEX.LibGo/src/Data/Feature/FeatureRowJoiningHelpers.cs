/*
 * Builds the combined schema and the value arrays for joining two data tables into one feature
 * row. GetJoinedColumns lists the feature table's columns followed by each extra table's columns
 * under prefixed names. GetJoinedData fills table1's values, then table2's, into one array of the
 * combined width, and can record which source rows were used.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Collections;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature
{
	public class FeatureRowJoiningHelpers
	{
		readonly int fieldCount1, fieldCount2;
		private readonly DataTable table1;
		private readonly DataTable table2;
		/// <summary>
		/// Null unless the constructor was asked to collect them; the ?. calls then skip recording.
		/// </summary>
		public readonly UniqueList<DataRow> UsedRows1;
		public readonly UniqueList<DataRow> UsedRows2;

		public static List<DataColumn> GetJoinedColumns(FeatureTable fcData, params DataTable[] tables)
		{
			var columns = new List<DataColumn>();
			// Keyed case-insensitively, so names that differ only in case count as a clash.
			var allColumns = new Dictionary<string, DataColumn>(StringComparer.OrdinalIgnoreCase);
			foreach (DataColumn c in fcData.Columns)
			{
				var column = new DataColumn(c.ColumnName, c.DataType) { MaxLength = c.MaxLength, AllowDBNull = true };
				allColumns.Add(column.ColumnName, column);
				columns.Add(column);
			}
			foreach (DataTable table in tables)
			{
				foreach (DataColumn c in table.Columns)
				{
					// Extra columns are prefixed with their table name; on a clash a suffix is
					// added starting at 2, so a taken "T.A" becomes "T.A2", then "T.A3".
					var columnName = table.TableName + "." + c.ColumnName;

					if (allColumns.ContainsKey(columnName))
					{
						string wantedName = columnName;
						int idx = 1;
						do
						{
							idx++;
							columnName = wantedName + idx.ToString();
						} while (allColumns.ContainsKey(columnName));
					}
					var column = new DataColumn(columnName, c.DataType) { MaxLength = c.MaxLength, AllowDBNull = true };
					allColumns.Add(columnName, column);
					columns.Add(column);
				}
			}
			return columns;
		}

		public FeatureRowJoiningHelpers(DataTable table1, DataTable table2, bool collectUsedRowsTable1, bool collectUsedRowsTable2)
		{
			this.table1 = table1;
			this.table2 = table2;
			this.fieldCount1 = this.table1.Columns.Count;
			this.fieldCount2 = this.table2.Columns.Count;

			if (collectUsedRowsTable1)
			{
				this.UsedRows1 = new UniqueList<DataRow>(table1.Rows.Count);
			}
			if (collectUsedRowsTable2)
			{
				this.UsedRows2 = new UniqueList<DataRow>(table2.Rows.Count);
			}
		}

		public FeatureRowData GetJoinedData(DGeometry geometry, DataRow row1, DataRow row2)
		{
			// Table1 fills slots [0, fieldCount1) and table2 fills the next fieldCount2 slots,
			// using the column counts captured at construction. A null row leaves its slots null.
			var fieldVals = new object[fieldCount1 + fieldCount2];
			if (row1 != null)
			{
				setFieldValues(row1, fieldCount1, fieldVals, 0);
				UsedRows1?.Add(row1);
			}
			if (row2 != null)
			{
				setFieldValues(row2, fieldCount2, fieldVals, fieldCount1);
				UsedRows2?.Add(row2);
			}
			return new FeatureRowData(geometry, fieldVals);
		}

		private static void setFieldValues(DataRow row, int rowFieldCount, object[] fieldVals, int offset)
		{
			for (int i = 0; i < rowFieldCount; i++)
			{
				// Database nulls are left as null in the array rather than copied as DBNull.
				if (row.IsNull(i) == false)
				{
					fieldVals[i + offset] = row[i];
				}
			}
		}
	}
}
