/*
 * Lets users pick the unconditional not-null rule for a column. The rule's helper is created
 * without reading the passed user control, whose only content is a help button.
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
	/// <summary>
	/// Offers the unconditional not-null rule for any column, with only a help button as its
	/// settings control.
	/// </summary>
	public class AlwaysNotNullColumnHelperProvider : IColumnHelperProvider
	{
		public string Name { get { return ResLibGoStrings.NotNull; } }

		public System.Type ColumnHelperType { get { return typeof(AlwaysNotNullColumnHelper); } }

		public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
		{
			// No column or layer check applies, so every column can take this rule.
			return true;
		}

		public IColumnHelper GetColumnHelper(DataColumn column,
			FeatureLayer featureLayer, UserControl userControl)
		{
			return new AlwaysNotNullColumnHelper(column, false);
		}

		public UserControl GetUserControl(DataColumn column,
			FeatureLayer featureLayer)
		{
			// The conditional not-null provider uses the same help topic key, so both rules show
			// the same help.
			return new HelpButtonUserControl("ColumnHelperNotNullHelpTopic");
		}
	}
}
