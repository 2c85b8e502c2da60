/*
 * Holds the settings that restrict data to one working unit: an attribute filter on a named
 * column, which can be inverted to exclude that unit; a geometry filter; and locking options. All
 * are set once in the constructor.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Feature
{
	public class WorkingUnitFilter
	{
		public readonly string WorkingUnitColumnName;
		public readonly string WorkingUnit;
		public readonly bool UseWorkingUnitAttributeFilter;
		public readonly bool ExcludeWorkingUnit;

		public readonly bool UseWorkingUnitGeometryFilter;
		/// <summary>
		/// This is the only field that is not readonly, so the geometry can be replaced after
		/// construction.
		/// </summary>
		public DGeometry WorkingUnitGeometry;

		public readonly bool UseAsLockingTable;
		public readonly bool LockPerTable;

		public WorkingUnitFilter(
			string workingUnitColumnName,
			string workingUnit,
			bool useWorkingUnitAttributeFilter,
			bool excludeWorkingUnit,
			bool useWorkingUnitGeometryFilter,
            DGeometry workingUnitGeometry,
            bool useAsLockingTable,
			bool lockPerTable = false)
		{
			WorkingUnitColumnName = workingUnitColumnName;
			WorkingUnit = workingUnit;
			UseWorkingUnitAttributeFilter = useWorkingUnitAttributeFilter;
			ExcludeWorkingUnit = excludeWorkingUnit;
			UseWorkingUnitGeometryFilter = useWorkingUnitGeometryFilter;
			WorkingUnitGeometry = workingUnitGeometry;
			UseAsLockingTable = useAsLockingTable;
			// lockPerTable defaults to false when omitted.
			LockPerTable = lockPerTable;
		}
	}
}
