using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Data.Feature;
using System.Windows.Forms.Design;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using QUARONEX.LibGo.Collections;
using System.Data;
using System;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    /// <summary>
    /// A grid column whose cells take free text but offer a drop-down built from the pick list and
    /// the values already in the bound column.
    /// </summary>
    public class NonExclusivePickListDataGridViewColumn : DataGridViewColumn
    {
        public readonly FeatureTable FeatureTable;
        public readonly PickListColumnInfo PickListInfo;
        public NonExclusivePickListDataGridViewColumn(PickListColumnInfo pickListInfo, FeatureTable featureTable)
            : base(new DataGridViewDropDownComboBoxCell())
        {
            PickListInfo = pickListInfo;
            FeatureTable = featureTable;
        }
    }

    class DataGridViewDropDownComboBoxCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewDropDownComboBoxEditingControl);		// 1st Step => Return the type of the editing control used for this cell.
            }
        }

        public DataGridViewDropDownComboBoxCell()
            : base()
        {
        }
    }

    class DataGridViewDropDownComboBoxEditingControl : ComboBox, IDataGridViewEditingControl
    {
        public DataGridViewDropDownComboBoxEditingControl()
            : base()
        {
            // DropDown style keeps the text editable, so values outside the list are accepted.
            DropDownStyle = ComboBoxStyle.DropDown;
        }

        #region Properties, from IDataGridViewEditingControl

        public object EditingControlFormattedValue
        {
            get
            {
                return this.Text;                                                       // 3rd Step => Return the editing found Value. The new value will be shown in the editor.
            }

            set
            {
                Text = value?.ToString() ?? string.Empty;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Applies the grid's default font, back color and fore color to the editing control.
        /// </summary>
        /// <param name="dataGridViewCellStyle"></param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // The grid's default style is used, not the style passed in, so per-cell colours are
            // ignored while editing.
            this.Font = EditingControlDataGridView.DefaultCellStyle.Font;
            this.BackColor = EditingControlDataGridView.DefaultCellStyle.BackColor;
            this.ForeColor = EditingControlDataGridView.DefaultCellStyle.ForeColor;
        }

        public int EditingControlRowIndex { get; set; }

        /// <summary>
        /// Navigation keys and F4 stay with the combo box for caret movement and opening the list;
        /// other keys go to the grid only when it asks for them.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Let the combo box handle the keys listed.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                case Keys.F4:
                    return true;

                default:
                    return !dataGridViewWantsInputKey;
            }
        }

        /// <summary>
        /// Method called by the grid before the editing control is shown so it can show the cell's current value.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Setting Text below raises OnTextChanged; the flag stops that load from marking the
            // cell dirty.
            preparing = true;
            try
            {
                Text = EditingControlDataGridView.CurrentCell.FormattedValue?.ToString() ?? string.Empty;    // Etape 2 => The grid (DataGridView) requests to prepare the editor, to input the previous value.
            }
            finally
            {
                preparing = false;
            }
        }
        bool preparing;

        /// <summary>
        /// The list is rebuilt on every opening, so it follows rows added or edited since the last
        /// drop-down.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            Items.Clear();
            var column = (NonExclusivePickListDataGridViewColumn)EditingControlDataGridView.Columns[EditingControlDataGridView.CurrentCell.ColumnIndex];
            DataColumn dataColumn = column.FeatureTable.Columns[column.PickListInfo.Column];
            // UniqueList drops duplicates, so a value found both in the pick list and in the rows
            // is offered once, with pick-list entries kept first.
            UniqueList<object> uniqueList = new UniqueList<object>();
            uniqueList.AddRange(column.PickListInfo.PickList);
            // Only rows visible through the default view contribute, so filtered-out values are
            // not offered.
            foreach (DataRowView dataRowView in column.FeatureTable.DefaultView)
            {
                if (!dataRowView.Row.IsNull(column.PickListInfo.Column))
                {
                    // Empty strings are skipped here; for string columns the single blank entry is
                    // added separately below.
                    if (dataColumn.DataType != typeof(string) || !string.IsNullOrEmpty((string)dataRowView.Row[dataColumn]))
                    {
                        uniqueList.Add(dataRowView.Row[dataColumn]);
                    }
                }
            }
            // One blank choice heads the list only when the column allows DBNull, so users can
            // clear the cell.
            if (dataColumn.AllowDBNull)
            {
                Items.Add(string.Empty);
            }
            Items.AddRange(uniqueList.ToArray());
            // Items must be filled before the base call so the list that opens shows them.
            base.OnDropDown(e);
        }

        public bool RepositionEditingControlOnValueChange => false;
        #endregion

        #region Properties, from DataGridView
        /// <summary>
        /// Returns the current DataGridView EditingControl
        /// </summary>
        public DataGridView EditingControlDataGridView { get; set; }
        #endregion

        #region Methods, from DataGridView
        /// <summary>
        /// Property which indicates whether the value of the editing control has changed or not.
        /// </summary>
        public bool EditingControlValueChanged { get; set; }
        #endregion

        #region Properties, from Control
        /// <summary>
        /// Property which determines which cursor must be used for the editing panel, 
        /// i.e. the parent of the editing control.
        /// </summary>
        public Cursor EditingPanelCursor => base.Cursor;
        #endregion



        protected override void OnTextChanged(EventArgs eventargs)
        {
            // Only user edits notify the grid; without the flag, just entering edit mode would
            // mark the row changed.
            if (!preparing)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                base.OnTextChanged(eventargs);
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!preparing)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
                base.OnSelectedIndexChanged(e);
            }
        }
    }
}
