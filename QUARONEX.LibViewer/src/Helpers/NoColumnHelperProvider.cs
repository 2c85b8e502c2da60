/*
 * Represents the "none" choice among column helper providers. It is always selectable, shows no
 * panel, returns no helper type and returns a null helper.
 */
using System;
using System.Data;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class NoColumnHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibViewerStrings.None_f; }
        }

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            return null;
        }

        public Type ColumnHelperType
        {
            // Unlike the other providers, this gives null instead of a helper type.
            get { return null; }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            return null;
        }
    }
}
