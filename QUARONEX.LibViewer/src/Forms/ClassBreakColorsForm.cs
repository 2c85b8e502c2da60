/*
 * Edits a ClassBreakColorsSettings object through a grid of break value, name and color swatch,
 * and raises SettingsChanged after changes. The ClassBreakColors setter binds the grid to the
 * settings' Colors list under an initializing flag, so the continuous checkbox handler ignores the
 * value it is loading. Operations that rebuild the list (deleting, recreating equidistant or
 * quantile classes) first unbind by setting the property to null, change the settings, then
 * rebind. Quantile breaks come from the computer passed to the constructor; without one, recreate
 * goes straight to equidistant breaks.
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

public partial class ClassBreakColorsForm : Form
{
    private readonly IUniqueValueColorsComputer comp;
    private ClassBreakColorsSettings classBreakColors;
    private bool initializing;

    #region public delegates

    public delegate void SettingsChangedEventHandler(ClassBreakColorsSettings classes);

    #endregion

    #region public event's

    public event SettingsChangedEventHandler SettingsChanged;

    #endregion

    #region public properties

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ClassBreakColorsSettings ClassBreakColors
    {
        get => classBreakColors;
        set
        {
            // Setting Checked below fires CheckedChanged; without this flag that handler would
            // write Continuous back and raise SettingsChanged while the settings are only being
            // loaded.
            initializing = true;

            try
            {
                classBreakColors = value;

                if (classBreakColors is not null)
                    checkBoxContinous.Checked = classBreakColors.Continuous;

                // Columns bind through their DataPropertyName; a null value leaves the grid with
                // no data source.
                dataGridView_classes.AutoGenerateColumns = false;
                dataGridView_classes.DataSource = classBreakColors?.Colors;
                dataGridView_classes.ClearSelection();
            }
            finally
            {
                initializing = false;
            }
        }
    }

    #endregion

    #region private method's

    protected override void OnShown(EventArgs e)
	{
		dataGridView_classes.ClearSelection();
		base.OnShown(e);
	}

	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		// Commits a pending cell edit on close, pushing it into the bound list, so a typed value
		// is not lost and listeners are told of it.
		if (dataGridView_classes.IsCurrentCellInEditMode) 
		{ 
		  if (dataGridView_classes.EndEdit())
		  {
			this.BindingContext[dataGridView_classes.DataSource].EndCurrentEdit();
			classBreakColors.SettingsChanged();
				SettingsChanged?.Invoke(classBreakColors);
			}
		}

		base.OnFormClosing(e);
	}

	readonly Pen borderPen = Pens.Black;

	public ClassBreakColorsForm(ClassBreakColorsSettings classBreakColors, IUniqueValueColorsComputer comp)
	{
		InitializeComponent();
		GuiHelpers.FixDpiScalingIssues(this);

		var manager = new ColorRampComboBoxManager(ColorRampManager.Default.GetColorRampEntries(),
			comboBox_ColorMap
		);

		// Selects the first ramp so the apply and recreate handlers find a selected item.
		comboBox_ColorMap.SelectedIndex = 0;
		ClassBreakColors = classBreakColors;

		// NumericUpDown throws if Value is outside its range, whose minimum is 1, so ClassCount
		// must be at least 1 here.
		if (this.classBreakColors is not null)
			numericUpDown1.Value = this.classBreakColors.ClassCount;

		this.comp = comp;

		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
	{
		// Column 2 is the color swatch. For a 100x36 cell the swatch becomes 94x30 after Inflate,
		// then 92x28; DrawRectangle extends one pixel past width and height, so the border stays
		// inside the cell.
		if (e.RowIndex >= 0 && e.ColumnIndex == 2)
		{

			var bounds = e.CellBounds;
			e.PaintBackground(bounds, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
			bounds.Inflate(-3, -3);
			bounds.Width -= 2;  // CORRECTION.
			bounds.Height -= 2; // CORRECTION.
			var cc = classBreakColors.Colors[e.RowIndex];
			using var br = new SolidBrush(cc.Color.ToColor());
			// Non-opaque colors are drawn over a transparency pattern so their alpha is visible.
			if (cc.Color.Alpha != 255)
				e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, bounds);

			e.Graphics.FillRectangle(br, bounds);
			e.Graphics.DrawRectangle(borderPen, bounds);
			// Stops the grid from painting the cell's default content over the swatch.
			e.Handled = true;
		}
	}

	public void ApplyColorRamp()
	{
		// Recolors the current ClassCount classes with the chosen ramp; the list is not rebound,
		// so an Invalidate is enough to repaint.
		if (comboBox_ColorMap.SelectedItem is ColorRampEntry cre)
		{
			classBreakColors.CreateClassColors(
				classBreakColors.ClassCount,
				cre.Name,
				cre,
				false,
				checkBoxContinous.Checked
			);

			dataGridView_classes.Invalidate();
			SettingsChanged?.Invoke(classBreakColors);
		}
	}

	private void dataGridView_classes_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
	{
		if (e.RowIndex < 0 || e.ColumnIndex != 2)
			return;

        Edit(e.RowIndex);
	}

	/// <summary>
	/// The picker starts from the color of the first row given, e.g. rows {4, 1} open with row 4's
	/// color. One row with an unchanged color is a no-op; several rows always take the picked
	/// color, even if it equals the first row's.
	/// </summary>
	private void Edit(params int[] rows)
    {
		if (rows is null || rows.Length == 0)
			return;

		var cc = classBreakColors.Colors[rows[0]];

		var frm = new ColorPickerForm(false, true);
		var cv = cc.Color.ToColor();
		frm.Color = cv;

		if (frm.ShowDialogEx() == DialogResult.OK)
		{
			if (frm.Color != cv || rows.Length > 1)
			{
				var c = new ARGB(frm.Color);

				foreach (var r in rows)
                {
					cc = classBreakColors.Colors[r];
					// Entries are replaced by new ClassBreakColor values keeping break and name,
					// not recolored in place.
					classBreakColors.Colors[r] = new ClassBreakColor(cc.ClassBreak, c, cc.Name);
				}

				classBreakColors.SettingsChanged();
				dataGridView_classes.Refresh();
				SettingsChanged?.Invoke(classBreakColors);
			}
		}
	}

	private void button_editSelected_Click(object sender, EventArgs e)
	{
		var list = new List<int>();

		// Only color-column cells count, so each selected row is added once.
		foreach (DataGridViewCell c in dataGridView_classes.SelectedCells)
			if (c.RowIndex >= 0 && c.ColumnIndex == 2)
				list.Add(c.RowIndex);

        if (list.Count > 0)
			Edit(list.ToArray());
	}

	static int compareInversed(int a, int b)
	{
		return b.CompareTo(a);
	}

	private void deleteSelected()
    {
		// Refuses when every row is selected, so at least one class always remains.
		if (dataGridView_classes.SelectedRows.Count == dataGridView_classes.Rows.Count)
			MessageBoxEx.Show(ResLibViewerStrings.Can_not_delete_all_values_,
				ResLibViewerStrings.Delete, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        else
        {
			if (dataGridView_classes.SelectedRows.Count > 0)
            {
				var sorted = new int[dataGridView_classes.SelectedRows.Count];
				int i = 0;

				foreach (DataGridViewRow row in dataGridView_classes.SelectedRows)
					sorted[i++] = row.Index;

                // Descending order keeps lower indices valid while removing, e.g. {1, 3} removes 3
                // before 1.
                Array.Sort(sorted, compareInversed);

				var csi = classBreakColors;
				// Unbinding first keeps the grid from painting or formatting rows whose indices no
				// longer exist.
				this.ClassBreakColors = null;

				foreach (var index in sorted)
					csi.Colors.RemoveAt(index);

				csi.SettingsChanged();

				this.ClassBreakColors = csi;
				SettingsChanged?.Invoke(classBreakColors);
			}
        }
    }

    private void dataGridView_classes_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Delete)
		{
			e.Handled = true;
			deleteSelected();
		}
	}

	private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
	{
		if (e.RowIndex < 0)
			return;

		if (e.ColumnIndex == 0)
		{
			// Editing a break re-sorts the classes, so rows can move and the grid is refreshed.
			classBreakColors.SortClassBreaks();
			dataGridView_classes.Refresh();
			SettingsChanged?.Invoke(classBreakColors);
		}
		else if (e.ColumnIndex == 1)
		{
			classBreakColors.SettingsChanged();
			SettingsChanged?.Invoke(classBreakColors);
		}
	}

	private void button_deleteSelected_Click(object sender, EventArgs e)
	{
		deleteSelected();
	}

	private void button_ApplyColorMap_Click(object sender, EventArgs e)
	{
		if (comboBox_ColorMap.SelectedItem is ColorRampEntry)
			ApplyColorRamp();
	}

	private void button_recreate_Click(object sender, EventArgs e)
    {
		// With a computer the menu offers equidistant or quantile breaks beside the button;
		// without one, equidistant runs directly, and its handler ignores the null arguments.
		if (comp is not null)
			contextMenuStrip1.Show(button_recreate, new Point(button_recreate.Width, 0));
		else
			equidistantToolStripMenuItem_Click(null, null);
	}

	private void equidistantToolStripMenuItem_Click(object sender, EventArgs e)
    {
		if (comboBox_ColorMap.SelectedItem is ColorRampEntry cre)
        {
			var t = classBreakColors;
			ClassBreakColors = null;
			t.CreateClassColors((int)numericUpDown1.Value, cre.Name, cre, true, checkBoxContinous.Checked);
			ClassBreakColors = t;

			SettingsChanged?.Invoke(classBreakColors);
		}
	}

	private void quantileToolStripMenuItem_Click(object sender, EventArgs e)
    {
		if (comboBox_ColorMap.SelectedItem is ColorRampEntry cre)
        {
			// On failure the error is logged and the settings stay unchanged. The class count
			// becomes the number of quantiles returned, which can differ from the spinner, and
			// break i is quantile i.
			var count = (int)numericUpDown1.Value;
			double[] quantiles;

			using (ProcessInfo.Create(out ProcessInfo log, quantileToolStripMenuItem.Text))
            {
				try
				{
					quantiles = comp.GetQuantiles(log, count);
				}
				catch (Exception exc) { log.LogError(exc); return; }
			}

			var t = classBreakColors;
			ClassBreakColors = null;

			t.CreateClassColors(quantiles.Length, cre.Name, cre, false, checkBoxContinous.Checked);

            for (int i=0; i<quantiles.Length; i++)
				t.Colors[i].ClassBreak = quantiles[i];

			ClassBreakColors = t;
			SettingsChanged?.Invoke(classBreakColors);
		}
	}

	#endregion

	private void dataGridView_classes_DataError(object sender, DataGridViewDataErrorEventArgs e)
	{
		GlobalLog.LogError(e.Exception);
	}

	private void dataGridView_classes_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
	{
		// Shows the settings' class label instead of the raw break, except while a cell is being
		// edited, so the editor works on the raw value.
		if (ClassBreakColors is not null && e.ColumnIndex == 0 && !dataGridView_classes.IsCurrentCellInEditMode)
			e.Value = ClassBreakColors.GetClassLabel(e.RowIndex);
	}

    private void checkBoxContinous_CheckedChanged(object sender, EventArgs e)
    {
        // Skipped while the setter loads the checkbox from the settings.
        if (initializing)
			return;

		classBreakColors.Continuous = checkBoxContinous.Checked;
		classBreakColors.SettingsChanged();
		dataGridView_classes.Refresh();
		SettingsChanged?.Invoke(classBreakColors);
	}
}
