/*
 * Supplies the "conditional read-only" choice for a column. It works like the conditional not-null
 * provider, but it reads and writes the column's ReadonlyColumnHelper. GetUserControl seeds the
 * conditional editor control with the current helper. GetColumnHelper then asks that control for
 * the result, passing this provider as the IEditHelperCreator.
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
	public class ConditionalReadonlyColumnHelperProvider : IColumnHelperProvider, IEditHelperCreator
	{
		public string Name { get { return ResLibGoStrings.Conditional_Readonly; } }

		public System.Type ColumnHelperType { get { return typeof(ConditionalReadonlyColumnHelper); } }

		public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
		{
			return true;
		}

		public IColumnHelper GetColumnHelper(DataColumn column,
			FeatureLayer featureLayer, UserControl userControl)
		{
			// Throws InvalidCastException unless userControl is the control that GetUserControl
			// returned.
			return ((ConditionalColumnHelperUserControl)userControl).GetEditHelper(this);
		}

		public IColumnHelper CreateNewEditHelper(DataColumn column)
		{
			return new ConditionalReadonlyColumnHelper(column, false);
		}

		public UserControl GetUserControl(
			DataColumn column, FeatureLayer featureLayer)
		{
			return new ConditionalColumnHelperUserControl(
				column, featureLayer, featureLayer.FeatureTable.GetColumnHelper(column)?.ReadonlyColumnHelper as ConditionalColumnHelper,
				"ColumnHelperReadOnlyHelpTopic");
		}
	}
}
