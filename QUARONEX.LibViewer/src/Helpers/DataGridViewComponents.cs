/*
 * Custom DataGridView columns, cells and editing controls for grids bound to feature tables. The
 * text column decides per row whether a cell is read-only or required, either from a fixed
 * column-info type or, for conditional column infos, from the FeatureRow behind the grid row. Its
 * cell paints required-but-empty values red and sets the editor's ReadOnly flag when editing
 * starts. The combo column builds a fresh lookup dictionary for each request: a blank DBNull entry
 * when the table column allows nulls, then either row-specific entries or the static lookup or
 * pick list. The combo cell fills its editor from that dictionary on every edit start, shows a
 * display name or value string while painting, and hands back the raw key in non-formatting
 * contexts.
 */
using System;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.ColumnInfos;
using QUARONEX.LibViewer.Layer;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
    /// <inheritdoc />
    public class ReadonlyNotNullDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        /// <summary>
        /// Handed to the column info's condition checks together with the row; the column itself
        /// reads nothing from it.
        /// </summary>
        public readonly FeatureLayer FeatureLayer;
        public readonly ColumnInfo ColumnInfo;

        public ReadonlyNotNullDataGridViewTextBoxColumn(ColumnInfo columnInfo, FeatureLayer featureLayer)
        {
            ColumnInfo = columnInfo;
            FeatureLayer = featureLayer;
            CellTemplate = new ConditionalReadonlyCell();
        }

        /// <inheritdoc />
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            // Any template that is not a ConditionalReadonlyCell makes this cast throw an
            // InvalidCastException.
            set { base.CellTemplate = (ConditionalReadonlyCell)value; }
        }

        /// <summary>
        /// A row index of -1 has no bound row, so it falls back to the fixed type test. The
        /// fallback is also used when the column info is conditional but has no read-only
        /// condition.
        /// </summary>
        public bool IsReadOnly(int rowIndex)
        {
            if (rowIndex > -1)
            {
                if (ColumnInfo is ConditionalHiddenReadonlyNotNullColumnInfo conditionalColumn && conditionalColumn.HasReadonlyCondition)
                {
                    // The row is found through DataBoundItem as DataRowView and then as
                    // FeatureRow, so a grid bound to anything else passes null to the condition.
                    return conditionalColumn.IsReadOnly((DataGridView.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow, FeatureLayer);
                }
            }
            return ColumnInfo is ReadonlyColumnInfo;
        }


        /// <summary>
        /// Same shape as IsReadOnly: a per-row condition for real rows with a not-null condition,
        /// otherwise a test on whether ColumnInfo is a NotNullColumnInfo.
        /// </summary>
        public bool IsNotNull(int rowIndex)
        {
            if (rowIndex > -1)
            {
                if (ColumnInfo is ConditionalHiddenReadonlyNotNullColumnInfo conditionalColumn && conditionalColumn.HasNotNullCondition)
                {
                    return conditionalColumn.IsNotNull((DataGridView.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow, FeatureLayer);
                }
            }
            return ColumnInfo is NotNullColumnInfo;
        }
    }


    /// <summary>
    /// Text cell that asks its column for per-row read-only and not-null rules.
    /// </summary>
    public class ConditionalReadonlyCell : DataGridViewTextBoxCell
    {
        /// <inheritdoc />
        public override Type EditType
        {
            // The grid creates and casts the editor as this type, so the cast in
            // InitializeEditingControl relies on it.
            get => typeof(ConditionalReadonlyEditingControl);
        }

        /// <inheritdoc />
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // don't change this line order, cause base does something needed
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // A cell reporting RowIndex -1, as a shared cell does, skips the row check, and the
            // editor keeps whatever state the base call gave it.
            if (this.RowIndex == -1)
            {
                return;
            }

            // Both casts assume the cell is hosted in a ReadonlyNotNullDataGridViewTextBoxColumn
            // and edited with the editor named by EditType; any other host throws.
            ReadonlyNotNullDataGridViewTextBoxColumn iColumn = (ReadonlyNotNullDataGridViewTextBoxColumn)DataGridView.Columns[ColumnIndex];
            ConditionalReadonlyEditingControl iEditingControl = (ConditionalReadonlyEditingControl)DataGridView.EditingControl;

            // Uses the rowIndex argument rather than this.RowIndex, which has already passed the
            // -1 check above.
            iEditingControl.ReadOnly = iColumn.IsReadOnly(rowIndex); // always false if not in edit mode
        }

        /// <inheritdoc />
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            ReadonlyNotNullDataGridViewTextBoxColumn column = (ReadonlyNotNullDataGridViewTextBoxColumn)DataGridView.Columns[ColumnIndex];

            // Only formatting (painting) may recolour. Example: a DBNull value in a row where
            // IsNotNull returns true gets a red background, and base formatting still produces the
            // text.
            if ((context & DataGridViewDataErrorContexts.Formatting) != 0)
            {
                // Both a CLR null and DBNull count as empty.
                bool isNull = value == null || value == System.DBNull.Value;
                if (isNull)
                {
                    if (column.IsNotNull(rowIndex))
                    {
                        // ReSharper disable once PossibleNullReferenceException
                        cellStyle.BackColor = Color.Red;
                    }
                }
            }
            // The style is passed by ref, so the red background set above reaches the base
            // formatter and the painted cell.
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }


    /// <summary>
    /// Adds nothing to the base text editor. EditType and the cast in InitializeEditingControl both
    /// name exactly this type.
    /// </summary>
    public class ConditionalReadonlyEditingControl : DataGridViewTextBoxEditingControl
    {
    }


    /// <summary>
    ///     https://www.codeproject.com/articles/13350/extending-the-datagridview-part-3-built-in-column
    ///     https://www.codeproject.com/articles/13369/extending-the-datagridview-part-4-smarter-columns
    /// </summary>
    public class DataGridViewLookUpComboBoxColumn : DataGridViewComboBoxColumn
    {
        /// <summary>
        /// Its FeatureTable supplies the AllowDBNull flag of the bound column, and it is passed to
        /// every condition check.
        /// </summary>
        public readonly FeatureLayer FeatureLayer;
        public readonly ColumnInfo ColumnInfo;

        public DataGridViewLookUpComboBoxColumn(ColumnInfo columnInfo, FeatureLayer featureLayer)
        {
            ColumnInfo = columnInfo;
            FeatureLayer = featureLayer;
            CellTemplate = new LookUpComboBoxCell();

            DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing; // force our handling of display in cell
            // Applies the Nothing display style to every cell, not just the current one.
            DisplayStyleForCurrentCellOnly = false;
        }

        /// <summary>
        /// Pick lists always show raw values. A LookUpColumnInfo follows its own flag, and any
        /// other column info shows value strings.
        /// </summary>
        public bool UseDisplayNames
        {
            get
            {
                if (ColumnInfo is PickListColumnInfo pickLut)
                {
                    return false;
                }
                if (ColumnInfo is LookUpColumnInfo lut)
                {
                    return lut.UseDisplayNames;
                }

                return false;
            }
        }

        /// <summary>
        /// Builds a new dictionary on every call, including each formatting pass. Entry order is
        /// the order shown in the editor.
        /// </summary>
        public OrderedListDictionary<object, LookUpEntry> GetLutDictionary(int rowIndex)
        {
            OrderedListDictionary<object, LookUpEntry> lut = new OrderedListDictionary<object, LookUpEntry>();

            // ColumnInfo.Column names the column in the layer's FeatureTable, so a name missing
            // from that table fails here.
            bool isNullAble = FeatureLayer.FeatureTable.Columns[ColumnInfo.Column].AllowDBNull;

            if (isNullAble)
            {
                // Nullable columns get a DBNull key shown as a single space, so choosing it writes
                // DBNull back.
                lut.Add(System.DBNull.Value, new LookUpEntry(System.DBNull.Value, " ", null));
            }

            if (rowIndex > -1)
            {
                // Only a real row can use the row-specific entries, and those replace the static
                // lookup rather than adding to it; the null entry is kept.
                if (ColumnInfo is ConditionalLookUpColumnInfo clut)
                {
                    clut.GetEntries((DataGridView.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow, FeatureLayer).ForEach(l =>
                        {
                            lut.Add(l.Key, l.Value);
                        }
                    );
                    return lut;
                }
            }

            // always true, if we are not in editing mode
            if (ColumnInfo is LookUpColumnInfo lutci)
            {
                // Static lookups copy each key and LookUpEntry unchanged.
                lutci.LookUpDictionary.ForEach(l =>
                    {
                        lut.Add(l.Key, l.Value);
                    }
                );
            }
            else if(ColumnInfo is PickListColumnInfo plci)
            {
                plci.PickList.ForEach(l =>
                    {
                        // A pick-list item is both key and Value, and its ToString becomes the
                        // text shown.
                        lut.Add(l, new LookUpEntry(l, l.ToString(), null));
                    }
                );
            }
            return lut;
        }

        /// <inheritdoc />
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            // Any template that is not a LookUpComboBoxCell makes this cast throw an
            // InvalidCastException.
            set { base.CellTemplate = (LookUpComboBoxCell)value; }
        }
    }

    /// <summary>
    /// Combo cell that maps stored keys to lookup entries for display and editing.
    /// </summary>
    public class LookUpComboBoxCell : DataGridViewComboBoxCell
    {
        /// <inheritdoc />
        public override Type EditType
        {
            get => typeof(LookUpComboBoxEditingControl);
        }

        /// <inheritdoc />
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // don't change this line order, cause base does something needed
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // A cell reporting RowIndex -1 gets no items, selection or enabled state from this
            // method.
            if (this.RowIndex == -1)
            {
                return;
            }

            DataGridViewLookUpComboBoxColumn iColumn = (DataGridViewLookUpComboBoxColumn)DataGridView.Columns[ColumnIndex];
            LookUpComboBoxEditingControl iEditingControl = (LookUpComboBoxEditingControl)DataGridView.EditingControl;

            // The dictionary is built for this row, so conditional lookups can offer different
            // choices per row.
            OrderedListDictionary<object, LookUpEntry> lutDict = iColumn.GetLutDictionary(rowIndex);
            // Clearing before adding makes the list hold only this row's entries.
            iEditingControl.Items.Clear();
            iEditingControl.Items.AddRange(lutDict.Values.ToArray());
            // The same choice of property as in GetFormattedValue, so the editor and the painted
            // cell show the same text.
            iEditingControl.DisplayMember = iColumn.UseDisplayNames ? nameof(LookUpEntry.DisplayName) : nameof(LookUpEntry.ValueString);

            // The stored key is looked up. A key not in this row's dictionary leaves nothing
            // selected.
            if (lutDict.TryGetValue(Value, out LookUpEntry lookUpEntry))
            {
                iEditingControl.SelectedItem = lookUpEntry;
            }

            // A conditional lookup disables the editor when its read-only condition holds for this
            // row's FeatureRow. Any other column info resets it to enabled, so a disabled state
            // does not carry over.
            if (iColumn.ColumnInfo is ConditionalLookUpColumnInfo clut)
            {
                iEditingControl.Enabled = !clut.IsReadOnly((DataGridView.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow, iColumn.FeatureLayer);
            }
            else
            {
                iEditingControl.Enabled = true;
            }
        }

        /// <inheritdoc />
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            // OnPaint => GetFormattedValue <- value + "object"    done       done
            // CommitEdit                   <- value + "String"                 text is in ValueString
            // Validation                   <- value + "String"

            DataGridViewLookUpComboBoxColumn column = (DataGridViewLookUpComboBoxColumn)DataGridView.Columns[ColumnIndex];
            // Null and DBNull skip the lookup even though the dictionary may hold a DBNull key, so
            // they take the path below.
            if (value != null && value != System.DBNull.Value && column.GetLutDictionary(rowIndex).TryGetValue(value, out LookUpEntry lookUpEntry))
            {
                if ((context & DataGridViewDataErrorContexts.Formatting) == 0)
                {
                    // do not return the display name, if we want to get the key from DataGridView.value !!
                    // it must be the key (and I think not the value.ToString();
                    return value;
                }

                // Example: key 3 mapped to an entry with DisplayName "Road" and ValueString "3"
                // paints "Road" when UseDisplayNames is true and "3" otherwise.
                return column.UseDisplayNames ? lookUpEntry.DisplayName : lookUpEntry.ValueString;
            }

            // Reached for null or keys missing from the dictionary. While painting, rows whose
            // feature fails IsFeatureValid are marked red, purple when selected, and the raw
            // value's text is shown; null shows as null.
            if ((context & DataGridViewDataErrorContexts.Formatting) != 0)
            {
                if (!column.ColumnInfo.IsFeatureValid((DataGridView.Rows[rowIndex].DataBoundItem as DataRowView)?.Row as FeatureRow, column.FeatureLayer))
                {
                    cellStyle.BackColor = Color.Red;
                    // ReSharper disable once PossibleNullReferenceException
                    cellStyle.SelectionBackColor = Color.Purple;
                }
                // keep the old value
                return value?.ToString();
            }

            // Non-formatting contexts with a null or unknown value fall through to the standard
            // combo-box formatting.
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        /// <inheritdoc />
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // DBNull is mapped to null only for string-typed columns.
            if (DBNull.Value.Equals(formattedValue))
            {
                DataGridViewLookUpComboBoxColumn column = (DataGridViewLookUpComboBoxColumn)DataGridView.Columns[ColumnIndex];
                if (column.ValueType == typeof(string))
                {
                    return null;
                }
            }

            // Every other value is returned unchanged, with no type conversion.
            return formattedValue;
        }
    }

    /// <summary>
    /// Combo box editor that picks LookUpEntry items and reports either its text or the chosen
    /// entry's key.
    /// </summary>
    public class LookUpComboBoxEditingControl : ComboBox, IDataGridViewEditingControl
    {
        /// <inheritdoc />
        public DataGridView EditingControlDataGridView { get; set; }

        /// <inheritdoc />
        public int EditingControlRowIndex { get; set; }

        /// <inheritdoc />
        public bool EditingControlValueChanged { get; set; }

        /// <summary>
        /// The grid never moves the editor when the value changes.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }


        /// <inheritdoc />
        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            // Marking the cell dirty makes the grid treat the selection as a pending edit. This
            // relies on the grid having set EditingControlDataGridView first.
            EditingControlValueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
            base.OnSelectedIndexChanged(e);
        }

        /// <inheritdoc />
        protected override void OnDropDown(System.EventArgs e)
        {
        }

        /// <inheritdoc />
        public object EditingControlFormattedValue
        {
            // Always uses the Formatting context, so this property yields the displayed text,
            // never the key.
            get
            {
                // OnKeyDown => GetEditingControlFormattedValue       described value
                // OnEnter   => GetEditingControlFormattedValue
                // CommitEdit                   <- value + "String"                 text is in ValueString

                return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting);
            }
            // Assignments are ignored; the selection is set in
            // LookUpComboBoxCell.InitializeEditingControl instead.
            set { /* not necessary */}
        }

        /// <inheritdoc />
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // Formatting requests get the visible text. Other contexts get the selected entry's
            // Value, or null when nothing is selected.
            if ((context & DataGridViewDataErrorContexts.Formatting) != 0)
            {
                return this.Text;
            }

            return (SelectedItem as LookUpEntry)?.Value;
        }

        /// <inheritdoc />
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Ignores the style passed in and uses the grid's default style, so per-cell colours
            // such as the red marking do not reach the editor.
            Font = EditingControlDataGridView.DefaultCellStyle.Font;
            BackColor = EditingControlDataGridView.DefaultCellStyle.BackColor;
            ForeColor = EditingControlDataGridView.DefaultCellStyle.ForeColor;
        }

        /// <inheritdoc />
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // gets called when editing begins, so good for questions which vary depending on the row.
        }

        /// <inheritdoc />
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Arrow, Home, End and page keys always stay in the editor so the selection can be
            // moved. Other keys go to the editor only when the grid does not want them.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.PageDown:
                case Keys.PageUp:
                    return true;
            }
            return !dataGridViewWantsInputKey;
        }
    }
}
