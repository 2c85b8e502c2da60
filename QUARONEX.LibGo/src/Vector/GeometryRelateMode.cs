/*
 * Three-way choice of None, Any or All for applying a geometry relation.
 */
namespace QUARONEX.LibGo.Vector
{
	public enum GeometryRelateMode
	{
		None,
		Any,
		All
	}
}
