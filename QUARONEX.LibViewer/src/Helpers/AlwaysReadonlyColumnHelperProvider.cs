/*
 * Supplies the "always read-only" choice for a column's read-only helper. It can be offered for
 * any column, shows only a help button as its settings control, and makes a new
 * AlwaysReadonlyColumnHelper that ignores the column, layer and control passed in.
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
	public class AlwaysReadonlyColumnHelperProvider : IColumnHelperProvider
	{
		public string Name { get { return ResLibGoStrings.Readonly; } }

		public System.Type ColumnHelperType { get { return typeof(AlwaysReadonlyColumnHelper); } }

		/// <summary>
		/// Returns true for every column and layer, so this choice is never filtered out.
		/// </summary>
		public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
		{
			return true;
		}

		public IColumnHelper GetColumnHelper(DataColumn column,
			FeatureLayer featureLayer, UserControl userControl)
		{
			return new AlwaysReadonlyColumnHelper(false);
		}

		public UserControl GetUserControl(DataColumn column,
			FeatureLayer featureLayer)
		{
			return new HelpButtonUserControl("ColumnHelperReadOnlyHelpTopic");
		}
	}
}
