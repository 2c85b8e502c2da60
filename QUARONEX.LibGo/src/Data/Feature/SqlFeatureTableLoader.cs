/*
 * Base for loaders whose table comes from a database connection supplied by OpenConnection.
 * Opening first builds a schema-only query, which is either the table query plus "WHERE 1 = 2" or
 * the custom query as it stands. It fills the schema through a data adapter, adjusts primary keys,
 * and resolves special columns and geometry settings, possibly from the database's geometry info.
 * It then sets the final select, initializes the FeatureTable with a SqlFeatureTableUpdater and
 * loads the rows. Where filters work only for plain tables, and a custom query rejects them.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// FeatureTableLoader with Sql backend
/// </summary>
public abstract class SqlFeatureTableLoader : FeatureTableLoader
{
	public override bool IsTempFeatureTable => false;

	/// <summary>
	/// Filtering is offered only when no custom Query is set, matching the exception thrown in
	/// OpenExisting.
	/// </summary>
	public override bool SupportsFilterWhereClause => string.IsNullOrEmpty(this.Query);

	public override bool SupportsFilterGeometry => false;

	/// <summary>
	/// Connection, filePath, Name, values as defined in connection loader
	/// </summary>
	protected SqlFeatureTableLoader(
		string connection, string filePath, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter,
		Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties) :
		base(connection, filePath, name, query, specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
	{ }

	/// <summary>
	/// Reimports the object from parameters exported to xml.
	/// </summary>
	public static new FeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
	{
		string connection, filePath, name; SpecialColumnNames specialColumnNames; string filterWhereClause; DGeometry filterGeometry; WorkingUnitFilter workingUnitFilter;
		Setting<GeometryType> shapeTypeSetting; Setting<bool> zAwareSetting; Setting<ISpatRef> srcSpatRefSetting;
		OverrideColumnProperty[] overrideColumnProperties;
		FeatureTableLoader.ImportInfoFromXml(importSettings, xmlNode, errorLogger, out filePath, out connection, out name, out specialColumnNames,
			out filterWhereClause, out filterGeometry, out workingUnitFilter, out shapeTypeSetting, out zAwareSetting, out srcSpatRefSetting, out overrideColumnProperties);
		
		// The stored file path is made absolute through the import settings before CreateLoader
		// builds the loader.
		filePath = importSettings.GetAbsolutePath(filePath, true);

		FeatureTableLoader loader = FeatureTableLoader.CreateLoader(filePath, connection, name,
			specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
		return loader;
	}

	protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform)
	{
		// A fresh, empty FeatureTable is passed to the generic OpenExisting.
		return this.OpenExisting(processInfo, new FeatureTable(), destSpatRef, fwTransform, bwTransform);
	}

	/// <summary>
	/// Loads a feature table from the database.
	/// </summary>
	/// <param name="dataTable">Empty data table to be filled</param>
	/// <returns>Returns the data table filled with columns</returns>
	public TType OpenExisting<TType>(ProcessInfo processInfo, TType dataTable, ISpatRef destSpatRef, ICoordTransform fwTransform, ICoordTransform bwTransform) where TType : FeatureTable
	{
		// The outer finally closes the connection whether loading returns or throws.
		WrappedDBConnection connection = this.OpenConnection();
		try
		{
			// Make query
			string actualQuery;
			string tableQuery;
			if (string.IsNullOrEmpty(this.Query))
			{
				tableQuery = connection.GetTableQuery(this.Name);
				// "1 = 2" is always false, so this first query returns no rows and only supplies
				// the schema; tableQuery keeps the unfiltered form for the real select below.
				actualQuery = tableQuery + " WHERE 1 = 2";
			}
			else
			{
				// With a custom query, the same text is used for both the schema and the data.
				actualQuery = tableQuery = this.Query;
			}

			// Make adapter
			string parsedTable;
			DbDataAdapter adapter = connection.GetDataAdapter(actualQuery, this, out parsedTable);
			// AddWithKey makes FillSchema bring in key information, which the primary-key handling
			// below depends on.
			adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
			adapter.FillSchema(dataTable, SchemaType.Source);

			this.CheckColumnDefinitions(adapter, dataTable);

			// Plain tables always take Name as their table name; a custom query takes Name only if
			// the schema left the table name empty.
			if ((string.IsNullOrEmpty(this.Query) && !string.IsNullOrEmpty(this.Name)) ||
				string.IsNullOrEmpty(dataTable.TableName))
			{
				dataTable.TableName = this.Name;
			}

			// Source defaults are read only for plain tables, and only if DisableDefaultValueCheck
			// was not applied.
			if (this.CheckForSourceDefaultValues && string.IsNullOrEmpty(this.Query))
			{
				connection.InitializeDefaults(dataTable, this.Name);
			}

			// Configure primarykeys
			DataColumn[] primaryKeys = dataTable.PrimaryKey;
			// Example: a single auto-increment key stays as PrimaryKey; a single key that does not
			// auto-increment, or a two-column key, is moved to AdditionalInformalKey and
			// PrimaryKey is cleared.
			if (primaryKeys.Length > 1 ||
				(primaryKeys.Length == 1 && primaryKeys[0].AutoIncrement == false))
			{
				// Primary key is not just auto incrementing oid
				dataTable.PrimaryKey = new DataColumn[0];
				dataTable.AdditionalInformalKey = primaryKeys;

				// Not sure why this is needed, but it seems required
				foreach (var col in primaryKeys)
				{
					// Only key columns that disallow null and also have no default value are
					// relaxed.
					if (col.AllowDBNull == false && col.DefaultValue == DBNull.Value)
					{
						col.AllowDBNull = true;
					}
				}
			}

			// Get special columns
			var specialColumnNames = this.SpecialColumnNames;
			var shapeTypeSetting = this.ShapeTypeSetting;
			var zAwareSetting = this.ZAwareSetting;
			var srcSpatRefSetting = this.SrcSpatRefSetting;
			// With no configured special column names, Esri-style defaults are used if the
			// connection options contain SubTypeDomains or SubTypeDomainSchema; otherwise Simple
			// defaults are used.
			if (specialColumnNames == null)
			{
				specialColumnNames = QUARONEX.LibGo.Data.Feature.SpecialColumns.SpecialColumnNames.CreateDefault(
					connection.AdditionalOptions.ContainsKey("SubTypeDomains") ||
					connection.AdditionalOptions.ContainsKey("SubTypeDomainSchema") ?
					SpecialColumnNamesDefaultsType.Esri : SpecialColumnNamesDefaultsType.Simple);
			}

			// Get geometry info if needed
			bool specialColumnsWereDefined = specialColumnNames.HasExplicitlyDefinedGeometryColumn();
			bool additionalDataRetrieved = false;
			// SpecialColumn.Name is the kind used unless GetGeometryInfo returns another.
			SpecialColumn newGeometrySpecialColumnIfNeeded = SpecialColumn.Name;
			string geometryName = null;
			ISpatRef srcSpatRef = null;
			GeometryType geometryType = GeometryType.None;
			bool zAware = false;
			// Geometry info is looked up unless the shape type is explicitly set to None, and then
			// only for plain tables.
			if ((shapeTypeSetting.IsSet && shapeTypeSetting.Value == GeometryType.None) == false)
			{
				if (string.IsNullOrEmpty(this.Query))
				{
					// This only works for existing tables
					additionalDataRetrieved = connection.GetGeometryInfo(this.Name, dataTable.Columns.Cast<DataColumn>(),
						out newGeometrySpecialColumnIfNeeded, out geometryName, out srcSpatRef, out geometryType, out zAware);
				}
			}
			// With an explicit geometry column, only a missing source spatial reference is taken
			// from the database. Otherwise the found column is added, and shape type, Z awareness
			// and spatial reference fill only the settings that are not set, so explicit settings
			// always win.
			if (additionalDataRetrieved)
			{
				if (specialColumnsWereDefined)
				{
					if (!srcSpatRefSetting.IsSet)
					{
						srcSpatRefSetting = new Setting<ISpatRef>(srcSpatRef);
					}
				}
				else
				{
					// Add geometry column
					SpecialColumnNamesCreator creator = specialColumnNames.GetCreator();
					creator[newGeometrySpecialColumnIfNeeded] = geometryName;
					specialColumnNames = creator.Create();
					if (!shapeTypeSetting.IsSet)
					{
						shapeTypeSetting = new Setting<GeometryType>(geometryType);
					}
					if (!zAwareSetting.IsSet)
					{
						zAwareSetting = new Setting<bool>(zAware);
					}
					if (!srcSpatRefSetting.IsSet)
					{
						srcSpatRefSetting = new Setting<ISpatRef>(srcSpatRef);
					}
				}
			}

			// Filter where clause
			string fullAddWhereClause = this.GetFullFilterWhereClause(dataTable.Columns, specialColumnNames, shapeTypeSetting, zAwareSetting, srcSpatRefSetting);

			// Modify query if needed
			if (string.IsNullOrEmpty(this.Query))
			{
				if (!string.IsNullOrEmpty(fullAddWhereClause))
				{
					// Example: for table query Q and clause "x = 1" the select becomes "Q WHERE x
					// = 1"; replacing the command text drops the schema-only "1 = 2".
					tableQuery += " WHERE " + fullAddWhereClause;
				}
				adapter.SelectCommand.CommandText = tableQuery;
			}
			else
			{
				if (!string.IsNullOrEmpty(fullAddWhereClause))
				{
					throw new Exception("Cannot use additional filters when using select query.");
				}
			}

			// Create updater and initialize FeatureTable
			IFeatureTableUpdater updater = new SqlFeatureTableUpdater<TType>(dataTable, adapter, connection, parsedTable);
			// FeatureTable initialization uses the resolved special columns and settings, not the
			// loader's own properties.
			dataTable.InitializeFeatureTable(this, updater, specialColumnNames, shapeTypeSetting, null,
				shapeTypeSetting.Value, zAwareSetting.Value, false, srcSpatRefSetting.Value, destSpatRef, fwTransform, bwTransform);

			// Connection info is captured here, before the outer finally closes the connection.
			dataTable.ConnectionInfo = connection.GetConnectionInfo();

			// Load data
			dataTable.SuspendAutoValueColumns();
			try
			{
				updater.ReloadData(processInfo);
			}
			finally
			{
				dataTable.ResumeAutoValueColumns();
			}

			return dataTable;
		}
		finally
		{
			connection.CloseConnection();
		}
	}

	/// <summary>
	/// Hook for subclasses to inspect the filled schema; the base does nothing.
	/// </summary>
	protected virtual void CheckColumnDefinitions(DbDataAdapter adapter, DataTable dataTable)
	{
	}

	/// <summary>
	/// The base ignores the special columns and settings and uses the column-only overload;
	/// subclasses can override to take them into account.
	/// </summary>
	public virtual string GetFullFilterWhereClause(
		System.Data.DataColumnCollection dataColumnCollection, SpecialColumnNames specialColumnNames,
		Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting)
	{
		return GetFullFilterWhereClause(dataColumnCollection);
	}

	/// <summary>
	/// Open the WrappedDBConnection for this FeatureTableLoader
	/// </summary>
	/// <returns>An opened WrappedDBConnection</returns>
	public abstract WrappedDBConnection OpenConnection();
}
