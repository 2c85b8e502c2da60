using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using System;
using System.Xml;

namespace QUARONEX.LibGo.Data.SQLite;

public sealed class SQLiteFeatureTableLoader : SqlFeatureTableLoader
{
	public static string ExtractFilePath(string connection)
	{
		// Takes the text between the first '=' after "Data Source" and the next ';' or the end,
		// trimmed. For example "SQLite:Data Source= a.db ;" gives "a.db"; null when either marker
		// is absent.
		int num = connection.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase);
		if (num >= 0)
		{
			num = connection.IndexOf('=', num);
			if (num >= 0)
			{
				int num2 = connection.IndexOf(';', num);
				if (num2 == -1)
				{
					num2 = connection.Length;
				}
				return connection.Substring(num + 1, num2 - num - 1).Trim();
			}
		}
		return null;
	}

	/// <summary>
	/// The filter geometry slot of the base is always passed as null.
	/// </summary>
	public SQLiteFeatureTableLoader(string connection, string filePath, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
		: base(connection, filePath, name, query, specialColumnNames, filterWhereClause, null, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
	{
	}

	public override WrappedDBConnection OpenConnection()
	{
		return new WrappedSQLiteConnection(base.Connection);
	}

	/// <summary>
	/// The file path is derived again from the new connection string rather than copied.
	/// </summary>
	public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
	{
		return new SQLiteFeatureTableLoader(adjustedConnection, ExtractFilePath(adjustedConnection), base.Name, base.Query, base.SpecialColumnNames, base.FilterWhereClause, base.WorkingUnitFilter, base.ShapeTypeSetting, base.ZAwareSetting, base.SrcSpatRefSetting, base.OverrideColumnProperties);
	}

	public override FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause)
	{
		return new SQLiteFeatureTableLoader(base.Connection, base.FilePath, base.Name, base.Query, base.SpecialColumnNames, newFilterWhereClause, base.WorkingUnitFilter, base.ShapeTypeSetting, base.ZAwareSetting, base.SrcSpatRefSetting, base.OverrideColumnProperties);
	}

	public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
	{
		return new SQLiteFeatureTableLoader(base.Connection, base.FilePath, base.Name, base.Query, base.SpecialColumnNames, base.FilterWhereClause, newWorkingUnitFilter, base.ShapeTypeSetting, base.ZAwareSetting, base.SrcSpatRefSetting, base.OverrideColumnProperties);
	}

	public static SQLiteFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		FeatureTableLoader.ImportInfoFromXml(importSettings, xmlNode, errorLogger, out var connection, out var name, out var query, out var specialColumnNames, out var filterWhereClause, out var _, out var workingUnitFilter, out var shapeTypeSetting, out var zAwareSetting, out var srcSpatRefSetting, out var overrideColumnProperties);
		string text = ExtractFilePath(connection);
		string text2 = null;
		if (text != null)
		{
			text2 = importSettings.GetAbsolutePath(text, true);
			connection = connection.Replace(text, text2);
		}
		// The file path stays null when the connection string holds no Data Source.
		return new SQLiteFeatureTableLoader(connection, text2, name, query, specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
	}
}
