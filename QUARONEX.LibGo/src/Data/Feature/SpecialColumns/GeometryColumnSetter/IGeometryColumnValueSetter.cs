/*
 * Writes a new geometry into the columns of a feature row and tells which column indices it uses.
 */
using QUARONEX.LibGo.Vector;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter {

	public interface IGeometryColumnValueSetter {
		bool IsColumnUsed(int columnIdx);
		void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry);
	}

}
