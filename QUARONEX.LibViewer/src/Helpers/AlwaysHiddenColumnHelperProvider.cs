/*
 * Offers three ways to hide a feature-layer column: always, by condition, or by subtype. Callers
 * check CanCreateNew to see whether an option can be chosen for a new setup, call GetUserControl
 * for its settings panel, and then pass that same panel into GetColumnHelper, which builds or
 * fetches the helper. The conditional and subtype providers read the helper already set on the
 * column through featureLayer.FeatureTable.GetColumnHelper, so existing settings fill their
 * panels.
 */
using System;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibGo;
using System.Windows.Forms;
using System.Data;

namespace QUARONEX.LibViewer.Helpers
{
    public class AlwaysHiddenColumnHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibGoStrings.Hidden; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(AlwaysHiddenColumnHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // The userControl argument is not used, so every call builds a fresh helper with
            // false, whatever the column or layer.
            return new AlwaysHiddenColumnHelper(false);
        }

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            return new HelpButtonUserControl("ColumnHelperHiddenHelpTopic");
        }
    }

    public class ConditionalHiddenColumnHelperProvider : IColumnHelperProvider, IEditHelperCreator
    {
        public string Name
        {
            get { return ResLibGoStrings.Conditional_Hidden; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(ConditionalHiddenColumnHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // Works only when userControl is the ConditionalColumnHelperUserControl made by
            // GetUserControl; any other control makes the cast throw. The panel gets this provider
            // as its IEditHelperCreator, so it can call CreateNewEditHelper below.
            return ((ConditionalColumnHelperUserControl)userControl).GetEditHelper(this);
        }

        #region IEditHelperCreator Members

        public IColumnHelper CreateNewEditHelper(DataColumn column)
        {
            return new ConditionalHiddenColumnHelper(column, false);
        }

        #endregion

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            // The ?. and "as" yield null when the column has no helper or its hidden helper is not
            // a ConditionalColumnHelper, and the panel then starts from null.
            return new ConditionalColumnHelperUserControl(column, featureLayer, featureLayer.FeatureTable.GetColumnHelper(column)?.HiddenColumnHelper as ConditionalColumnHelper, "ColumnHelperHiddenHelpTopic");
        }
    }

    public class SubtypeHiddenColumnHelperProvider : IColumnHelperProvider
    {
        public string Name
        {
            get { return ResLibGoStrings.SubType_Hidden; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(SubtypeHiddenColumnHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            // False means this option cannot be chosen for a new hidden rule; it only surfaces a
            // subtype helper the column already has.
            return false;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // Returns the column's current hidden helper unchanged, ignoring the panel, or null
            // when the column has no helper.
            return featureLayer.FeatureTable.GetColumnHelper(column)?.HiddenColumnHelper;
        }

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            return new SubTypeConditionColumnHelperUserControl(column, featureLayer, featureLayer.FeatureTable.GetColumnHelper(column)?.HiddenColumnHelper as SubtypeConditionColumnHelper);
        }
    }
}
