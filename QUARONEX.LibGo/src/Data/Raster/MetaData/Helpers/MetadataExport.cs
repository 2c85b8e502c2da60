/*
 * Writes SimpleMetaData records into feature tables. A column list is built once from
 * MetadataReader.SimpleMetaDataProperties, leaving out properties marked XmlIgnore. GetDataColumns
 * turns that list into DataColumns, AddDataset fills one new row per record, and AddUrl and
 * FindPathColumn locate columns afterwards. When the table's path ends in .shp, column names are
 * cut to 10 characters and long strings to 255. Every method must apply the same truncation, or it
 * will not find the columns GetDataColumns created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster.MetaData.Extraction;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

public static class MetadataExport
{
	/// <summary>
	/// List-typed properties become string columns that hold the items joined by ';'. Nullable
	/// types such as double? are stored as their underlying type.
	/// </summary>
	private static readonly Column[] Columns = MetadataReader.SimpleMetaDataProperties
		.Where(prop => prop.GetCustomAttributes(typeof(XmlIgnoreAttribute), false).Length == 0)
		.Select(prop =>
		{
			var colType = prop.PropertyType;
			var isList = typeof(IList).IsAssignableFrom(colType);
			if (isList) colType = typeof(string);
			else if (colType.IsNullable()) colType = Nullable.GetUnderlyingType(colType);

			return new Column {Property = prop, ColumnName = prop.Name, Type = colType, IsList = isList};
		}).ToArray();

	private const int ShpMaxColumnNameLength = 10;
	private const int ShpMaxStringLength = 255;

	public static IEnumerable<Column> SimpleMetadataColumns => Columns;

	public static List<DataColumn> GetDataColumns(this IEnumerable<Column> columnInfos, string path = null)
	{
		var isShape = !string.IsNullOrEmpty(path)
		              && string.Equals(Path.GetExtension(path), ".shp", StringComparison.InvariantCultureIgnoreCase);
		// Shapefile column names are cut, for example ProcessingLevel to Processing, and strings
		// are capped at 255 characters; other targets allow 1024.
		var maxStringSize = isShape ? ShpMaxStringLength : 1024;
		return columnInfos.Select(info =>
		{
			var colName = isShape ? TruncForShapefile(info.ColumnName, true) : info.ColumnName;
			return info.Type == typeof(string)
				? colName.CreateColumn(info.Type, string.Empty, true, maxStringSize)
				: colName.CreateColumn(info.Type, null, true);
		}).ToList();
	}

	public static bool CheckMandatoryColumns(FeatureTable featureTable)
	{
		return featureTable.Columns.Contains("ImageID") && // Kompatibilitaet mit vorherigen Versionen
		       featureTable.Columns.Contains(nameof(SimpleMetaData.RasterFile));
	}

	public static FeatureRow AddDataset(FeatureTable featureTable, SimpleMetaData simpleMetaData)
	{
		var isShapefile = IsShapeFile(featureTable);
		var row = featureTable.CreateAndAttachNewFeature();
		
		// DestSpatRef bezieht sich auf das bestehende Table ab!
		row.Geometry = simpleMetaData.Extent.To<DMultiPolygon>(featureTable.DestSpatRef);

		foreach (var propertyInfo in SimpleMetadataColumns)
		{
			// Ist der Columname zu lang gibt es beim speichern eine Exception
			var colName = propertyInfo.ColumnName;
			if (isShapefile) colName = TruncForShapefile(colName, true);
			// A property whose column, truncated if needed, is absent from the table is skipped,
			// so a table with fewer columns still accepts the record.
			if (!featureTable.Columns.Contains(colName)) continue;

			var val = propertyInfo.Property.GetValue(simpleMetaData);
			if (propertyInfo.IsList)
			{
				var list = (IList) val;
				var array = new string[list.Count];
				for (var i = 0; i < list.Count; i++)
				{
					array[i] = Convert.ToString(list[i], CultureInfo.InvariantCulture);
				}

				// Example: WaveLength [0.45, 0.52] becomes "0.45;0.52". The invariant culture
				// keeps the decimal separator a dot.
				val = string.Join(";", array);
			}
			
			if (isShapefile && val is string cols && cols.Length > ShpMaxStringLength)
			{
				val = TruncForShapefile(cols);
			}

			if (val is double d && double.IsNaN(d))
			{
				// Values that SimpleMetaData leaves at NaN when unset are written as DBNull.
				val = null;
			}
			
			row[colName] = val ?? DBNull.Value;
		}

		return row;
	}

	public static void AddUrl(FeatureRow featureRow, string colName, string url)
	{
		// Without a target column name there is nothing to fill.
		if (colName == null) return;
		
		if (IsShapeFile(featureRow.FeatureTable))
		{
			colName = TruncForShapefile(colName, true);
			url = TruncForShapefile(url); // url trunc here!
		}
		
		// The column is matched case-insensitively, and a missing column is ignored; on shapefiles
		// the path has already been cut to 255 characters.
		var column = featureRow.FeatureTable.Columns.Cast<DataColumn>().FirstOrDefault(col => col.ColumnName.Equals(colName, StringComparison.InvariantCultureIgnoreCase));
		if (column != null) featureRow[column] = url;
	}

	public static bool IsShapeFile(FeatureTable table)
	{
		// im Speicherder oder geladene daten
		var path = table.CreationInfo?.FilePath ?? table.CreationInfo?.Connection ?? string.Empty;
		// FilePath wins over Connection, and a table with neither counts as not a shapefile.
		return IsShapePath(path);
	}

	private static string TruncForShapefile(string text, bool isColumnName = false)
	{
		var length = Math.Min(text.Length, isColumnName ? ShpMaxColumnNameLength : ShpMaxStringLength);
		return text.Substring(0, length);
	}

	private static bool IsShapePath(string path)
	{
		return !string.IsNullOrEmpty(path) && Path.GetExtension(path).Equals(".shp", StringComparison.InvariantCultureIgnoreCase);
	}

	public static DataColumn FindPathColumn(FeatureTable table)
	{
		// The first entry of the column list is taken as the path column, so the order of
		// SimpleMetaDataProperties decides which column this is.
		var colName = SimpleMetadataColumns.First().ColumnName;
		if (IsShapeFile(table)) colName = TruncForShapefile(colName, true);
		return table.FindColumn(colName);
	}

	public class Column
	{
		public PropertyInfo Property { get; set; }
		public string ColumnName { get; set; }
		public Type Type { get; set; }
		public bool IsList { get; set; }
	}
}
