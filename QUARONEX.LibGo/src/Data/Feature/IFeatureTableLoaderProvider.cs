/*
 * A pluggable source of feature table loaders with an int priority: it registers the file
 * extensions it reads, may expand a partial connection string, and may give a table info source or
 * build a loader, both of which can come back null.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature {

	public interface IFeatureTableLoaderProvider {
		int Priority {
			get;
		}

		void AddSupportedFileExtensions(KnownFileExtensions extensions);

		bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString);

		IFeatureTableInfoSource? GetFeatureTableInfoSource(string connection);

		/// <summary>
		/// The connection, name, query, unit filter and the three settings are required, while
		/// special column names, the filter clause, the filter geometry and the column overrides
		/// may be null.
		/// </summary>
		FeatureTableLoader? CreateLoader(string connection, string name, string query, SpecialColumnNames? specialColumnNames, string? filterWhereClause, DGeometry? filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[]? overrideColumnProperties);
	}

}
