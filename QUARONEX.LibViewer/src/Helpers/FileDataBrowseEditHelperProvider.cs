/*
 * Offers file browsing only for columns whose type is byte[]. The provider has no settings panel
 * and builds a new helper with false on each request.
 */
using System;
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
	public class FileDataBrowseEditHelperProvider : IColumnHelperProvider
	{
		public string Name
		{
			get { return ResLibGoStrings.FileBrowse; }
		}

		public Type ColumnHelperType
		{
			get { return typeof(FileDataBrowseEditHelper); }
		}

		public bool CanCreateNew(System.Data.DataColumn column, FeatureLayer featureLayer)
		{
			return column.DataType == typeof(byte[]);
		}

		public IColumnHelper GetColumnHelper(System.Data.DataColumn column, FeatureLayer featureLayer, UserControl userControl)
		{
			// The panel argument is not read, which matches GetUserControl returning null.
			return new FileDataBrowseEditHelper(false);
		}

		public UserControl GetUserControl(System.Data.DataColumn column, FeatureLayer featureLayer)
		{
			return null;
		}
	}
}
