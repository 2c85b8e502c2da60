/*
 * Builds a geometry, which may be null, from the column values of a feature row, between source
 * and target spatial references with an optional transform, and tells which column indices it
 * reads.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter {

	public interface IColumnToGeometryConverter {
		bool ColumnUsed(int columnIdx);

		DGeometry? GetGeometryFromColumn(FeatureRow feature, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, ICoordTransform? transform);
	}

}
