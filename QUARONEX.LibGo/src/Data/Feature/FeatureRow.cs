/*
 * A DataRow subclass that gives rows of a FeatureTable a geometry and defers naming, keys and
 * display text to the owning table.
 */
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature
{
	public class FeatureRow : DataRow
	{
		private DGeometry geometry;

		public FeatureTable FeatureTable { get { return (FeatureTable)Table; } }

		public FeatureRow(DataRowBuilder builder) : base(builder) { }
		public DGeometry Geometry
		{
			get { return geometry; }
			// Assignment goes through the table; only SetInternalGeometry writes the field
			// directly.
			set { FeatureTable.SetFeatureGeometry(this, value); }
		}
		public void SetInternalGeometry(DGeometry geo)
		{
			geometry = geo;
		}

		public virtual string GetName()
		{
			return FeatureTable.GetFeatureName(this);
		}

		public virtual object GetFeatureKey()
		{
			return FeatureTable.GetFeatureKey(this);
		}

		public override string ToString()
		{
			return FeatureTable.GetFeatureString(this);
		}

		public bool IsValid()
		{
			// Deleted and detached rows are not live rows of the table, so they count as invalid.
			return (RowState != DataRowState.Deleted) && (RowState != DataRowState.Detached);
		}
	}
}
