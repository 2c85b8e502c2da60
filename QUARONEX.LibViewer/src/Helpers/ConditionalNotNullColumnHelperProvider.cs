/*
 * Supplies the "conditional not null" choice for a column. GetUserControl builds a
 * ConditionalColumnHelperUserControl and passes it the column's current not-null helper when that
 * helper is conditional. GetColumnHelper later takes the helper back from that same control,
 * handing over this provider as the IEditHelperCreator.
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
	public class ConditionalNotNullColumnHelperProvider : IColumnHelperProvider, IEditHelperCreator
	{
		public string Name { get { return ResLibGoStrings.Conditional_Not_Null; } }

		public System.Type ColumnHelperType { get { return typeof(ConditionalNotNullColumnHelper); } }

		public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
		{
			return true;
		}

		public IColumnHelper GetColumnHelper(DataColumn column,
			FeatureLayer featureLayer, UserControl userControl)
		{
			// Precondition: userControl must be the ConditionalColumnHelperUserControl from
			// GetUserControl, or the cast throws InvalidCastException.
			return ((ConditionalColumnHelperUserControl)userControl).GetEditHelper(this);
		}

		public IColumnHelper CreateNewEditHelper(DataColumn column)
		{
			return new ConditionalNotNullColumnHelper(column, false);
		}

		public UserControl GetUserControl(
			DataColumn column, FeatureLayer featureLayer)
		{
			return new ConditionalColumnHelperUserControl(
				column, featureLayer, featureLayer.FeatureTable.GetColumnHelper(column)?.NotNullColumnHelper as ConditionalColumnHelper,
				"ColumnHelperNotNullHelpTopic");
		}
	}
}
