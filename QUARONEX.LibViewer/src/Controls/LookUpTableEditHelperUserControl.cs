/*
 * Lets the user pick a lookup table, a value column and a display-name column for one column of a
 * feature layer, and turns that choice into a LookUpTableEditHelper. The column constructor
 * restores an existing lookup helper if the column has one, and setTable refills both column lists
 * whenever a table is set. GetEditHelper reads the final state. In locked mode it only updates the
 * two display flags on the existing helper; otherwise it builds a new helper or throws.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Controls
{
    public partial class LookUpTableEditHelperUserControl : UserControl
    {
        /// <summary>
        /// Stays null until a table is restored or chosen. While null, GetEditHelper throws unless
        /// locked.
        /// </summary>
        private SharedUsageOffer<FeatureTable> lookUpTable;

        private readonly DataColumn column;
        private readonly FeatureLayer featureLayer;
        /// <summary>
        /// True only when the column's existing lookup helper is locked. It is false when the
        /// column has no lookup helper.
        /// </summary>
        private readonly bool locked;

        /// <summary>
        /// Only builds the layout; column, featureLayer and lookUpTable stay unset.
        /// </summary>
        public LookUpTableEditHelperUserControl()
        {
            InitializeComponent();
        }

        public LookUpTableEditHelperUserControl(DataColumn column, FeatureLayer featureLayer)
        {
            InitializeComponent();

            // Both lists hold DataColumn objects set by setTable, so they show each column's
            // ColumnName.
            comboBox1.DisplayMember = comboBox2.DisplayMember = "ColumnName";

            this.column = column;
            this.featureLayer = featureLayer;

            // If there is no column helper, or its edit helper is another type, the controls keep
            // their designer defaults: no table and both checkboxes checked.
            var columnHelper = featureLayer.FeatureTable.GetColumnHelper(column);

            if (columnHelper?.EditHelper is LookUpTableEditHelper editHelper)
            {
                // restore current edit helper settings
                locked = editHelper.Locked;
                // This runs before the selections below, because those selections pick from the
                // lists setTable fills.
                setTable(editHelper.LookUpTableUsage.OfferShare());

                comboBox1.SelectedItem = editHelper.ValueColumn;
                comboBox2.SelectedItem = editHelper.DisplayNameColumn;

                checkBoxUseDisplayNames.Checked = editHelper.UseDisplayNames;
                checkBoxAddViewToDisplayName.Checked = editHelper.AddValueToDisplayName;

                // Only the two checkboxes stay editable. This matches GetEditHelper, which copies
                // only their values when locked.
                comboBox1.Enabled = comboBox2.Enabled = button_SelectTable.Enabled = !locked;
            }

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        private void setTable(SharedUsageOffer<FeatureTable> table)
        {
            lookUpTable = table;
            textBoxTable.Text = lookUpTable.Resource.TableName;
            // Value columns must have exactly the edited column's DataType, so an Int32 column
            // lists only Int32 columns. Display columns must be strings. If nothing matches, the
            // list is empty and GetEditHelper throws.
            comboBox1.DataSource =
                lookUpTable.Resource.Columns.Cast<DataColumn>().Where(c => c.DataType == column.DataType).ToList();
            comboBox2.DataSource =
                lookUpTable.Resource.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(string)).ToList();
        }

        private void button_SelectTable_Click(object sender, EventArgs e)
        {
            var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(featureLayer.Main.LayerGroup,
                new FeatureLayerClassifier(), null);

            var selectDlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, null);

            if (selectDlg.ShowDialogEx() == DialogResult.OK)
            {
                // The selected object is cast to FeatureLayer, and its offer replaces the current
                // table and refills both lists.
                setTable(((FeatureLayer) selectDlg.SelectedObject).GetSharedUsageOffer());
            }
        }

        public IColumnHelper GetEditHelper()
        {
            if (locked)
            {
                var helper = featureLayer.FeatureTable.GetColumnHelper(column)?.EditHelper as LookUpTableEditHelper;
                if (helper != null)
                {
                    helper.UseDisplayNames = checkBoxUseDisplayNames.Checked;
                    helper.AddValueToDisplayName = checkBoxAddViewToDisplayName.Checked;
                }

                // This can be null if the column no longer has a lookup helper.
                return helper;
            }

            if (lookUpTable != null)
            {
                if (comboBox1.SelectedItem is DataColumn valueColumn)
                {
                    if (comboBox2.SelectedItem is DataColumn displayNameColumn)
                    {
                        return new LookUpTableEditHelper(column, lookUpTable, valueColumn, displayNameColumn, false) { UseDisplayNames = checkBoxUseDisplayNames.Checked, AddValueToDisplayName = checkBoxAddViewToDisplayName.Checked };
                    }
                }
            }

            // Reached when the table, the value column or the display column is missing.
            throw new Exception(ResLibViewerStrings.Check_your_input_);
        }

        private void checkBoxUseDisplayNames_CheckedChanged(object sender, EventArgs e)
        {
            // The combined-name option is only editable while display names are used. Its checked
            // state is kept and still passed to the helper.
            checkBoxAddViewToDisplayName.Enabled = checkBoxUseDisplayNames.Checked;
        }
    }
}
