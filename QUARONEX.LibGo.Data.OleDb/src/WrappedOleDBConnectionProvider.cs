/*
 * Plugs OleDB into the shared connection-provider mechanism, with a default priority of 800. It
 * handles only connection strings carrying the "OleDB:" marker, both when opening connections and
 * when creating feature table loaders, and returns null for anything else. It also lists the
 * Access file extensions and delegates completion of partial connection strings to
 * OleDbConnectionHelpers.
 */
using System;
using System.Runtime.Versioning;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.OleDb
{
	[SupportedOSPlatform("Windows7.0")]
	public class WrappedOleDBConnectionProvider : WrappedDBConnectionProvider
	{
		public WrappedOleDBConnectionProvider(int priority = 800)
			: base(priority)
		{ }

		public override WrappedDBConnection OpenConnection(string connectionStr)
		{
			if (connectionStr.StartsWith("OleDB:", StringComparison.InvariantCultureIgnoreCase))
			{
				return new WrappedOleDBConnection(connectionStr);
			}
			return null;
		}

		public override FeatureTableLoader CreateLoader(string connection, string name, string query,
			SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry,
			WorkingUnitFilter workingUnitFilter,
			Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
			Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
		{
			if (connection.StartsWith("OleDB:", StringComparison.InvariantCultureIgnoreCase))
			{
				// The loader's file path is parsed from the Data Source value, and the
				// filterGeometry argument is not passed on to the loader.
				return new OleDBFeatureTableLoader(connection, OleDBFeatureTableLoader.ExtractFilePath(connection), name, query,
						specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting, zAwareSetting,
						srcSpatRefSetting, overrideColumnProperties);
			}
			return null;
		}

		public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
		{
			// Only the Access extensions are listed, although TryGetFullConnectionString also
			// accepts existing .xls paths.
			extensions.Add(new KnownFileExtension(".mdb", "Access Database", false));
			extensions.Add(new KnownFileExtension(".accdb", "Access Database", false));
		}

		public override bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
		{
			return OleDbConnectionHelpers.TryGetFullConnectionString(partialConnectionString, out fullConnectionString);
		}
	}
}
