/*
 * Two providers for string columns. One offers browsing for a file. The other offers
 * browse-and-copy, and is available only when the layer's table was created with a file path.
 * Neither reads the panel in GetColumnHelper; their panel is only a help button.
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
	public class FileNameBrowseEditHelperProvider : IColumnHelperProvider
	{
		public string Name
		{
			get { return ResLibGoStrings.FileBrowse; }
		}

		public Type ColumnHelperType
		{
			get { return typeof(FileNameBrowseEditHelper); }
		}

		public bool CanCreateNew(System.Data.DataColumn column, FeatureLayer featureLayer)
		{
			// Only columns whose DataType is exactly string qualify; any other type returns false.
			return column.DataType == typeof(string);
		}

		public IColumnHelper GetColumnHelper(System.Data.DataColumn column, FeatureLayer featureLayer, UserControl userControl)
		{
			return new FileNameBrowseEditHelper(false);
		}

		public UserControl GetUserControl(System.Data.DataColumn column, FeatureLayer featureLayer)
		{
			return new HelpButtonUserControl("ColumnHelperFileBrowseHelpTopic");
		}
	}

    public class CopyFileEditHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibGoStrings.BrowseAndCopyToLayer; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(CopyFileEditHelper); }
        }

        public bool CanCreateNew(System.Data.DataColumn column, FeatureLayer featureLayer)
        {
            // Both tests must hold: a string column, and a table whose CreationInfo.FilePath is
            // not null. Layers without that path never get this option.
            return column.DataType == typeof(string) && featureLayer.FeatureTable.CreationInfo.FilePath != null;
        }

        public IColumnHelper GetColumnHelper(System.Data.DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // Like the browse provider, this builds a new helper with false and does not read the
            // panel.
            return new CopyFileEditHelper(false);
        }

        public UserControl GetUserControl(System.Data.DataColumn column, FeatureLayer featureLayer)
        {
            return new HelpButtonUserControl("ColumnHelperCopyFileHelpTopic");
        }
    }
}
