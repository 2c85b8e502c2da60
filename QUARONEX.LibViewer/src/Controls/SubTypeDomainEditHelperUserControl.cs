/*
 * Shows the per-subtype domain values of one column of a feature layer. The combo box lists
 * subtype values, and choosing one fills the read-only grid with that subtype's values and display
 * names. The constructor binds the combo box and copies the helper's two display flags into the
 * checkboxes. GetEditHelper writes those checkbox states back to the helper.
 */
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Controls
{
    public partial class SubTypeDomainEditHelperUserControl : UserControl
    {
        private readonly SubtypeDomainEditHelper subtypeDomainEditHelper;

        public SubTypeDomainEditHelperUserControl()
        {
            InitializeComponent();
        }

        public SubTypeDomainEditHelperUserControl(DataColumn column, Layer.FeatureLayer featureLayer)
        {
            InitializeComponent();
            // Null when the column has no helper or its edit helper is not a
            // SubtypeDomainEditHelper; the control then only hides the display-name checkbox and
            // sets up help.
            subtypeDomainEditHelper = featureLayer.FeatureTable.GetColumnHelper(column)?.EditHelper as SubtypeDomainEditHelper;
            if (subtypeDomainEditHelper != null)
            {
                if(featureLayer.FeatureTable.GetColumnHelper(subtypeDomainEditHelper.SubtypeColumn)?.EditHelper is BaseLookUpEditHelper lookUpEditHelper)
                {
                    // Members are set before DataSource so that SelectedValue is the raw Value,
                    // the key the selection handler looks up in LookUpDictionary, while the list
                    // shows DisplayName.
                    comboBox1.ValueMember = "Value";
                    comboBox1.DisplayMember = "DisplayName";
                    comboBox1.DataSource = lookUpEditHelper.LookUp.Values.ToList();
                }
                else
                comboBox1.DataSource = subtypeDomainEditHelper.LookUpDictionary.Keys.ToList();
                dataGridView_Picklist.ReadOnly = true;
                dataGridView_Picklist.AllowUserToAddRows = false;
                dataGridView_Picklist.AllowUserToDeleteRows = false;
                checkBoxUseDisplayNames.Checked = subtypeDomainEditHelper.UseDisplayNames;
                checkBoxAddViewToDisplayName.Checked = subtypeDomainEditHelper.AddValueToDisplayName;
            }
            else
            {
                checkBoxUseDisplayNames.Visible = false;
            }
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Returns null when no subtype helper was found; otherwise it updates and returns the same
        /// helper the constructor obtained.
        /// </summary>
        public IColumnHelper GetEditHelper()
        {
            if(subtypeDomainEditHelper != null)
            {
                subtypeDomainEditHelper.UseDisplayNames = checkBoxUseDisplayNames.Checked;
                subtypeDomainEditHelper.AddValueToDisplayName = checkBoxAddViewToDisplayName.Checked;
            }
            return subtypeDomainEditHelper;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first means a subtype missing from the dictionary leaves the grid empty.
            dataGridView_Picklist.Rows.Clear();
            if (subtypeDomainEditHelper?.LookUpDictionary.TryGetValue(comboBox1.SelectedValue, out SubtypeDomainEditHelper.Domain domain) == true)
            {
                foreach (var item in domain.Values)
                {
                    dataGridView_Picklist.Rows.Add(item.Value, item.DisplayName);
                }
            }
        }

        private void checkBoxUseDisplayNames_CheckedChanged(object sender, EventArgs e)
        {
            // The value prefix only matters with display names, so it is disabled otherwise,
            // though its checked state is still written back.
            checkBoxAddViewToDisplayName.Enabled = checkBoxUseDisplayNames.Checked;
        }
    }
}
