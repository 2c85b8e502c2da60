/*
 * Lets the connection framework recognise SQLite sources. OpenConnection and CreateLoader accept
 * only strings that start with "SQLite:", ignoring case, and return null otherwise so that another
 * provider can take them. TryGetFullConnectionString also accepts a bare path to an existing file
 * with one of the four extensions registered in AddSupportedFileExtensions. It wraps such a path
 * in a prefixed Data Source string.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.IO;

namespace QUARONEX.LibGo.Data.SQLite;

public class WrappedSQLiteConnectionProvider : WrappedDBConnectionProvider
{
	/// <summary>
	/// The priority, 750 unless given, is passed unchanged to the base.
	/// </summary>
	public WrappedSQLiteConnectionProvider(int priority = 750)
		: base(priority)
	{
	}

	public override WrappedDBConnection OpenConnection(string connectionStr)
	{
		// Only strings with the "SQLite:" prefix are taken; others return null for another
		// provider.
		if (connectionStr.StartsWith("SQLite:", StringComparison.InvariantCultureIgnoreCase))
		{
			return new WrappedSQLiteConnection(connectionStr);
		}
		return null;
	}

	public override FeatureTableLoader CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<LibGo.CoordinateSystems.ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
	{
		if (connection.StartsWith("SQLite:", StringComparison.InvariantCultureIgnoreCase))
		{
			// filterGeometry is not passed on, and the file path may be null when the string has
			// no Data Source.
			return new SQLiteFeatureTableLoader(connection, SQLiteFeatureTableLoader.ExtractFilePath(connection), name, query, specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
		}
		return null;
	}

	public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
	{
		// These four extensions match the ones tested in TryGetFullConnectionString, so keep both
		// lists in step.
		extensions.Add(new KnownFileExtension(".db", "SQLite Database", false));
		extensions.Add(new KnownFileExtension(".db3", "SQLite Database", false));
		extensions.Add(new KnownFileExtension(".sqlite", "SQLite Database", false));
		extensions.Add(new KnownFileExtension(".sqlite3", "SQLite Database", false));
	}

	public override bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
	{
		if (partialConnectionString.StartsWith("SQLite:", StringComparison.InvariantCultureIgnoreCase))
		{
			// A prefixed string is taken as complete and is not checked against the file system.
			fullConnectionString = partialConnectionString;
			return true;
		}
		try
		{
			// A bare path counts only with a known extension and an existing file; any exception
			// from the check falls through to a false result.
			if ((partialConnectionString.EndsWith(".db", StringComparison.InvariantCultureIgnoreCase) || partialConnectionString.EndsWith(".db3", StringComparison.InvariantCultureIgnoreCase) || partialConnectionString.EndsWith(".sqlite", StringComparison.InvariantCultureIgnoreCase) || partialConnectionString.EndsWith(".sqlite3", StringComparison.InvariantCultureIgnoreCase)) && File.Exists(partialConnectionString))
			{
				// Example: "C:\m.sqlite" becomes "SQLite:Data Source=C:\m.sqlite;".
				fullConnectionString = "SQLite:Data Source=" + partialConnectionString + ";";
				return true;
			}
		}
		catch
		{
		}
		fullConnectionString = partialConnectionString;
		// On failure the output still echoes the input.
		return false;
	}
}
