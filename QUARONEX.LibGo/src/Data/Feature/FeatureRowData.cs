/*
 * Pairs a geometry with an array of field values; the constructor stores both references as
 * passed.
 */
using QUARONEX.LibGo.Vector;


namespace QUARONEX.LibGo.Data.Feature
{
	public class FeatureRowData
	{
		public readonly DGeometry Geometry;
		public readonly object[] FieldVals;
		public FeatureRowData(DGeometry geo, object[] fieldVals)
		{
			Geometry = geo;
			FieldVals = fieldVals;
		}
	}
}
