/*
 * Edits a list of unique values bound to a grid. Names are typed straight into the grid. Colours
 * come from a picker, opened by a double-click on the colour column or by the edit button, and
 * whole sets can be replaced by applying a colour ramp, deleting rows, or reading the values again
 * through the optional IUniqueValueColorsComputer. The grid is bound through the UniqueValueColors
 * property, whose setter is also used to unbind and rebind around removals and recomputation. Most
 * edits end in changed(), which first lets the settings object update itself and then hands it to
 * subscribers. The colour column is never shown as text; each cell is painted as a swatch taken
 * from the bound item at the same row index.
 */
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.ColorPicker;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// Edits the colours and names of unique values, in the manner of <see cref="ClassBreakColorsForm"/>:
/// every change is reported at once through <see cref="SettingsChanged"/>.
/// </summary>
public partial class UniqueValueColorsForm : Form
{
    private readonly IUniqueValueColorsComputer comp;
    private UniqueValueColorsSettings uniqueValueColors;

    public delegate void SettingsChangedEventHandler(UniqueValueColorsSettings settings);

    public event SettingsChangedEventHandler SettingsChanged;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public UniqueValueColorsSettings UniqueValueColors
    {
        get => uniqueValueColors;
        // Passing null unbinds the grid; deleteSelected relies on this while it removes items.
        // AutoGenerateColumns is off, so only the designer's Value, Name and Color columns appear,
        // each filled through its DataPropertyName.
        set
        {
            uniqueValueColors = value;
            dataGridView_classes.AutoGenerateColumns = false;
            dataGridView_classes.DataSource = value;
            dataGridView_classes.ClearSelection();
        }
    }

    /// <summary>
    /// This is a shared system pen, so it is never disposed here.
    /// </summary>
    readonly Pen borderPen = Pens.Black;

    public UniqueValueColorsForm(UniqueValueColorsSettings uniqueValueColors, IUniqueValueColorsComputer comp)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        // No reference to the manager is kept; it is created only for its effect on the combo box.
        new ColorRampComboBoxManager(ColorRampManager.Default.GetColorRampEntries(), comboBox_ColorMap);
        comboBox_ColorMap.SelectedIndex = 0;
        // Going through the property setter binds the grid, so this has to come after
        // InitializeComponent.
        UniqueValueColors = uniqueValueColors;
        this.comp = comp;
        // Without a computer the values can't be read again.
        button_recreate.Enabled = comp is not null;

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    protected override void OnShown(EventArgs e)
    {
        // The grid can select a cell when it is first shown, so the selection is cleared again
        // here. Otherwise the edit and delete buttons would act on a row the user never picked.
        dataGridView_classes.ClearSelection();
        base.OnShown(e);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // A name still being edited is committed before closing, so it is reported.
        if (dataGridView_classes.IsCurrentCellInEditMode && dataGridView_classes.EndEdit())
        {
            // Commits the edited value from the currency manager into the bound item before the
            // change is reported.
            this.BindingContext[dataGridView_classes.DataSource].EndCurrentEdit();
            changed();
        }
        base.OnFormClosing(e);
    }

    private void changed()
    {
        // The settings object updates itself first, so subscribers always receive it in its
        // updated state.
        uniqueValueColors.SettingsChanged();
        SettingsChanged?.Invoke(uniqueValueColors);
    }

