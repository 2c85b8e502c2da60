/*
 * Creates SQLite feature table loaders, either from settings or from stored XML, and opens their
 * connections. Each GetWithAdjusted method returns a new loader that copies every setting of this
 * one except the value it replaces. ImportFromXml reads the shared settings through the base
 * importer. It then turns a stored Data Source path into an absolute one and writes it back into
 * the connection string, so the loader and its FilePath agree. OpenConnection passes the whole
 * connection string, prefix included, to WrappedSQLiteConnection.
 */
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
		int index = connection.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase);
		if (index >= 0)
		{
			// The search for '=' starts at the "Data Source" match, so an '=' earlier in the
			// string is skipped.
			index = connection.IndexOf('=', index);
			if (index >= 0)
			{
				int endIndex = connection.IndexOf(';', index);
				if (endIndex == -1)
				{
					endIndex = connection.Length;
				}
				// Skips the '=' itself. For "Data Source=a.db" the '=' is at 11 and the end is at
				// 16, giving Substring(12, 4), which is "a.db".
				return connection.Substring(index + 1, endIndex - index - 1).Trim();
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
		// Each call opens a new connection straight away, and the caller is left to dispose it.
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
		// FilePath is reused here because the connection string is unchanged.
		return new SQLiteFeatureTableLoader(base.Connection, base.FilePath, base.Name, base.Query, base.SpecialColumnNames, newFilterWhereClause, base.WorkingUnitFilter, base.ShapeTypeSetting, base.ZAwareSetting, base.SrcSpatRefSetting, base.OverrideColumnProperties);
	}

	public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
	{
		return new SQLiteFeatureTableLoader(base.Connection, base.FilePath, base.Name, base.Query, base.SpecialColumnNames, base.FilterWhereClause, newWorkingUnitFilter, base.ShapeTypeSetting, base.ZAwareSetting, base.SrcSpatRefSetting, base.OverrideColumnProperties);
	}

	public static SQLiteFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		// The imported filter geometry is discarded, since this loader's constructor has no slot
		// for it.
		FeatureTableLoader.ImportInfoFromXml(importSettings, xmlNode, errorLogger, out var connection, out var name, out var query, out var specialColumnNames, out var filterWhereClause, out var _, out var workingUnitFilter, out var shapeTypeSetting, out var zAwareSetting, out var srcSpatRefSetting, out var overrideColumnProperties);
		string storedPath = ExtractFilePath(connection);
		string filePath = null;
		if (storedPath != null)
		{
			filePath = importSettings.GetAbsolutePath(storedPath, true);
			// Replace swaps each occurrence of the stored text, so a relative "a.db" in the
			// connection string becomes the absolute path returned above.
			connection = connection.Replace(storedPath, filePath);
		}
		// The file path stays null when the connection string holds no Data Source.
		return new SQLiteFeatureTableLoader(connection, filePath, name, query, specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
	}
}
