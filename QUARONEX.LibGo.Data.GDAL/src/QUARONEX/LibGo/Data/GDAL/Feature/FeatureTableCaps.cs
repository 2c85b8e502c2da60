/*
 * Holds five read-only flags for which edits a feature table allows. They are set either all at
 * once from a single editable flag or one by one from separate capability values.
 */
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
	public class FeatureTableCaps
	{
		public readonly bool AddFeature;
		public readonly bool DeleteFeature;
		public readonly bool EditFeature;
		public readonly bool AddField;
		public readonly bool DeleteField;

		public FeatureTableCaps(bool editable)
		{
			this.AddFeature = editable;
			this.DeleteFeature = editable;
			this.EditFeature = editable;
			this.AddField = editable;
			this.DeleteField = editable;
		}

		/// <summary>
		/// AddFeature comes from sequentialWrite and EditFeature from updateFeature. The other
		/// three flags take the argument of the matching name.
		/// </summary>
		public FeatureTableCaps(bool sequentialWrite, bool deleteFeature, bool updateFeature, bool createField, bool deleteField)
		{
			this.AddFeature = sequentialWrite;
			this.DeleteFeature = deleteFeature;
			this.EditFeature = updateFeature;
			this.AddField = createField;
			this.DeleteField = deleteField;
		}
	}
}
