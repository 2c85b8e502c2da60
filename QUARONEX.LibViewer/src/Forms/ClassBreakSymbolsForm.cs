/*
 * Shows a class-break symbol list in a grid and lets the user edit, delete, regenerate, recolour,
 * import and export the classes. Column 0 holds the break value and column 1 the name, both bound
 * from the designer. After them comes one read-only, owner-drawn preview column for each symbology
 * part, and the constructor adds these. Grid column i maps to symbologyColumns[i - 2]. Operations
 * that rebuild or remove rows first set ClassBreakSymbols to null to detach the grid, then change
 * the settings object, then reassign it. Each change then raises SettingsChanged with the current
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using System.IO;
using QUARONEX.LibViewer.Helpers;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
    public class ClassBreakSymbolsForm : Form, IWaitingForSymbologyChange
    {
        /// <summary>
        /// Passed through to every EditSymbologyHelper this form creates.
        /// </summary>
        private readonly SymbolLists symbolLists;
        /// <summary>
        /// One entry per symbol preview column, in grid order; grid column index minus 2 gives the
        /// position in this array.
        /// </summary>
        private readonly SymbologyColumn[] symbologyColumns;
        /// <summary>
        /// May be null; then the symbology parts come from Symbology's static helpers, and the
        /// quantile handler leaves break values as CreateClassSymbols made them.
        /// </summary>
        private readonly IClassBreakSymbolsInfo info;
        /// <summary>
        /// Parts regenerated by the recreate menu, and by the colour ramp button when there is no
        /// part menu.
        /// </summary>
        private readonly SymbologyPart PrimarySymbologyParts;
        private ClassBreakSymbolsSettings classBreakSymbols;
        /// <summary>
        /// Stays null when there are no symbol columns, which makes button_ApplyColorMap_Click
        /// apply the ramp directly to PrimarySymbologyParts.
        /// </summary>
        private readonly ContextMenuStrip applyColormapMenuStrip;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private ComboBox comboBox_ColorMap;
        private Button button_ApplyColorMap;
        private Button button_deleteSelected;
        private Button button_recreate;
        private Button button_editSelected;
        private DoubleBufferedDataGridView dataGridView_classes;
        private NumericUpDown numericUpDown1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem equidistantToolStripMenuItem;
        private ToolStripMenuItem quantileToolStripMenuItem;
        private Button buttonExport;
        private Button buttonImport;
        private DataGridViewTextBoxColumn Class;
        private DataGridViewTextBoxColumn colName;
        private Button btnShowHelp;

        /// <summary>
        /// Ties one symbology part to the form so that menu item click handlers know which part
        /// they act on.
        /// </summary>
        private sealed class SymbologyColumn
        {
            public readonly ClassBreakSymbolsForm Form;
            public readonly SymbologyPart SymbologyPart;

            public SymbologyColumn(ClassBreakSymbolsForm form, SymbologyPart symbologyPart)
            {
                Form = form;
                SymbologyPart = symbologyPart;
            }

            public void EditSymbol(object sender, EventArgs e)
            {
                Form.EditSymbols(SymbologyPart, null);
            }

            public void ApplyColorRampToSymbols(object sender, EventArgs e)
            {
                Form.ApplyColorRamp(SymbologyPart);
            }
        }

        /// <summary>
        /// Raised after every change made through this form, with the current settings object as
        /// argument.
        /// </summary>
        public delegate void SettingsChangedEventHandler(ClassBreakSymbolsSettings settings);
        public event SettingsChangedEventHandler SettingsChanged;
        readonly Pen borderPen = Pens.Black;

        /// <summary>
        /// Assigning null detaches the grid. A non-null value also syncs the colour ramp combo and
        /// the class count box. That box has Minimum 1, and assigning a Value outside its range
        /// throws, so a non-null value is expected to hold at least one class. AutoGenerateColumns
        /// is turned off so only the designer and constructor columns appear.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ClassBreakSymbolsSettings ClassBreakSymbols
        {
            get { return classBreakSymbols; }
            set
            {
                classBreakSymbols = value;
                if (classBreakSymbols != null)
                {
                    comboBox_ColorMap.SelectedItem = ColorRampManager.Default.getColorRamp(classBreakSymbols.ColorRamp);
                    numericUpDown1.Value = classBreakSymbols.Count;
                }
                dataGridView_classes.AutoGenerateColumns = false;
                dataGridView_classes.DataSource = classBreakSymbols;
                dataGridView_classes.ClearSelection();
            }
        }

        /// <summary>
        /// InitializeComponent must run before the ClassBreakSymbols assignment because the setter
        /// touches the combo, the count box and the grid.
        /// </summary>
        public ClassBreakSymbolsForm(ClassBreakSymbolsSettings classBreakSymbols, SymbolLists symbolLists, IClassBreakSymbolsInfo info)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            new ColorRampComboBoxManager(ColorRampManager.Default.GetColorRampEntries(), comboBox_ColorMap);
            this.symbolLists = symbolLists;
            this.info = info;

            this.dataGridView_classes.CellMouseDoubleClick += dataGridView_CellMouseDoubleClick;
            this.dataGridView_classes.CellEndEdit += dataGridView_CellEndEdit;
            this.dataGridView_classes.CellPainting += dataGridView_CellPainting;

            ClassBreakSymbols = classBreakSymbols;

            // When info is null, classBreakSymbols must be non-null because its SymbologyType is
            // read here and on the next lines.
            PrimarySymbologyParts = info != null ? info.GetPrimarySymbologyParts() : Symbology.GetPrimarySymbologyParts(classBreakSymbols.SymbologyType, false);
            IEnumerable<SymbologyPart> symbologyParts = info != null ? info.GetClassBreakSymbologyParts() : null;
            // A null part list from info also falls back to the parts derived from the settings'
            // symbology type.
            if (symbologyParts == null) symbologyParts = Symbology.GetSymbologyParts(classBreakSymbols.SymbologyType, false);

            var list = new List<SymbologyColumn>();

            foreach (SymbologyPart symbologyPart in symbologyParts)
            {
                list.Add(new SymbologyColumn(this, symbologyPart));
            }
            symbologyColumns = list.ToArray();

            // Preview columns and the per-part colour ramp menu are created only when at least one
            // part exists.
            if (symbologyColumns.Length != 0)
            {
                // The menu is registered in components so Dispose releases it.
                components ??= new Container();
                applyColormapMenuStrip = new LargeIconContextMenuStrip(components) { RenderMode = ToolStripRenderMode.System };
                applyColormapMenuStrip.SuspendLayout();

                foreach (SymbologyColumn symbologyColumn in symbologyColumns)
                {
                    var dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
                    dataGridViewTextBoxColumn.ReadOnly = true;
                    dataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    dataGridViewTextBoxColumn.FillWeight = 50;
                    dataGridViewTextBoxColumn.MinimumWidth = 50;
                    dataGridViewTextBoxColumn.HeaderText = UniqueValueSymbolsForm.GetSymbolHeaderText(symbologyColumn.SymbologyPart);
                    dataGridView_classes.Columns.Add(dataGridViewTextBoxColumn);

                    // Each item carries the column's header text, and its click routes through
                    // SymbologyColumn to ApplyColorRamp with that column's part.
                    applyColormapMenuStrip.Items.Add(dataGridViewTextBoxColumn.HeaderText, null, symbologyColumn.ApplyColorRampToSymbols);
                }
                applyColormapMenuStrip.ResumeLayout(false);
            }
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        /// <summary>
        /// Clears the selection again when the form is shown, since the grid can select its first
        /// cell when it first becomes visible.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            dataGridView_classes.ClearSelection();
            base.OnShown(e);
        }

        /// <summary>
        /// Draws symbol previews for data cells in columns 2 and later. For example, a 100×36 cell
        /// at (0,0) shrinks to (1,1,98,34) and then to 96×32 after the width and height cuts. The
        /// border is drawn inside the cell on that rectangle. If the row's item is null, Handled
        /// stays false and the grid paints the cell normally.
        /// </summary>
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 2)
            {
                var r = e.CellBounds;

                bool isSelected = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;

                e.PaintBackground(r, isSelected);

                r.Inflate(-1, -1);
                r.Width -= 2;
                r.Height -= 2;
                // Row index is used directly as the list index because the grid is bound to this
                // same list.
                ClassBreakSymbol item = classBreakSymbols[e.RowIndex];

                if (item != null)
                {
                    e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, r);

                    item.Symbology.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, getSymbologyPart(e.ColumnIndex),
                e.Graphics, r, Symbology.DisplayDpi, item.Symbology.Transparency,
                true, true);

                    e.Graphics.DrawRectangle(borderPen, r);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Column 2 maps to symbologyColumns[0]. Columns 0 and 1, or indexes past the array, give
        /// 0, which callers treat as "no part".
        /// </summary>
        private SymbologyPart getSymbologyPart(int columnIndex)
        {
            if (columnIndex > 1 && columnIndex - 2 < symbologyColumns.Length)
                return symbologyColumns[columnIndex - 2].SymbologyPart;
            return 0;
        }

        /// <summary>
        /// Regenerates the symbols of the given parts from the selected ramp, keeping the current
        /// class count. Unlike the recreate handlers, it leaves the grid bound and only invalidates
        /// it to repaint the previews. It does nothing when no ramp entry is selected.
        /// </summary>
        public void ApplyColorRamp(SymbologyPart symbologyParts)
        {
            ColorRampEntry colorRampEntry = comboBox_ColorMap.SelectedItem as ColorRampEntry;
            if (colorRampEntry != null)
            {
                classBreakSymbols.CreateClassSymbols(classBreakSymbols.Count, colorRampEntry.Name, colorRampEntry, symbologyParts, false);
                dataGridView_classes.Invalidate();
                SettingsChanged?.Invoke(classBreakSymbols);
            }
        }

        /// <summary>
        /// With a symbology given, only that one is edited. With null, the symbologies come from
        /// the rows of all selected cells whose column maps to symbologyPart. The first collected
        /// symbology is handed to the helper alongside the whole list.
        /// </summary>
        private void EditSymbols(SymbologyPart symbologyPart, Symbology symbology)
        {
            var symbologies = new List<Symbology>();
            if (symbology == null)
            {
                foreach (DataGridViewCell cell in dataGridView_classes.SelectedCells)
                {
                    if (cell.RowIndex >= 0 && cell.ColumnIndex >= 2 && getSymbologyPart(cell.ColumnIndex) == symbologyPart)
                        symbologies.Add(((ClassBreakSymbol)dataGridView_classes.Rows[cell.RowIndex].DataBoundItem).Symbology);
                }
            }
            else
            {
                symbologies.Add(symbology);
            }
            if (symbologies.Count > 0)
                new EditSymbologyHelper(symbologies, symbologies[0], symbologyPart, symbolLists, this);
        }

        /// <summary>
        /// Gathers the distinct parts among the selected preview cells. With none it returns. With
        /// exactly one it edits directly. With several it pops up a menu of those parts, in column
        /// order, whose items call EditSymbols for their part.
        /// </summary>
        private void button_editSelected_Click(object sender, EventArgs e)
        {
            var uniqueList = new UniqueList<SymbologyPart>();
            ContextMenuStrip contextMenuStrip;
            foreach (DataGridViewCell cell in dataGridView_classes.SelectedCells)
            {
                if (cell.RowIndex >= 0 && cell.ColumnIndex >= 2)
                {
                    SymbologyPart symbologyPart = getSymbologyPart(cell.ColumnIndex);
                    if (symbologyPart != 0)
                        uniqueList.Add(symbologyPart);
                }
            }

            if (uniqueList.Count == 0) return;
            if (uniqueList.Count == 1)
            {
                EditSymbols(uniqueList.GetFirst(), null);
                return;
            }

            contextMenuStrip = new LargeIconContextMenuStrip(components) { RenderMode = ToolStripRenderMode.System };
            foreach (SymbologyColumn symbologyColumn in symbologyColumns)
            {
                if (uniqueList.Contains(symbologyColumn.SymbologyPart))
                {
                    string symbolHeaderText = UniqueValueSymbolsForm.GetSymbolHeaderText(symbologyColumn.SymbologyPart);
                    contextMenuStrip.Items.Add(symbolHeaderText, null, symbologyColumn.EditSymbol);
                }
            }
            contextMenuStrip.Show(button_editSelected, new System.Drawing.Point(button_editSelected.Width, 0));
            // The popup is disposed once it closes, so each click builds a fresh one.
            contextMenuStrip.DisposeContextMenuWhenClosed();
        }

        /// <summary>
        /// Comparison for a descending sort, e.g. {1, 4, 2} sorts to {4, 2, 1}.
        /// </summary>
        private static int compareInversed(int a, int b)
        {
            return b.CompareTo(a);
        }

        /// <summary>
        /// Counts only whole selected rows, not single cells. When every row is selected an error
        /// is shown instead, so at least one class remains; with zero rows, 0 equals 0 and the
        /// error also appears.
        /// </summary>
        private void deleteSelected()
        {
            if (dataGridView_classes.SelectedRows.Count == dataGridView_classes.Rows.Count)
                MessageBoxEx.Show(ResLibViewerStrings.Can_not_delete_all_values_, ResLibViewerStrings.Delete,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            else if (dataGridView_classes.SelectedRows.Count > 0)
            {
                var selectedIndexes = new int[dataGridView_classes.SelectedRows.Count];
                int count = 0;
                foreach (DataGridViewRow row in dataGridView_classes.SelectedRows)
                    selectedIndexes[count++] = row.Index;
                // Removing from the highest index down keeps the remaining indexes valid: selected
                // {1, 3} removes 3 and then 1, whereas ascending order would remove 1 and then hit
                // the old row 4.
                Array.Sort(selectedIndexes, compareInversed);

                var settings = this.classBreakSymbols;
                // Detaching the grid keeps the binding from reacting to each RemoveAt while rows
                // are removed.
                this.ClassBreakSymbols = null;
                foreach (int i in selectedIndexes)
                    settings.RemoveAt(i);
                settings.SettingsChanged();
                this.ClassBreakSymbols = settings;
                SettingsChanged?.Invoke(classBreakSymbols);
            }
        }

        /// <summary>
        /// Marks the key as handled so the grid does not process Delete itself after the form's own
        /// deletion.
        /// </summary>
        private void dataGridView_classes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                deleteSelected();
            }
        }

        /// <summary>
        /// Ignores header cells and the value and name columns; otherwise edits just that row's
        /// symbology for the clicked column's part.
        /// </summary>
        private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 2) return;
            EditSymbols(getSymbologyPart(e.ColumnIndex), ((ClassBreakSymbol)dataGridView_classes.Rows[e.RowIndex].DataBoundItem).Symbology);
        }

        /// <summary>
        /// Refresh repaints the previews, which are drawn from the symbologies just changed.
        /// </summary>
        public void SymbolsChanged(EditSymbologyHelper helper)
        {            
            classBreakSymbols.SettingsChanged();
            dataGridView_classes.Refresh();
            SettingsChanged?.Invoke(classBreakSymbols);
        }

        /// <summary>
        /// Column 0 is the break value, so the list is re-sorted and the grid refreshed because the
        /// edited row may move. Column 1 is the name and only marks the settings changed. The
        /// preview columns are read-only and never reach here through editing.
        /// </summary>
        private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;
            if (e.ColumnIndex == 0)
            {
                classBreakSymbols.SortClassBreaks();
                dataGridView_classes.Refresh();
                SettingsChanged?.Invoke(classBreakSymbols);
            }
            else if (e.ColumnIndex == 1)
            {
                classBreakSymbols.SettingsChanged();
                SettingsChanged?.Invoke(classBreakSymbols);
            }
        }

        private void button_deleteSelected_Click(object sender, EventArgs e)
        {
            deleteSelected();
        }

        /// <summary>
        /// Requires a selected ramp entry. With a part menu present, the user picks the part from
        /// it; otherwise the primary parts are recoloured at once.
        /// </summary>
        private void button_ApplyColorMap_Click(object sender, EventArgs e)
        {
            if (comboBox_ColorMap.SelectedItem is ColorRampEntry)
            {
                if (applyColormapMenuStrip == null)
                    ApplyColorRamp(PrimarySymbologyParts);
                else
                    applyColormapMenuStrip.Show(button_ApplyColorMap, new System.Drawing.Point(button_ApplyColorMap.Width, 0));
            }
        }

        /// <summary>
        /// Opens the menu holding the equidistant and quantile commands, beside the button.
        /// </summary>
        private void button_recreate_Click(object sender, EventArgs e)
        {
            contextMenuStrip1.Show(button_recreate, new System.Drawing.Point(button_recreate.Width, 0));
        }

        /// <summary>
        /// Rebuilds the class list with the count from numericUpDown1, the selected ramp and the
        /// primary parts. Reassigning the settings afterwards rebinds the grid and resyncs the
        /// combo and count box.
        /// </summary>
        private void equidistantToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorRampEntry colorRampEntry = comboBox_ColorMap.SelectedItem as ColorRampEntry;
            if (colorRampEntry != null)
            {
                var settings = classBreakSymbols;
                this.ClassBreakSymbols = null;
                settings.CreateClassSymbols((int)numericUpDown1.Value, colorRampEntry.Name, colorRampEntry, PrimarySymbologyParts, true);
                this.ClassBreakSymbols = settings;
                SettingsChanged?.Invoke(classBreakSymbols);
            }
        }

        /// <summary>
        /// First builds the classes exactly as the equidistant command does, then overwrites their
        /// break values with info's quantiles. The quantiles are used only when their count
        /// matches, e.g. 5 classes and 5 quantiles. Otherwise, or when info is null, the values
        /// from CreateClassSymbols stay.
        /// </summary>
        private void quantileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorRampEntry colorRampEntry = comboBox_ColorMap.SelectedItem as ColorRampEntry;
            if (colorRampEntry != null)
            {
                var settings = classBreakSymbols;
                this.ClassBreakSymbols = null;
                settings.CreateClassSymbols((int)numericUpDown1.Value, colorRampEntry.Name, colorRampEntry, PrimarySymbologyParts, true);
                double[] quantiles = info?.GetQuantileClassBreaks(settings.Count);
                if (quantiles != null && quantiles.Length == settings.Count)
                {
                    for (int i = 0; i < quantiles.Length; i++)
                        settings[i].ClassBreak = quantiles[i];
                }
                this.ClassBreakSymbols = settings;
                SettingsChanged?.Invoke(classBreakSymbols);
            }
        }

        /// <summary>
        /// Handling this event replaces the grid's default error dialog with a log entry.
        /// </summary>
        private void dataGridView_classes_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            GlobalLog.LogError(e.Exception);
        }

        /// <summary>
        /// Column 0 shows the label from GetClassLabel instead of the raw break value. While any
        /// grid cell is in edit mode the raw value is shown, so editing works on the number itself.
        /// </summary>
        private void dataGridView_classes_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (ClassBreakSymbols != null && e.ColumnIndex == 0 && !dataGridView_classes.IsCurrentCellInEditMode)
            {
                e.Value = ClassBreakSymbols.GetClassLabel(e.RowIndex);
            }
        }

        /// <summary>
        /// Writes the current settings, as produced by Create, under a "ClassBreakSymbols" element.
        /// The chosen file's directory is passed to the export settings.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            string fileName = GuiHelpers.BrowseSaveFile("(*.xml)|*.xml", "xml", null, "LayerSymbologies", "ClassBreakSymbols", true, true);
            if (!string.IsNullOrEmpty(fileName))
            {
                var settings = new ExportImportSettings(Path.GetDirectoryName(fileName), false, true);
                var doc = XmlHelper.CreateEmptyDoc();
                XmlHelper.exportValue(settings, doc, doc, "ClassBreakSymbols", classBreakSymbols.Create());
                doc.Save(fileName);
            }
        }

        /// <summary>
        /// Reads the "ClassBreakSymbols" node and rejects settings whose symbology type differs
        /// from the current one. The preview columns built in the constructor are not rebuilt here.
        /// A matching import is wrapped in a new settings object and bound.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            string fileName = GuiHelpers.BrowseFile("(*.xml)|*.xml", 1, null, "LayerSymbologies");
            if (!string.IsNullOrEmpty(fileName))
            {
                var importErrorLogger = new ImportErrorLogger();
                var root = XmlHelper.LoadFromFile(fileName, out ExportImportSettings importSettings);
                XmlNode root2 = root.SelectSingleNode("ClassBreakSymbols");
                var newSettings = QUARONEX.LibGo.Drawing.Vector.ClassBreakSymbols.ImportFromXml(importSettings, root2, importErrorLogger);
                if (newSettings.SymbologyType != classBreakSymbols.SymbologyType)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Different_symbol_types_selected_, buttonImport.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                }
                else
                {
                    ClassBreakSymbols = new ClassBreakSymbolsSettings(newSettings);
                    SettingsChanged?.Invoke(classBreakSymbols);
                }
            }
        }

        /// <summary>
        /// components owns the designer menu and the constructor's colour ramp menu, so disposing
        /// it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Class column binds to ClassBreak and colName to Name, the count box
        /// starts at and is limited below by 1, and sizes and texts come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ClassBreakSymbolsForm));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.buttonExport = new Button();
            this.buttonImport = new Button();
            this.button_ApplyColorMap = new Button();
            this.comboBox_ColorMap = new ComboBox();
            this.panel1 = new Panel();
            this.numericUpDown1 = new NumericUpDown();
            this.button_recreate = new Button();
            this.button_editSelected = new Button();
            this.button_deleteSelected = new Button();
            this.dataGridView_classes = new DoubleBufferedDataGridView();
            this.Class = new DataGridViewTextBoxColumn();
            this.colName = new DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.equidistantToolStripMenuItem = new ToolStripMenuItem();
            this.quantileToolStripMenuItem = new ToolStripMenuItem();
            this.btnShowHelp = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)this.numericUpDown1).BeginInit();
            ((ISupportInitialize)this.dataGridView_classes).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.buttonExport, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.buttonImport, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.button_ApplyColorMap, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboBox_ColorMap, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.button_editSelected, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.button_deleteSelected, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnShowHelp, 0, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // buttonExport
            // 
            resources.ApplyResources(this.buttonExport, "buttonExport");
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new EventHandler(this.buttonExport_Click);
            // 
            // buttonImport
            // 
            resources.ApplyResources(this.buttonImport, "buttonImport");
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
            // 
            // button_ApplyColorMap
            // 
            resources.ApplyResources(this.button_ApplyColorMap, "button_ApplyColorMap");
            this.button_ApplyColorMap.Name = "button_ApplyColorMap";
            this.button_ApplyColorMap.UseVisualStyleBackColor = true;
            this.button_ApplyColorMap.Click += new EventHandler(this.button_ApplyColorMap_Click);
            // 
            // comboBox_ColorMap
            // 
            this.comboBox_ColorMap.DrawMode = DrawMode.OwnerDrawFixed;
            this.comboBox_ColorMap.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_ColorMap.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_ColorMap, "comboBox_ColorMap");
            this.comboBox_ColorMap.Name = "comboBox_ColorMap";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.numericUpDown1);
            this.panel1.Controls.Add(this.button_recreate);
            this.panel1.Name = "panel1";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // button_recreate
            // 
            resources.ApplyResources(this.button_recreate, "button_recreate");
            this.button_recreate.Name = "button_recreate";
            this.button_recreate.UseVisualStyleBackColor = true;
            this.button_recreate.Click += new EventHandler(this.button_recreate_Click);
            // 
            // button_editSelected
            // 
            resources.ApplyResources(this.button_editSelected, "button_editSelected");
            this.button_editSelected.Name = "button_editSelected";
            this.button_editSelected.UseVisualStyleBackColor = true;
            this.button_editSelected.Click += new EventHandler(this.button_editSelected_Click);
            // 
            // button_deleteSelected
            // 
            resources.ApplyResources(this.button_deleteSelected, "button_deleteSelected");
            this.button_deleteSelected.Name = "button_deleteSelected";
            this.button_deleteSelected.UseVisualStyleBackColor = true;
            this.button_deleteSelected.Click += new EventHandler(this.button_deleteSelected_Click);
            // 
            // dataGridView_classes
            // 
            this.dataGridView_classes.AllowUserToAddRows = false;
            this.dataGridView_classes.AllowUserToDeleteRows = false;
            this.dataGridView_classes.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_classes, "dataGridView_classes");
            this.dataGridView_classes.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_classes.Columns.AddRange(new DataGridViewColumn[] { this.Class, this.colName });
            this.dataGridView_classes.Name = "dataGridView_classes";
            this.dataGridView_classes.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView_classes.RowTemplate.Height = 36;
            this.dataGridView_classes.CellFormatting += new DataGridViewCellFormattingEventHandler(this.dataGridView_classes_CellFormatting);
            this.dataGridView_classes.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_classes_DataError);
            this.dataGridView_classes.KeyDown += new KeyEventHandler(this.dataGridView_classes_KeyDown);
            // 
            // Class
            // 
            this.Class.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Class.DataPropertyName = "ClassBreak";
            resources.ApplyResources(this.Class, "Class");
            this.Class.Name = "Class";
            // 
            // colName
            // 
            this.colName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colName.DataPropertyName = "Name";
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.equidistantToolStripMenuItem, this.quantileToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // equidistantToolStripMenuItem
            // 
            this.equidistantToolStripMenuItem.Name = "equidistantToolStripMenuItem";
            resources.ApplyResources(this.equidistantToolStripMenuItem, "equidistantToolStripMenuItem");
            this.equidistantToolStripMenuItem.Click += new EventHandler(this.equidistantToolStripMenuItem_Click);
            // 
            // quantileToolStripMenuItem
            // 
            this.quantileToolStripMenuItem.Name = "quantileToolStripMenuItem";
            resources.ApplyResources(this.quantileToolStripMenuItem, "quantileToolStripMenuItem");
            this.quantileToolStripMenuItem.Click += new EventHandler(this.quantileToolStripMenuItem_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // ClassBreakSymbolsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView_classes);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimizeBox = false;
            this.Name = "ClassBreakSymbolsForm";
            this.ShowIcon = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)this.numericUpDown1).EndInit();
            ((ISupportInitialize)this.dataGridView_classes).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
