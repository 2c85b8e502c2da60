/*
 * Connects a class-break colour settings object to a DataGridView and a property bag. The grid
 * shows the break values, optional names, and colour swatches painted by hand from the settings'
 * Colors list. ClassCount, ColorRamp and Continuous are exposed to the property grid, and changing
 * any of them regenerates the colours. Edits made in the grid or in the properties raise
 * SettingsChanged with the current settings so listeners can react.
 */
namespace QUARONEX.LibViewer.Helpers
{
    using QUARONEX.LibGo.Drawing;
    using QUARONEX.LibGo.PropertyBag;
    using QUARONEX.LibGo.PropertyBag.Helpers;
    using QUARONEX.LibGo.WinForms;
    using QUARONEX.LibGo.WinForms.ColorPicker;
    using QUARONEX.LibGo.WinForms.Helpers;
    using QUARONEX.LibViewer;
    using QUARONEX.LibViewer.Settings;
    using QUARONEX.LibViewer.UITypeEditors;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ClassBreakColorProperties : IProperties
    {
        /// <summary>
        /// Raised with the current settings after the object is assigned, regenerated, or edited
        /// through the grid.
        /// </summary>
        public delegate void SettingsChangedEventHandler(ClassBreakColorsSettings settings);

        public event SettingsChangedEventHandler SettingsChanged;

        private readonly DataGridView dataGridView;

        private ClassBreakColorsSettings classBreakColors;

        private Pen borderPen = Pens.Black;

        /// <summary>
        /// Default layout is two columns, with the break at 0 and the colour at 1. A three-column
        /// grid moves the colour to 2 and puts names at 1.
        /// </summary>
        private int colorColumnIndex = 1;

        /// <summary>
        /// -1 means the grid has no name column.
        /// </summary>
        private int nameColumnIndex = -1;

        private bool isReadOnly;

        public ClassBreakColorProperties(
            ClassBreakColors classBreakColors,
            DataGridView dataGridView,
            bool isReadOnly)
            : this(new ClassBreakColorsSettings(classBreakColors), dataGridView, isReadOnly)
        {
        }

        public ClassBreakColorProperties(
            ClassBreakColorsSettings classBreakColors,
            DataGridView dataGridView,
            bool isReadOnly)
        {
            this.dataGridView = dataGridView;
            this.isReadOnly = isReadOnly;

            // Any column count other than three keeps the two-column layout.
            if (this.dataGridView.ColumnCount == 3)
            {
                this.colorColumnIndex = 2;
                this.nameColumnIndex = 1;
            }

            this.dataGridView.Columns[0].DataPropertyName = "ClassBreak";
            if (this.nameColumnIndex > 0)
            {
                this.dataGridView.Columns[this.nameColumnIndex].DataPropertyName = "Name";
            }

            // The colour column is unbound; its content comes only from CellPainting, which reads
            // Colors by row index.
            this.dataGridView.Columns[this.colorColumnIndex].DataPropertyName = null;

            this.PropBag.addProperties(this, nameof(this.ClassBreakColors), new Attribute[] { new PropGridAttribute() });
            this.PropBag.Localize(LocalizedSettingsProperties.Localization);

            this.dataGridView.CellMouseDoubleClick += this.dataGridView_CellMouseDoubleClick;
            this.dataGridView.CellEndEdit += this.dataGridView_CellEndEdit;

            this.dataGridView.CellPainting += this.dataGridView_CellPainting;
            this.ClassBreakColors = classBreakColors;

            // Read-only mode blocks user edits in the grid and marks every registered property as
            // read-only. The double-click colour picker checks isReadOnly separately.
            if (this.isReadOnly)
            {
                this.dataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;

                foreach (var prop in this.PropBag.PropSpecs)
                {
                    prop.IsReadOnly = true;
                }
            }
        }

        public ClassBreakColorsSettings ClassBreakColors
        {
            get
            {
                return this.classBreakColors;
            }

            set
            {
                this.classBreakColors = value;

                // The backing fields are set directly, not through the property setters, so
                // assigning new settings does not trigger ReCreateClassColors.
                this.classCount = this.classBreakColors.ClassCount;
                this.colorRamp = this.classBreakColors.ColorRamp;
                this.continuous = this.classBreakColors.Continuous;

                // Turning off auto-generation before binding keeps only the grid's existing
                // columns, whose DataPropertyName values were set in the constructor.
                this.dataGridView.AutoGenerateColumns = false;
                this.dataGridView.DataSource = this.classBreakColors.Colors;
                this.dataGridView.ClearSelection();

                this.PropBag.OnPropBagChanged();
                this.SettingsChanged?.Invoke(this.classBreakColors);
            }
        }

        public readonly PropBag PropBag = new PropBag();

        /// <summary>
        /// Appends a "Save to Project" suffix to the Classes category label when requested.
        /// Suspending bag changes batches the relabelling of all properties into a single
        /// notification on resume.
        /// </summary>
        public void SetCategoryLabel(bool saveClassBreakColorsToProject)
        {
            var label = ResSettings.Category_Classes;
            if (saveClassBreakColorsToProject)
            {
                label = label + " (" + ResLibViewerStrings.Save_to_Project + ")";
            }

            this.PropBag.SuspendPropBagChanges();
            foreach (var prop in this.PropBag.PropSpecs.Values)
            {
                prop.SetLocalizedCategory("Classes", label);
            }

            this.PropBag.ResumePropBagChanges();
        }

        /// <summary>
        /// Draws a bordered colour swatch in the colour column in place of the default cell
        /// content. Header rows (index -1) are left to default painting.
        /// </summary>
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == this.colorColumnIndex)
            {
                Rectangle rect = e.CellBounds;

                e.PaintBackground(rect, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
                // Insets the swatch by 3 pixels on each side, then shrinks it by 2 more so the
                // border drawn by DrawRectangle stays inside. A 100x20 cell gives 94x14, then
                // 92x12.
                rect.Inflate(-3, -3);
                rect.Width -= 2;
                rect.Height -= 2;

                var col = this.classBreakColors.Colors[e.RowIndex];
                Brush brush = new SolidBrush(col.Color.ToColor());
                try
                {
                    // Non-opaque colours are drawn over a transparency pattern so the alpha is
                    // visible.
                    if (col.Color.Alpha != 255)
                    {
                        e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, rect);
                    }

                    e.Graphics.FillRectangle(
                        brush,
                        rect);

                    e.Graphics.DrawRectangle(
                        this.borderPen,
                        rect);

                    // Suppresses the grid's own painting of this cell.
                    e.Handled = true;
                }
                finally
                {
                    brush?.Dispose();
                }
            }
        }

        /// <summary>
        /// Break-value edits re-sort the class breaks and refresh the grid, since a row may move.
        /// Name edits only notify. Colours are not edited here but through double-click.
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == 0)
            {
                this.classBreakColors.SortClassBreaks();
                this.dataGridView.Refresh();

                this.SettingsChanged?.Invoke(this.classBreakColors);
                return;
            }
            else if (e.ColumnIndex == this.nameColumnIndex)
            {
                this.classBreakColors.SettingsChanged();
                this.SettingsChanged?.Invoke(this.classBreakColors);
            }
        }

        /// <summary>
        /// Opens a colour picker for a colour cell. The new colour is written back, and listeners
        /// notified, only when the dialog returns OK and the colour actually differs.
        /// </summary>
        private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.isReadOnly)
            {
                return;
            }

            if (e.ColumnIndex == this.colorColumnIndex)
            {
                if (e.RowIndex < 0)
                {
                    return;
                }

                var colorPicker = new ColorPickerForm(false, true);

                var col = this.classBreakColors.Colors[e.RowIndex];
                var oldColor = col.Color;
                colorPicker.Color = oldColor.ToColor();
                if (GuiHelpers.ShowDialogEx(colorPicker) == DialogResult.OK)
                {
                    var newColor = new ARGB(colorPicker.Color);
                    if (newColor != oldColor)
                    {
                        col.Color = newColor;
                        this.classBreakColors.SettingsChanged();
                        this.dataGridView.Refresh();
                        this.SettingsChanged?.Invoke(this.classBreakColors);
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates the colours from the current count, ramp and continuous flag. It then
        /// rebinds the grid to Colors so the grid shows the regenerated list.
        /// </summary>
        private void ReCreateClassColors()
        {
            this.classBreakColors.CreateClassColors(
                this.ClassCount,
                this.ColorRamp,
                ColorRampManager.Default.getColorRamp(this.ColorRamp),
                false,
                this.continuous);

            this.dataGridView.DataSource = this.classBreakColors.Colors;

            this.SettingsChanged?.Invoke(this.classBreakColors);
        }

        private int classCount;

        [PropGrid]
        [Category("Classes")]
        public int ClassCount
        {
            get
            {
                return this.classCount;
            }

            set
            {
                // Zero or negative counts are ignored, as is an unchanged value, so only a real
                // change regenerates the colours.
                if (value > 0 && value != this.classCount)
                {
                    this.classCount = value;
                    this.ReCreateClassColors();
                }
            }
        }

        private string colorRamp;

        [Category("Classes")]
        [LibGo.PropertyBag.Helpers.PropGrid]
        [Editor(typeof(ColorRampGridEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ColorRampStringConverter))]
        public string ColorRamp
        {
            get
            {
                return this.colorRamp;
            }

            set
            {
                // Any change of ramp name, including to null, regenerates the colours.
                if (value != this.colorRamp)
                {
                    this.colorRamp = value;
                    this.ReCreateClassColors();
                }
            }
        }

        private bool continuous;

        [Category("Classes")]
        [PropGrid]
        public bool Continuous
        {
            get
            {
                return this.continuous;
            }

            set
            {
                if (value != this.continuous)
                {
                    this.continuous = value;
                    this.ReCreateClassColors();
                }
            }
        }

        /// <summary>
        /// Property edit notifications need no action here, because each property setter already
        /// regenerates and notifies.
        /// </summary>
        public void PropValueEdited(PropBag.APropSpec name)
        {
        }

        public void PropValueEditing(PropBag.APropSpec name)
        {
        }
    }
}
