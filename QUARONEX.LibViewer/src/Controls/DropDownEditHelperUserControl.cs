/*
 * Edits the pick list of one data column of a feature layer and turns it back into a column edit
 * helper. The column-binding constructor fills the grid from the column's current DropDownHelper
 * and, when there is none or it asks for existing values, from distinct non-null values found in
 * the layer's rows. The user then edits rows through the grid, the move, delete and paste buttons
 * and the option checkboxes. GetEditHelper reads the grid and checkboxes to build a new helper,
 * or, for a locked helper, only writes the checkbox flags back.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers.Expressions;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Controls
{
    public partial class DropDownEditHelperUserControl : UserControl
    {

        /// <summary>
        /// Only builds the designer layout; column and featureLayer stay null, so GetEditHelper and
        /// the condition editor need the other constructor.
        /// </summary>
        public DropDownEditHelperUserControl()
        {
            InitializeComponent();
        }
        private readonly FeatureLayer featureLayer;
        private readonly DataColumn column;
        /// <summary>
        /// Copied from the existing helper; when true the grid is read-only and GetEditHelper
        /// changes only the flags of that helper instead of building a new one.
        /// </summary>
        private readonly bool locked;

        public DropDownEditHelperUserControl(DataColumn column, FeatureLayer featureLayer, bool showDescriptionColumn, bool showConditionColumn, string helpTopic)
        {
            InitializeComponent();
            this.column = column;
            this.featureLayer = featureLayer;
            // The cast yields null when the column has no edit helper or one of another type;
            // locked then stays false and only layer values fill the grid.
            DropDownHelper helper = featureLayer.FeatureTable.GetColumnHelper(this.column).EditHelper as DropDownHelper;
            locked = helper?.Locked ?? false;
            UniqueList<object> usedValues = new UniqueList<object>();
            if (helper != null)
            {
                // DBNull entries are left out so the grid shows no empty value row.
                var entries = helper.GetEntries(null, null, false).Values.Where(v => v.Value is not DBNull).ToList();
                foreach (LookUpEntry entry in entries)
                {
                    // Remembered so the layer scan below does not list the helper's own values a
                    // second time.
                    usedValues.Add(entry.Value);
                    dataGridView_Picklist.Rows.Add(new object[] { entry.Value, entry.DisplayName, entry.Condition });
                }
                dataGridView_Picklist.ReadOnly = locked;
                dataGridView_Picklist.AllowUserToAddRows = !locked;
                dataGridView_Picklist.AllowUserToDeleteRows = !locked;
                checkBoxExclusive.Enabled = !locked;
                buttonPaste.Enabled = !locked;
                // Display-name flags count only for helpers with display names, the exclusive and
                // add-existing flags only for those without, and add-existing also needs exclusive
                // off, the same rules GetEditHelper applies.
                checkBoxUseDisplayNames.Checked = helper.HasDisplayNames && helper.UseDisplayNames;
                checkBoxAddViewToDisplayName.Checked = helper.HasDisplayNames && helper.AddValueToDisplayName;
                checkBoxExclusive.Checked = !helper.HasDisplayNames && helper.Exclusive;
                checkBoxAddExistingValues.Checked = !helper.HasDisplayNames && !helper.Exclusive && helper.AddExistingValues;
            }
            // Runs when there is no helper, or for a plain list that asks for existing values.
            if (helper == null || (!helper.HasDisplayNames && helper.AddExistingValues))
            {
                UniqueList<object> newValues = new UniqueList<object>();
                foreach (FeatureRow row in featureLayer)
                {
                    object value = row[this.column];
                    if (value != DBNull.Value && !usedValues.Contains(value))
                    {
                        newValues.Add(value);
                    }
                }
                foreach (object value in newValues)
                {
                    // The name column gets the value as invariant-culture text, so 2.5 shows as
                    // "2.5" on any system, and no condition.
                    dataGridView_Picklist.Rows.Add(new object[] { value, Convert.ToString(value, CultureInfo.InvariantCulture), null });
                }
            }

            // Index 1 is the name column and 2 the condition column, by the designer's order;
            // these Visible states later decide which rows need a name and which flags
            // GetEditHelper writes.
            dataGridView_Picklist.Columns[1].Visible = showDescriptionColumn;
            dataGridView_Picklist.Columns[2].Visible = showConditionColumn;
            checkBoxUseDisplayNames.Visible = showDescriptionColumn;
            checkBoxAddViewToDisplayName.Visible = showDescriptionColumn;
            checkBoxExclusive.Visible = !showDescriptionColumn;
            checkBoxAddExistingValues.Visible = !showDescriptionColumn;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
        }

        /// <summary>
        /// Locked: returns the existing helper, possibly null, after writing only the flags whose
        /// checkboxes are visible. Otherwise commits the pending edit, builds a fresh helper from
        /// the provider, adds one lookup entry per grid row in grid order, calls TestSettings with
        /// the layer, then sets the flags; any bad row aborts with an exception.
        /// </summary>
        public IColumnHelper GetEditHelper(QUARONEX.LibViewer.Helpers.IEditHelperCreator lookUpEditHelperProvider)
        {
            if (locked)
            {
                DropDownHelper helper = featureLayer.FeatureTable.GetColumnHelper(column).EditHelper as DropDownHelper;
                if (helper != null)
                {
                    if (checkBoxUseDisplayNames.Visible)
                    {
                        helper.UseDisplayNames = checkBoxUseDisplayNames.Checked;
                    }
                    if (checkBoxAddViewToDisplayName.Visible)
                    {
                        helper.AddValueToDisplayName = checkBoxAddViewToDisplayName.Checked;
                    }
                    if (checkBoxExclusive.Visible)
                    {
                        helper.Exclusive = checkBoxExclusive.Checked;
                    }
                    if (checkBoxAddExistingValues.Visible)
                    {
                        helper.AddExistingValues = !checkBoxExclusive.Checked && checkBoxAddExistingValues.Checked;
                    }
                }
                return helper;
            }
            else
            {
                // EndEdit fails when the current cell's value cannot be committed; the exception
                // tells the caller nothing was built.
                if (!dataGridView_Picklist.EndEdit())
                {
                    throw new InvalidDataException();
                }

                // The cast throws if the provider returns a helper that is not a
                // BaseLookUpEditHelper.
                BaseLookUpEditHelper helper = (BaseLookUpEditHelper)lookUpEditHelperProvider.CreateNewEditHelper(column);
                Dictionary<object, LookUpEntry> lookUp = helper.LookUp;
                foreach (DataGridViewRow row in dataGridView_Picklist.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        // A value is always required; a name only when the name column is shown.
                        if (row.Cells[0].Value == null || (dataGridView_Picklist.Columns[1].Visible && row.Cells[1].Value == null))
                        {
                            throw new NoNullAllowedException();
                        }
                        // Converts the cell to the column type, e.g. "7" to 7 for an Int32 column;
                        // text that cannot convert throws to the caller. Duplicates are checked
                        // after conversion, so "07" and "7" collide in an Int32 column.
                        object key = Convert.ChangeType(row.Cells[0].Value, column.DataType);
                        if (lookUp.ContainsKey(key))
                        {
                            throw new Exception(string.Format(ResLibViewerStrings._0__is_already_used_, key));
                        }
                        // DataColumn.MaxLength is -1 when unlimited, so the length check runs only
                        // for a set limit.
                        if (key is string skey && column.MaxLength > 0 && skey.Length > column.MaxLength)
                        {
                            throw new Exception(string.Format(ResLibViewerStrings.Value__0__too_long_, skey));
                        }
                        // Without the name column the key's text doubles as its display name.
                        string displayName = dataGridView_Picklist.Columns[1].Visible ? (string)row.Cells[1].Value : key.ToString();
                        lookUp.Add(key, new LookUpEntry(key, displayName!, row.Cells[2].Value as string));
                    }
                }
                helper.TestSettings(featureLayer);
                if (helper.HasDisplayNames)
                {
                    helper.UseDisplayNames = checkBoxUseDisplayNames.Checked;
                    helper.AddValueToDisplayName = checkBoxAddViewToDisplayName.Checked;
                }
                if (!helper.HasDisplayNames)
                {
                    helper.Exclusive = checkBoxExclusive.Checked;
                }
                if (!helper.HasDisplayNames)
                {
                    helper.AddExistingValues = !checkBoxExclusive.Checked && checkBoxAddExistingValues.Checked;
                }
                return helper;
            }
        }

        /// <summary>
        /// Cancelling reverts the cell to its previous value before the message is shown.
        /// </summary>
        private void dataGridView_Picklist_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            dataGridView_Picklist.CancelEdit();
            MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        }

        /// <summary>
        /// Only the condition column opens the expression editor; row index -1 is the header.
        /// RefreshEdit makes the editing control show the returned expression.
        /// </summary>
        private void dataGridView_Picklist_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex == 2 && e.RowIndex > -1)
            {
                dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = GenericFieldCalculatorExpressionHelper.GetUserExpression(dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as string, featureLayer, true);
                dataGridView_Picklist.RefreshEdit();
            }
        }

        /// <summary>
        /// Deletes only after the current edit commits; the new-row placeholder cannot be removed.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (dataGridView_Picklist.EndEdit())
            {
                foreach (DataGridViewRow row in dataGridView_Picklist.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        dataGridView_Picklist.Rows.Remove(row);
                    }
                }
            }
        }

        /// <summary>
        /// Moves by inserting a copy of the three cell values one place up and removing the
        /// original. Example: row 3 is copied to index 2, the original shifts to 4 and is removed,
        /// and the copy at 2 is selected.
        /// </summary>
        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            if (dataGridView_Picklist.SelectedRows.Count == 1)
            {
                DataGridViewRow selectedRow = dataGridView_Picklist.SelectedRows[0];
                if (selectedRow != null && !selectedRow.IsNewRow && selectedRow.Index > 0)
                {
                    int newIndex = selectedRow.Index - 1;
                    dataGridView_Picklist.Rows.Insert(newIndex, new object[] { selectedRow.Cells[0].Value, selectedRow.Cells[1].Value, selectedRow.Cells[2].Value });
                    dataGridView_Picklist.Rows.Remove(selectedRow);
                    dataGridView_Picklist.ClearSelection();
                    dataGridView_Picklist.Rows[newIndex].Selected = true;
                }
            }
        }
        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            if (dataGridView_Picklist.SelectedRows.Count == 1)
            {
                DataGridViewRow selectedRow = dataGridView_Picklist.SelectedRows[0];
                // RowCount - 2 skips the last real row, since the final row is the new-row
                // placeholder. Example: with four real rows at 0 to 3 and the placeholder at 4,
                // row 1 is copied to index 3, the original at 1 is removed, and the copy moves to
                // 2, which is newIndex.
                if (selectedRow != null && !selectedRow.IsNewRow && selectedRow.Index < dataGridView_Picklist.RowCount - 2)
                {
                    int newIndex = selectedRow.Index + 1;
                    dataGridView_Picklist.Rows.Insert(newIndex + 1, new object[] { selectedRow.Cells[0].Value, selectedRow.Cells[1].Value, selectedRow.Cells[2].Value });
                    dataGridView_Picklist.Rows.Remove(selectedRow);
                    dataGridView_Picklist.ClearSelection();
                    dataGridView_Picklist.Rows[newIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// Stores typed values in the column's type; text that fails conversion is logged and the
        /// cell cleared, which GetEditHelper then rejects as null.
        /// </summary>
        private void dataGridView_Picklist_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0 && dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
            {
                try
                {
                    dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = Convert.ChangeType(dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value, column.DataType);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                    dataGridView_Picklist.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = null;
                }
            }
        }

        /// <summary>
        /// A locked list disables all three buttons; moving needs exactly one selected row,
        /// deleting at least one.
        /// </summary>
        private void dataGridView_Picklist_SelectionChanged(object sender, EventArgs e)
        {
            buttonDelete.Enabled = !locked && dataGridView_Picklist.SelectedRows.Count > 0;
            buttonMoveDown.Enabled = buttonMoveUp.Enabled = !locked && dataGridView_Picklist.SelectedRows.Count == 1;
        }

        /// <summary>
        /// Adds one row per non-blank clipboard line with tab-separated fields, stored as text;
        /// GetEditHelper converts them later. Trimming removes the carriage return of CRLF lines.
        /// Failures are logged only, and rows added before the failure stay.
        /// </summary>
        private void buttonPaste_Click(object sender, EventArgs e)
        {
            try
            {
                string[] value = Clipboard.GetText().Split('\n');
                // map[i] is the clipboard field for grid column i, or -1 to leave it empty.
                // Example: name column hidden, condition shown gives {0, -1, 1}, so "a\tx>1"
                // becomes value "a" and condition "x>1"; missing fields stay null.
                int[] map = new int[] { 0, 1, 2 };
                if (!dataGridView_Picklist.Columns[1].Visible)
                {
                    map[1] = -1;
                    map[2] = 1;
                }
                if (!dataGridView_Picklist.Columns[2].Visible)
                {
                    map[2] = -1;
                }

                var rows = value.Select(l => l.Trim()).Where(l => l.Length > 0);
                foreach (string line in rows)
                {
                    string[] split = line.Split('\t').Select(s => s.Trim()).ToArray();
                    object[] row = new object[3];
                    for (int i = 0; i < row.Length; i++)
                    {
                        int newIndex = map[i];
                        if (newIndex > -1 && newIndex < split.Length)
                        {
                            row[i] = split[newIndex];
                        }
                    }
                    dataGridView_Picklist.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Topic names for the constructor's helpTopic argument, which it hands to the help button.
        /// </summary>
        public static string LookUpHelpTopic = "LookUpHelpTopic";
        public static string ConditionalLookUpHelpTopic = "ConditionalLookUpHelpTopic";
        public static string PickListHelpTopic = "PickListHelpTopic";
        public static string ConditionalPickListHelpTopic = "ConditionalPickListHelpTopic";

        /// <summary>
        /// Add-existing is disabled while exclusive is checked, matching GetEditHelper, which
        /// forces it off in that case.
        /// </summary>
        private void checkBoxExclusive_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxAddExistingValues.Enabled = !checkBoxExclusive.Checked;
        }
        /// <summary>
        /// Adding the value to the display name only applies when display names are used.
        /// </summary>
        private void checkBoxUseDisplayNames_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxAddViewToDisplayName.Enabled = checkBoxUseDisplayNames.Checked;
        }
    }
}
