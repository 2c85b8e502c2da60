/*
 * Builds and rebuilds OleDB-backed feature table loaders on top of the shared SQL loader base. The
 * file path comes from the Data Source value in the connection string. Copies made with an
 * adjusted connection parse that path again, while copies with a new where clause or working-unit
 * filter keep the current one. Importing from XML reads the shared loader settings, then turns the
 * Data Source path into an absolute one inside the connection string before the loader is built.
 */
using System;
using System.Runtime.Versioning;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.OleDb
{
	[SupportedOSPlatform("Windows7.0")]
	public sealed class OleDBFeatureTableLoader : SqlFeatureTableLoader
	{
		/// <summary>
		/// Returns the trimmed text between the first '=' after "Data Source" (matched
		/// case-insensitively) and the next ';', or null if either marker is missing; for
		/// "Provider=X;Data Source = C:\a.mdb;" the result is "C:\a.mdb".
		/// </summary>
		public static string ExtractFilePath(string connection)
		{
			int pos = connection.IndexOf("Data Source", StringComparison.InvariantCultureIgnoreCase);

			if (pos >= 0)
			{
				pos = connection.IndexOf('=', pos);
				if (pos >= 0)
				{
					int semicolonPos = connection.IndexOf(';', pos);
					if (semicolonPos == -1)
					{
						// With no following ';' the value runs to the end of the string.
						semicolonPos = connection.Length;
					}

					return connection.Substring(pos + 1, semicolonPos - pos - 1).Trim();
				}
			}
			return null;
		}

		/// <summary>
		/// The base constructor receives null in the slot between the where clause and the
		/// working-unit filter.
		/// </summary>
		public OleDBFeatureTableLoader(string connection, string filePath, string name,
				string query, SpecialColumnNames specialColumnNames, string filterWhereClause,
				WorkingUnitFilter workingUnitFilter,
				Setting<GeometryType> shapeType, Setting<bool> zAware,
				Setting<ISpatRef> srcSpatRef,
				OverrideColumnProperty[] overrideColumnProperties)
			: base(connection, filePath, name, query, specialColumnNames,
				filterWhereClause, null, workingUnitFilter, shapeType, zAware, srcSpatRef,
				overrideColumnProperties)
		{ }

		public override WrappedDBConnection OpenConnection()
		{
			return new WrappedOleDBConnection(Connection);
		}

		public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
		{
			// The file path is parsed again from the new connection so that path and connection
			// stay consistent.
			return new OleDBFeatureTableLoader(adjustedConnection, ExtractFilePath(adjustedConnection),
				Name, Query, SpecialColumnNames, FilterWhereClause,
				WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
		}

		public override FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause)
		{
			return new OleDBFeatureTableLoader(Connection, FilePath, Name, Query, SpecialColumnNames,
				newFilterWhereClause, WorkingUnitFilter,
				ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
		}

		public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
		{
			return new OleDBFeatureTableLoader(Connection, FilePath, Name, Query, SpecialColumnNames,
				FilterWhereClause, newWorkingUnitFilter, ShapeTypeSetting, ZAwareSetting,
				SrcSpatRefSetting, OverrideColumnProperties);
		}

		public static new OleDBFeatureTableLoader ImportFromXml(ExportImportSettings importSettings,
				XmlNode xmlNode, ImportErrorLogger errorLogger)
		{
			string connection, name, query, filterWhereClause;
			SpecialColumnNames specialColumnNames;
			WorkingUnitFilter workingUnitFilter;
			Setting<GeometryType> shapeTypeSetting;
			Setting<bool> zAwareSetting;
			Setting<ISpatRef> srcSpatRefSetting;
			OverrideColumnProperty[] overrideColumnProperties;

			// The discarded out value is the base slot that the constructor always fills with
			// null.
			ImportInfoFromXml(importSettings, xmlNode, errorLogger, out connection,
				out name, out query, out specialColumnNames, out filterWhereClause, out _,
				out workingUnitFilter, out shapeTypeSetting, out zAwareSetting, out srcSpatRefSetting,
				out overrideColumnProperties);

			string filePath = ExtractFilePath(connection);

			string absoluteFilePath = null;
			if (filePath != null)
			{
				// The path from the Data Source is resolved through the import settings and
				// written back into the connection text, so the loader opens the absolute path;
				// with no Data Source the connection is kept unchanged and the file path stays
				// null.
				absoluteFilePath = importSettings.GetAbsolutePath(filePath, true);
				connection = connection.Replace(filePath, absoluteFilePath);
			}

			return new OleDBFeatureTableLoader(connection, absoluteFilePath, name, query,
				specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting,
				zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
		}
	}
}
