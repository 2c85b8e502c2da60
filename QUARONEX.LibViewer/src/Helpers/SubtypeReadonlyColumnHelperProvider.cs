/*
 * Supplies the "subtype read-only" choice for a column. It cannot make a new helper; it edits the
 * column's existing read-only helper in a SubTypeConditionColumnHelperUserControl, and
 * GetColumnHelper returns that same helper object.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;
using System.Data;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers
{
	public class SubtypeReadonlyColumnHelperProvider : IColumnHelperProvider
	{
		public string Name { get { return ResLibGoStrings.Subtype_Readonly; } }

		public System.Type ColumnHelperType { get { return typeof(SubtypeReadonlyColumnHelper); } }

		public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
		{
			// Returns false for every column, so a subtype helper is never created here.
			return false;
		}

		public IColumnHelper GetColumnHelper(DataColumn column,
			FeatureLayer featureLayer, UserControl userControl)
		{
			// Ignores userControl and returns the current read-only helper of any kind, or null
			// when the column has none.
			return featureLayer.FeatureTable.GetColumnHelper(column)?.ReadonlyColumnHelper;
		}

		public UserControl GetUserControl(DataColumn column,
			FeatureLayer featureLayer)
		{
			return new SubTypeConditionColumnHelperUserControl(
				column, featureLayer, featureLayer.FeatureTable.GetColumnHelper(column)?.ReadonlyColumnHelper as SubtypeConditionColumnHelper);
		}
	}
}
