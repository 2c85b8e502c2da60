/*
 * Handles subtype domains. The option cannot be picked for a new setup, but the provider still
 * makes a SubTypeDomainEditHelperUserControl for the column and layer and takes the finished
 * helper from that panel.
 */
using System;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Controls;
using System.Windows.Forms;
using System.Data;
using QUARONEX.LibGo;

namespace QUARONEX.LibViewer.Helpers
{
    public class SubTypeDomainEditHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibGoStrings.SubType_Domain; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(SubtypeDomainEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            // Always false, so this option is not offered for new setups.
            return false;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // The cast throws unless the panel is the one GetUserControl made for this provider.
            return ((SubTypeDomainEditHelperUserControl)userControl).GetEditHelper();
        }

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            return new SubTypeDomainEditHelperUserControl(column, featureLayer);
        }
    }
}
