/*
 * Four providers for drop-down editing of a column: look-up and pick-list, each plain or
 * conditional. All share one panel type, DropDownEditHelperUserControl. GetUserControl creates
 * that panel with two flags and a help topic. GetColumnHelper passes the provider itself back to
 * the panel as an IEditHelperCreator, so the panel can call CreateNewEditHelper for an empty
 * helper of the matching type. Look-up variants pass true as the first flag and pick-list variants
 * pass false; conditional variants pass true as the second flag. Every one accepts any column in
 * CanCreateNew.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibGo;
using System.Data;

namespace QUARONEX.LibViewer.Helpers
{
    public class LookUpEditHelperProvider : IColumnHelperProvider, IEditHelperCreator
    {
        public string Name
        {
            get { return ResLibGoStrings.LookUp; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(LookUpEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // The cast throws unless userControl is the DropDownEditHelperUserControl this
            // provider's GetUserControl made.
            return ((DropDownEditHelperUserControl)userControl).GetEditHelper(this);
        }

        #region IEditHelperCreator Members

        public IColumnHelper CreateNewEditHelper(DataColumn column)
        {
            // Starts with an empty map from column value to LookUpEntry, and false.
            return new LookUpEditHelper(column, new Dictionary<object, QUARONEX.LibGo.Helpers.LookUpEntry>(), false);
        }

        #endregion

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            // true, false marks look-up and not conditional.
            return new DropDownEditHelperUserControl(column, featureLayer, true, false, DropDownEditHelperUserControl.LookUpHelpTopic);
        }
    }

    public class ConditionalLookUpEditHelperProvider : IColumnHelperProvider, IEditHelperCreator
    {
        public string Name
        {
            get { return ResLibGoStrings.Conditional_Look_Up; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(ConditionalLookUpEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            // Same panel cast as the plain look-up provider; passing this makes the panel create
            // ConditionalLookUpEditHelper instances.
            return ((DropDownEditHelperUserControl)userControl).GetEditHelper(this);
        }

        #region IEditHelperCreator Members

        public IColumnHelper CreateNewEditHelper(DataColumn column)
        {
            return new ConditionalLookUpEditHelper(column, new Dictionary<object, QUARONEX.LibGo.Helpers.LookUpEntry>(), false);
        }

        #endregion

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            // Both flags are true: look-up and conditional.
            return new DropDownEditHelperUserControl(column, featureLayer, true, true, DropDownEditHelperUserControl.ConditionalLookUpHelpTopic);
        }
    }

    public class PickListEditHelperProvider : IColumnHelperProvider, IEditHelperCreator
    {
        public string Name
        {
            get { return ResLibGoStrings.PickList; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(PickListEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            return ((DropDownEditHelperUserControl)userControl).GetEditHelper(this);
        }

        #region IEditHelperCreator Members

        public IColumnHelper CreateNewEditHelper(DataColumn column)
        {
            // Unlike the look-up providers, the plain pick list starts from an empty UniqueList of
            // values rather than a dictionary.
            return new PickListEditHelper(column, new QUARONEX.LibGo.Collections.UniqueList<object>(), false);
        }

        #endregion

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            // Both flags are false: pick list and not conditional.
            return new DropDownEditHelperUserControl(column, featureLayer, false, false, DropDownEditHelperUserControl.PickListHelpTopic);
        }
    }

    public class ConditionalPickListEditHelperProvider : IColumnHelperProvider, IEditHelperCreator
    {
        public string Name
        {
            get { return ResLibGoStrings.Conditional_PickList; }
        }

        public Type ColumnHelperType
        {
            get { return typeof(ConditionalPickListEditHelper); }
        }

        public bool CanCreateNew(DataColumn column, FeatureLayer featureLayer)
        {
            return true;
        }

        public IColumnHelper GetColumnHelper(DataColumn column, FeatureLayer featureLayer, UserControl userControl)
        {
            return ((DropDownEditHelperUserControl)userControl).GetEditHelper(this);
        }

        #region IEditHelperCreator Members

        public IColumnHelper CreateNewEditHelper(DataColumn column)
        {
            // The conditional pick list starts from the same empty LookUpEntry dictionary as the
            // look-up types, not the UniqueList of the plain pick list.
            return new ConditionalPickListEditHelper(column, new Dictionary<object, QUARONEX.LibGo.Helpers.LookUpEntry>(), false);
        }

        #endregion

        public UserControl GetUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            // false, true marks pick list and conditional.
            return new DropDownEditHelperUserControl(column, featureLayer, false, true, DropDownEditHelperUserControl.ConditionalPickListHelpTopic);
        }
    }
}
