/*
 * The look-up table provider leaves the work to its panel. GetUserControl makes a
 * LookUpTableEditHelperUserControl for the column and layer, and GetColumnHelper later casts that
 * same panel back and asks it for the finished helper.
 */
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Layer;
using 
    System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
    public class LookUpTableEditHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibGoStrings.LookUpTable; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(LookUpTableEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // The cast throws for any other control. Unlike the drop-down providers, no creator is
            // passed to the panel.
            return ((LookUpTableEditHelperUserControl)userControl).GetEditHelper();
        }

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            return new LookUpTableEditHelperUserControl(column, featureLayer);
        }
    }
}