    private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        // Column 2 is the colour column. Its swatch is drawn here instead of its text.
        if (e.RowIndex >= 0 && e.ColumnIndex == 2)
        {
            var bounds = e.CellBounds;
            e.PaintBackground(bounds, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
            // Worked example: a 100×36 cell shrinks to 94×30 here and to 92×28 after the next two
            // lines. The extra 2 keeps the outline, which DrawRectangle draws at x+width and
            // y+height, inside the cell.
            bounds.Inflate(-3, -3);
            bounds.Width -= 2;
            bounds.Height -= 2;
            var color = uniqueValueColors[e.RowIndex].Color;
            using var br = new SolidBrush(color.ToColor());
            // Colours that are not fully opaque get the transparency brush underneath them, so
            // their transparency stays visible.
            if (color.Alpha != 255)
                e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, bounds);
            e.Graphics.FillRectangle(br, bounds);
            e.Graphics.DrawRectangle(borderPen, bounds);
            // Marking the event handled stops the grid from painting the cell's text over the
            // swatch.
            e.Handled = true;
        }
    }

    private void dataGridView_classes_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        if (e.RowIndex >= 0 && e.ColumnIndex == 2)
            Edit(e.RowIndex);
    }

    /// <summary>
    /// The picker's result is written only on OK. It is also written if the colour changed, or if
    /// several rows were passed, because those rows may differ from the first one even when the
    /// picked colour equals its colour.
    /// </summary>
    private void Edit(params int[] rows)
    {
        if (rows is null || rows.Length == 0)
            return;

        // The first row's colour seeds the picker; the chosen colour goes to every row.
        var frm = new ColorPickerForm(false, true);
        var cv = uniqueValueColors[rows[0]].Color.ToColor();
        frm.Color = cv;
        if (frm.ShowDialogEx() == DialogResult.OK && (frm.Color != cv || rows.Length > 1))
        {
            var c = new ARGB(frm.Color);
            foreach (var r in rows)
                uniqueValueColors[r].Color = c;
            // Refresh repaints the grid at once, so the swatches show the new colour before
            // changed() runs.
            dataGridView_classes.Refresh();
            changed();
        }
    }

    private void button_editSelected_Click(object sender, EventArgs e)
    {
        // Only cells in the colour column count. A row has just one such cell, so no row index is
        // added twice.
        var list = new List<int>();
        foreach (DataGridViewCell c in dataGridView_classes.SelectedCells)
            if (c.RowIndex >= 0 && c.ColumnIndex == 2)
                list.Add(c.RowIndex);
        Edit(list.ToArray());
    }

    /// <summary>
    /// Works on SelectedRows, meaning whole selected rows. If only single cells are selected the
    /// count is zero and nothing happens.
    /// </summary>
    private void deleteSelected()
    {
        // At least one value must remain.
        if (dataGridView_classes.SelectedRows.Count == dataGridView_classes.Rows.Count)
        {
            MessageBoxEx.Show(ResLibViewerStrings.Can_not_delete_all_values_,
                ResLibViewerStrings.Delete, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        }
        else if (dataGridView_classes.SelectedRows.Count > 0)
        {
            // Worked example: with rows 1 and 3 selected, the order becomes 3, 1. Removing item 3
            // first leaves item 1 where it was.
            var indices = new List<int>();
            foreach (DataGridViewRow row in dataGridView_classes.SelectedRows)
                indices.Add(row.Index);
            // Highest first, so the indices still waiting stay valid.
            indices.Sort((a, b) => b.CompareTo(a));

            var settings = uniqueValueColors;
            // Unbound while rows are removed; binding again rebuilds the rows.
            UniqueValueColors = null;
            foreach (var index in indices)
                settings.RemoveAt(index);
            UniqueValueColors = settings;
            changed();
        }
    }

    private void dataGridView_classes_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
        {
            // Handling the key keeps the grid from processing Delete itself.
            e.Handled = true;
            deleteSelected();
        }
    }

    private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        // Only the name column is editable, so this reports finished name edits. Header rows with
        // a negative index are ignored.
        if (e.RowIndex >= 0)
            changed();
    }

    private void button_deleteSelected_Click(object sender, EventArgs e)
    {
        deleteSelected();
    }

    private void button_ApplyColorMap_Click(object sender, EventArgs e)
    {
        // Nothing happens when no ramp entry is selected.
        if (comboBox_ColorMap.SelectedItem is ColorRampEntry cre)
        {
            uniqueValueColors.ApplyColorRamp(cre);
            dataGridView_classes.Invalidate();
            // The event is raised directly here rather than through changed().
            SettingsChanged?.Invoke(uniqueValueColors);
        }
    }

    private void button_recreate_Click(object sender, EventArgs e)
    {
        // The values are read again from the data; colours of values kept stay as they are.
        var values = uniqueValueColors.Create();
        bool modified;
        using (ProcessInfo.Create(out ProcessInfo log, button_recreate.Text))
        {
            try
            {
                comp.ComputeUniqueValues(log, values, out modified, false, out _);
            }
            catch (Exception exc) { log.LogError(exc); return; }
        }
        // A result that is not marked as modified leaves the current binding and its colours
        // alone.
        if (modified)
        {
            // A new settings object is bound through the setter, so the grid is rebuilt from it.
            UniqueValueColors = new UniqueValueColorsSettings(values);
            changed();
        }
    }

    private void dataGridView_classes_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        // Handling this event keeps the grid from showing its own error dialog; the exception only
        // goes to the global log.
        GlobalLog.LogError(e.Exception);
    }
}
