/*
 * Edits a look-up list for one column of a feature layer, together with its hidden, read-only and
 * not-null condition expressions. The constructor builds a three-column DataTable of value,
 * display name and condition, and binds it to the grid. It fills the table from the layer's
 * existing ConditionalLookUpColumnInfo or, when there is none, from the column's non-null values
 * found in the layer's rows. Condition cells and the three text boxes are edited through
 * GenericFieldCalculatorExpressionHelper.GetUserExpression. OK commits pending grid edits, turns
 * the table rows into a dictionary keyed by value, builds a new ConditionalLookUpColumnInfo, tests
 * it against the layer and then stores it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.ColumnInfos;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Form to edit the LookUp entires of the ColumnInfos.
    /// </summary>
    public partial class ConditionalLookUpColumnInfoForm : Form, ColumnInfoForm.IUseDisplayNamesOptionForm
    {
        private readonly DataColumn column;
        private readonly FeatureLayer featureLayer;
        /// <summary>
        /// Null when the layer has no column info for this column or it is not a
        /// ConditionalLookUpColumnInfo; that case selects the constructor branch that lists the
        /// column's values.
        /// </summary>
        private readonly ConditionalLookUpColumnInfo editedLookUpColumnInfo;

        public ConditionalLookUpColumnInfoForm(DataColumn column, FeatureLayer featureLayer)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.column = column;
            this.featureLayer = featureLayer;
            this.editedLookUpColumnInfo = featureLayer.GetColumnInfo(column) as ConditionalLookUpColumnInfo;

            DataTable dt = new DataTable();

            //Add a unique column "Value", with corresponding datatype
            DataColumn dc1 = dt.Columns.Add(ResLibGoStrings.Value, column.DataType);
            // Typed like the edited column so entries hold the column's own values; the unique and
            // non-null rules here and on the name column make the table refuse a value or name
            // entered twice or left empty.
            dc1.Unique = true;
            dc1.AllowDBNull = false;

            //Add a unique column "Name" for the Value, string type
            DataColumn dc2 = dt.Columns.Add(ResLibViewerStrings.Name, typeof(string));
            dc2.Unique = true;
            dc2.AllowDBNull = false;

            // Add a column for Condition
            dt.Columns.Add(ResLibViewerStrings.Condition, typeof(string));

            // The feature layer has its column info;
            if (this.editedLookUpColumnInfo != null)
            {
                // copy these values, if the users cancels these will be discarded
                checkBoxUseDisplayNames.Checked = this.editedLookUpColumnInfo.UseDisplayNames;

                // Rows are copied from the stored dictionary, so grid edits change only this table
                // until OK builds a new info.
                foreach (LookUpEntry entry in this.editedLookUpColumnInfo.LookUpDictionary.Values)
                    dt.Rows.Add(entry.Value, entry.DisplayName, entry.Condition);

                // An info from source is shown read-only with no new-row line, which matches the
                // OK path that ignores grid content for such an info.
                dataGridView_Picklist.ReadOnly = this.editedLookUpColumnInfo.FromSource;
                dataGridView_Picklist.AllowUserToAddRows = !this.editedLookUpColumnInfo.FromSource;

                this.textBoxHiddenCondition.Text = this.editedLookUpColumnInfo.HiddenCondition;
                this.textBoxNotNullCondition.Text = this.editedLookUpColumnInfo.NotNullCondition;
                this.textBoxReadOnlyCondition.Text = this.editedLookUpColumnInfo.ReadOnlyCondition;
            }
            // Create new column info with all distinct values
            else
            {
                UniqueList<object> allValues = new UniqueList<object>();
                foreach (FeatureRow row in featureLayer)
                {
                    // Nulls are skipped because the Value column does not allow DBNull.
                    if (!row.IsNull(column))
                        allValues.Add(row[column]);
                }

                foreach (object val in allValues)
                {
                    // DateTime values get a culture-independent name with up to seven fraction
                    // digits and trailing zero digits dropped; any other value uses its
                    // invariant-culture string.
                    string name = val is DateTime
                        ? ((DateTime)val).ToString("MM/dd/yyyy HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)
                        : Convert.ToString(val, CultureInfo.InvariantCulture);
                    // Every generated entry starts with no condition (DBNull).
                    dt.Rows.Add(val, name, null);
                }
            }

            dataGridView_Picklist.DataSource = dt.DefaultView;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // The feature layer has its column info from source, just advance to close
            if (this.editedLookUpColumnInfo != null && this.editedLookUpColumnInfo.FromSource)
            {
                // For an info from source, only the display-name option is taken from the dialog;
                // the existing info object is changed in place and set on the layer again.
                this.editedLookUpColumnInfo.UseDisplayNames = checkBoxUseDisplayNames.Checked;
                featureLayer.SetColumnInfo(this.editedLookUpColumnInfo);
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }

            // If the grid cannot commit the cell being edited, OK does nothing and the dialog
            // stays open.
            if (dataGridView_Picklist.EndEdit())
            {
                try
                {
                    // Commits the current row into the bound DataView so the loop below also sees
                    // the last edited row.
                    this.BindingContext[dataGridView_Picklist.DataSource].EndCurrentEdit();

                    // Get the picklist from grid view	
                    Dictionary<object, LookUpEntry> lookUpDict = new Dictionary<object, LookUpEntry>();
                    // Column 0 is the value key, column 1 the name and column 2 the condition; an
                    // empty condition cell is DBNull and becomes null through the as cast.
                    foreach (DataRowView rv in (DataView)dataGridView_Picklist.DataSource)
                        lookUpDict.Add(rv[0], new LookUpEntry(rv[0], rv[1].ToString(), rv[2] as string));

                    bool useDisplayNames = checkBoxUseDisplayNames.Checked;

                    ConditionalLookUpColumnInfo lookUp = new ConditionalLookUpColumnInfo(column.ColumnName,
                                                                            lookUpDict,
                                                                            useDisplayNames,
                                                                            textBoxHiddenCondition.Text,
                                                                            textBoxReadOnlyCondition.Text,
                                                                            textBoxNotNullCondition.Text,
                                                                            false);

                    // The test runs before SetColumnInfo, so if it throws, the layer keeps its old
                    // info; the exception is logged and the dialog stays open.
                    lookUp.TestExpression(featureLayer);


                    featureLayer.SetColumnInfo(lookUp);

                    DialogResult = DialogResult.OK;
                    Close();
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
            }
        }

        private void button_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #region DataGridView Event Handlers

        private void dataGridView_Picklist_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The failing edit is cancelled so the cell returns to its previous value, then the
            // exception text is shown to the user.
            dataGridView_Picklist.CancelEdit();
            MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error);
        }

        private void dataGridView_Picklist_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only the third, condition column opens the expression helper; RowIndex -1 is the
            // header row and is ignored.
            if (e.ColumnIndex == 2 && e.RowIndex > -1)
            {
                this.dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value =
                    GenericFieldCalculatorExpressionHelper.GetUserExpression(
                        this.dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string,
                        this.featureLayer,
                        true);

                // Makes the cell show the value just written while it is still in edit mode.
                this.dataGridView_Picklist.RefreshEdit();
            }
        }

        #endregion

        private void buttonSetHiddenCondition_Click(object sender, EventArgs e)
        {
            // Each condition box follows the same pattern: its text is passed to the helper and
            // the returned string replaces it.
            this.textBoxHiddenCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxHiddenCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }

        private void buttonSetNotNullCondition_Click(object sender, EventArgs e)
        {
            this.textBoxNotNullCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxNotNullCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }

        private void buttonSetReadOnlyCondition_Click(object sender, EventArgs e)
        {
            this.textBoxReadOnlyCondition.Text =
                GenericFieldCalculatorExpressionHelper.GetUserExpression(this.textBoxReadOnlyCondition.Text,
                                                                         this.featureLayer,
                                                                         true);
        }

        #region IUseDisplayNamesOptionForm Members

        /// <summary>
        /// Sets the use display names.
        /// </summary>
        /// <param name="useDisplayNames">if set to <c>true</c> the display names are used.</param>
        public void SetUseDisplayNames(bool useDisplayNames)
        {
            checkBoxUseDisplayNames.Checked = useDisplayNames;
        }
        #endregion
    }
}
