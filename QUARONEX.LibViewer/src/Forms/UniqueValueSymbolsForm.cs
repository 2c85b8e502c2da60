/*
 * Edits a list of unique-value symbol classes in a grid whose columns 0 and 1 are bound to Value
 * and Name, followed by one read-only, owner-painted column per symbology part, built in the
 * constructor. Every edit changes uniqueValueSymbols, then calls its SettingsChanged() and raises
 * the form's SettingsChanged event so listeners get the whole list. Adding and deleting rows
 * suspend binding, detach the grid through the UniqueValueSymbols setter, change the list and then
 * reattach it. Reload and import instead replace the list with a new settings object. Symbol edits
 * are handed to EditSymbologyHelper with this form as the IWaitingForSymbologyChange target, and
 * SymbolsChanged republishes the list.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Vector.UI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Forms
{
    public partial class UniqueValueSymbolsForm : Form, IWaitingForSymbologyChange
    {
        /// <summary>
        /// Setting this rebinds the grid; null detaches it. AutoGenerateColumns is off so only the
        /// designer's Value/Name columns and the added symbol columns appear. ignoreCellValidating
        /// is raised for the rebind so the duplicate/empty checks in CellValidating don't run
        /// against a half-bound grid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UniqueValueSymbolsSettings UniqueValueSymbols
        {
            get
            {
                return this.uniqueValueSymbols;
            }
            set
            {
                ignoreCellValidating = true;
                try
                {
                    this.uniqueValueSymbols = value;
                    this.dataGridView_classes.AutoGenerateColumns = false;
                    this.dataGridView_classes.DataSource = this.uniqueValueSymbols;
                    this.dataGridView_classes.ClearSelection();
                }
                finally
                {
                    ignoreCellValidating = false;
                }
            }
        }

        /// <summary>
        /// One entry per symbol column, in grid order, so grid column 2 + i shows
        /// symbologyColumns[i].SymbologyPart.
        /// </summary>
        readonly SymbologyColumn[] symbologyColumns;

        /// <summary>
        /// Ties a SymbologyPart to event-handler methods so a menu item can act on that one part.
        /// </summary>
        class SymbologyColumn
        {
            public readonly UniqueValueSymbolsForm Form;
            public readonly SymbologyPart SymbologyPart;

            public SymbologyColumn(UniqueValueSymbolsForm form, SymbologyPart symbologyPart)
            {
                this.Form = form;
                this.SymbologyPart = symbologyPart;
            }

            public void EditSymbol(object sender, EventArgs e)
            {
                Form.EditSymbols(SymbologyPart);
            }

            public void ApplyColorRampToSymbols(object sender, EventArgs e)
            {
                Form.ApplyColorRamp(SymbologyPart);
            }
        }

        /// <summary>
        /// Symbol lists handed to every EditSymbologyHelper opened from this form.
        /// </summary>
        readonly SymbolLists symbolLists;


        /// <summary>
        /// Clears the selection that binding leaves on the first row, so ApplyColorRamp starts in
        /// its all-rows mode.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            this.dataGridView_classes.ClearSelection();
            base.OnShown(e);
        }

        /// <summary>
        /// If the user closes while a cell is still being edited, EndEdit commits it. For the Value
        /// column the same duplicate and empty checks as CellValidating are repeated. The form
        /// closes either way, because e.Cancel is never set; a failed check only shows a message
        /// and skips publishing the change.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (this.dataGridView_classes.IsCurrentCellInEditMode && this.dataGridView_classes.EndEdit())
            {
                bool doChange = true;
                if (this.dataGridView_classes.CurrentCell.ColumnIndex == 0)
                {
                    string val = this.dataGridView_classes.CurrentCell.FormattedValue as string;
                    if (ValueAlreadyExists(this.dataGridView_classes.CurrentCell.RowIndex, val))
                    {
                        doChange = false;
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__already_exists_, val), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    }
                    if (string.IsNullOrEmpty(val))
                    {
                        doChange = false;
                        MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__is_not_a_valid_value_, "\"" + val + "\""), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    }
                }
                if (doChange)
                {
                    // Pushes the pending edit into the bound item before the list is reported as
                    // changed.
                    this.BindingContext[this.dataGridView_classes.DataSource].EndCurrentEdit();
                    this.uniqueValueSymbols.SettingsChanged();
                    if (this.SettingsChanged != null)
                        this.SettingsChanged(this.uniqueValueSymbols);
                }
            }
            base.OnFormClosing(e);
        }

        public delegate void SettingsChangedEventHandler(UniqueValueSymbolsSettings classes);
        public event SettingsChangedEventHandler SettingsChanged;

        UniqueValueSymbolsSettings uniqueValueSymbols;
        /// <summary>
        /// May be null; then Add New is disabled, Reload does nothing and the symbology parts come
        /// from Symbology's static defaults for the list's SymbologyType.
        /// </summary>
        readonly IUniqueValueSymbolsComputer comp;
        /// <summary>
        /// Parts given random symbols on Add New and colored by Apply Color Map when no symbol
        /// columns exist.
        /// </summary>
        readonly SymbologyPart PrimarySymbologyParts;
        /// <summary>
        /// A shared system pen, so the form doesn't dispose it.
        /// </summary>
        readonly Pen borderPen = Pens.Black;
        bool ignoreCellValidating = false;
        /// <summary>
        /// Null when there are no symbol columns; button_ApplyColorMap_Click tests that to choose
        /// between showing the menu and coloring PrimarySymbologyParts directly.
        /// </summary>
        readonly ContextMenuStrip applyColormapMenuStrip;

        /// <summary>
        /// InitializeComponent must run first, since everything after it uses the designer's
        /// controls. The list is bound before the symbol columns are added, and those columns are
        /// appended after the two designer columns, which is what makes getSymbologyPart's offset
        /// of 2 hold.
        /// </summary>
        public UniqueValueSymbolsForm(UniqueValueSymbolsSettings uniqueValueSymbols, SymbolLists symbolLists, IUniqueValueSymbolsComputer comp)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            new ColorRampComboBoxManager(ColorRampManager.Default.GetColorRampEntries(), this.comboBox_ColorMap);
            this.comboBox_ColorMap.SelectedIndex = 0;
            this.symbolLists = symbolLists;

            this.UniqueValueSymbols = uniqueValueSymbols;
            this.comp = comp;
            this.buttonAddNew.Enabled = this.comp != null;

            // comp, when present, decides both the primary parts and the per-column parts;
            // otherwise both come from the list's SymbologyType.
            PrimarySymbologyParts = (comp != null) ? comp.GetPrimarySymbologyParts() : Symbology.GetPrimarySymbologyParts(uniqueValueSymbols.SymbologyType, false);

            var symbologyParts = (comp != null) ? comp.GetUniqueValueSymbologyParts() : null;

            if (symbologyParts == null)
                symbologyParts = Symbology.GetSymbologyParts(uniqueValueSymbols.SymbologyType, false);

            List<SymbologyColumn> columns = new List<SymbologyColumn>();
            foreach (var symbologyPart in symbologyParts)
            {
                columns.Add(new SymbologyColumn(this, symbologyPart));
            }
            this.symbologyColumns = columns.ToArray();

            // The menu is added to components, created here if the designer didn't, so it is
            // disposed with the form by Dispose.
            if (this.symbologyColumns.Length > 0)
            {
                if (this.components == null)
                    this.components = new System.ComponentModel.Container();
                this.applyColormapMenuStrip = new LargeIconContextMenuStrip(this.components);
                this.applyColormapMenuStrip.RenderMode = ToolStripRenderMode.System;
                this.applyColormapMenuStrip.SuspendLayout();
                foreach (var sc in this.symbologyColumns)
                {
                    DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                    col.ReadOnly = true;
                    col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                    col.FillWeight = 50F;
                    col.MinimumWidth = 50;
                    col.HeaderText = GetSymbolHeaderText(sc.SymbologyPart);

                    this.dataGridView_classes.Columns.Add(col);

                    // One menu entry per symbol column, labelled like its header; clicking it
                    // colors only that part.
                    this.applyColormapMenuStrip.Items.Add(col.HeaderText, null, sc.ApplyColorRampToSymbols);
                }
                this.applyColormapMenuStrip.ResumeLayout(false);
            }



            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
        }

        /// <summary>
        /// Parts without a case here, including None, get the generic Symbol label.
        /// </summary>
        public static string GetSymbolHeaderText(SymbologyPart symbologyPart)
        {
            switch (symbologyPart)
            {
                case SymbologyPart.FillBrush: return ResLibViewerStrings.Fill_Symbol;
                case SymbologyPart.LinePen: return ResLibViewerStrings.Line_Symbol;
                case SymbologyPart.PointSymbol: return ResLibViewerStrings.Point_Symbol;
                case SymbologyPart.Labeling: return ResLibViewerStrings.Label_Symbol;
                case SymbologyPart.PointSymbol3D: return ResLibViewerStrings.Point_Symbol_3D;
                case SymbologyPart.LabelPlacement3D: return ResLibViewerStrings.Label_Style_3D;
                case SymbologyPart.TopMaterial3D: return ResLibViewerStrings.Top_Material_3D;
                case SymbologyPart.SideMaterial3D: return ResLibViewerStrings.Side_Material_3D;
                case SymbologyPart.LineSymbol3D: return ResLibViewerStrings.Line_Symbol_3D;
            }
            return ResLibViewerStrings.Symbol;
        }

        /// <summary>
        /// With more than one selected row the ramp is spread over just those rows in grid order at
        /// position i/(n-1): three selected rows get 0, 0.5 and 1.0, and n &gt; 1 keeps the divisor
        /// nonzero. With zero or one row selected, the list's own ApplyColorRamp colors all
        /// entries. Grid row r is assumed to be list entry r.
        /// </summary>
        public void ApplyColorRamp(SymbologyPart symbologyParts)
        {
            // Anything other than a ColorRampEntry in the combo box gives null, and the method
            // then does nothing.
            ColorRamp colorMap = this.comboBox_ColorMap.SelectedItem as Helpers.ColorRampEntry;
            if (colorMap != null)
            {
                if (this.dataGridView_classes.SelectedRows.Count > 1)
                {
                    // this is if x rows are selected then the color map is only applied to the value symbols of all these selected rows and not for all row
                    int selectionCount = this.dataGridView_classes.SelectedRows.Count;
                    int selectionIndex = 0;
                    for (int r = 0; r < this.uniqueValueSymbols.Count; r++)
                    {
                        if (this.dataGridView_classes.Rows[r].Selected)
                        {
                            ColorValue color = colorMap.getColor(selectionIndex++ / (selectionCount - 1.0));
                            this.uniqueValueSymbols[r].Symbology.SetSymbolColor(color.ToColor(), "UniqueValueSymbol", symbologyParts, false);
                        }
                    }
                    this.uniqueValueSymbols.SettingsChanged();
                }
                else
                {
                    this.uniqueValueSymbols.ApplyColorRamp(colorMap, symbologyParts);
                }
                // Invalidate repaints the owner-drawn previews with the new colors.
                this.dataGridView_classes.Invalidate();
                if (SettingsChanged != null)
                    SettingsChanged(uniqueValueSymbols);
            }
        }

        /// <summary>
        /// With an explicit symbology only that one is edited. Otherwise every selected cell in a
        /// symbol column showing symbologyPart adds its row's symbology, and the first one found is
        /// passed as the template. If nothing matched, no editor opens.
        /// </summary>
        void EditSymbols(SymbologyPart symbologyPart, Symbology symbology = null)
        {
            List<Symbology> symbologies = new List<Symbology>();
            if (symbology == null)
            {
                foreach (DataGridViewCell cell in this.dataGridView_classes.SelectedCells)
                {
                    if (cell.RowIndex >= 0 && cell.ColumnIndex >= 2)
                    {
                        SymbologyPart sp = getSymbologyPart(cell.ColumnIndex);
                        if (sp == symbologyPart)
                            symbologies.Add(((UniqueValueSymbolSettings)this.dataGridView_classes.Rows[cell.RowIndex].DataBoundItem).Symbology);
                    }
                }
            }
            else symbologies.Add(symbology);

            if (symbologies.Count > 0)
                new EditSymbologyHelper(symbologies, symbologies[0], symbologyPart, this.symbolLists, this);
        }

        /// <summary>
        /// Collects the parts of the selected symbol cells, ignoring Value/Name cells. With one
        /// part the editor opens directly; with several, a throwaway menu listing only those parts
        /// in column order appears at the button's right edge and is disposed when closed.
        /// </summary>
        private void button_editSelected_Click(object sender, EventArgs e)
        {
            UniqueList<SymbologyPart> symbologyParts = new UniqueList<SymbologyPart>();
            foreach (System.Windows.Forms.DataGridViewCell cell in this.dataGridView_classes.SelectedCells)
            {
                if (cell.RowIndex >= 0 && cell.ColumnIndex >= 2)
                {
                    symbologyParts.Add(getSymbologyPart(cell.ColumnIndex));
                }
            }

            if (symbologyParts.Count == 0)
                return;
            else if (symbologyParts.Count == 1)
            {
                this.EditSymbols(symbologyParts.GetFirst(), null);
            }
            else
            {
                ContextMenuStrip applyColormapMenuStrip = new LargeIconContextMenuStrip(this.components);
                applyColormapMenuStrip.RenderMode = ToolStripRenderMode.System;
                foreach (var sc in this.symbologyColumns)
                {
                    if (symbologyParts.Contains(sc.SymbologyPart))
                    {
                        string headerText = GetSymbolHeaderText(sc.SymbologyPart);
                        applyColormapMenuStrip.Items.Add(headerText, null, sc.EditSymbol);
                    }
                }
                applyColormapMenuStrip.Show(this.button_editSelected, new Point(this.button_editSelected.Width, 0));
                applyColormapMenuStrip.DisposeContextMenuWhenClosed();
            }
        }

        /// <summary>
        /// Double-clicking a symbol cell edits only that row's symbology; header cells (row -1) and
        /// the Value/Name columns are ignored.
        /// </summary>
        private void dataGridView_classes_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 2)
                return;
            EditSymbols(getSymbologyPart(e.ColumnIndex), ((UniqueValueSymbolSettings)this.dataGridView_classes.Rows[e.RowIndex].DataBoundItem).Symbology);
        }

        SymbologyPart getSymbologyPart(int columnIndex)
        {
            // Column layout: 0 is Value, 1 is Name, and symbol columns start at 2 in
            // symbologyColumns order. Any index outside that range maps to SymbologyPart.None.
            columnIndex -= 2;
            if (columnIndex >= 0 && columnIndex < symbologyColumns.Length)
            {
                return symbologyColumns[columnIndex].SymbologyPart;
            }
            return SymbologyPart.None;
        }

        /// <summary>
        /// Refresh repaints at once so the owner-drawn previews show the edited symbols before
        /// listeners are told.
        /// </summary>
        public void SymbolsChanged(EditSymbologyHelper helper)
        {
            this.uniqueValueSymbols.SettingsChanged();
            this.dataGridView_classes.Refresh();
            if (SettingsChanged != null)
                SettingsChanged(this.uniqueValueSymbols);
        }

        /// <summary>
        /// Owner-draws every symbol cell of a data row. The rectangle shrinks by 1 per side and
        /// then by 2 more in each size, so a 100x36 cell draws a 96x32 preview with its border. The
        /// transparency brush fill goes under the preview, and Handled stops the grid from painting
        /// the cell's own content. A null entry falls back to default painting.
        /// </summary>
        private void dataGridView_classes_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex > 1)
            {
                Rectangle bounds = e.CellBounds;

                //paint background
                e.PaintBackground(bounds, (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected);
                bounds.Inflate(-1, -1);; // Border
                bounds.Width -= 2;
                bounds.Height -= 2;

                // Assumes grid row index equals list index, as the binding keeps them.
                var symbolSettings = this.uniqueValueSymbols[e.RowIndex];
                if (symbolSettings != null)
                {
                    e.Graphics.FillRectangle(DrawingHelpers.TranspBrush, bounds);
                    symbolSettings.Symbology.DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, getSymbologyPart(e.ColumnIndex), e.Graphics, bounds, Symbology.DisplayDpi, symbolSettings.Symbology.Transparency, true, true);
                    e.Graphics.DrawRectangle(borderPen, bounds);// box around new symbol just to see whats selected
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Descending comparison, used to sort row indexes from last to first.
        /// </summary>
        private static int compareInversed(int a, int b)
        {
            return b.CompareTo(a);
        }

        /// <summary>
        /// Indexes are removed from highest to lowest: for selected rows 1 and 3, row 3 goes first
        /// and row 1 still points at the same item, whereas removing 1 first would shift old row 3
        /// to 2. Binding is suspended and the grid detached while the list changes, then reattached
        /// to the same list.
        /// </summary>
        private void deleteSelected()
        {
            if (this.dataGridView_classes.SelectedRows.Count > 0)
            {
                int[] rowIndexes = new int[this.dataGridView_classes.SelectedRows.Count];
                int index = 0;
                foreach (DataGridViewRow row in this.dataGridView_classes.SelectedRows)
                    rowIndexes[index++] = row.Index;
                Array.Sort(rowIndexes, compareInversed); // remove from the back so the indexes are still valid

                UniqueValueSymbolsSettings vals = this.uniqueValueSymbols;
                this.BindingContext[this.dataGridView_classes.DataSource].SuspendBinding();
                UniqueValueSymbols = null;
                foreach (var index2 in rowIndexes)
                {
                    vals.RemoveAt(index2);
                }
                vals.SettingsChanged();
                UniqueValueSymbols = vals;
                if (SettingsChanged != null)
                    SettingsChanged(this.uniqueValueSymbols);
                this.BindingContext[this.dataGridView_classes.DataSource].ResumeBinding();
            }
        }

        /// <summary>
        /// Delete is handled here and marked Handled so the grid's own delete handling doesn't also
        /// act.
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
        /// An empty or cancelled prompt does nothing. ContainsKey reports the matching existing
        /// key, which is the one named in the message. The new entry has a null name and a random
        /// symbology for PrimarySymbologyParts, and is added with the same detach, change, reattach
        /// sequence used by deleteSelected.
        /// </summary>
        private void buttonAddNew_Click(object sender, EventArgs e)
        {
            string newVal = GuiHelpers.GetUserString(ResLibViewerStrings.NewValue, "");
            if (!string.IsNullOrEmpty(newVal))
            {
                string alreadyExists;
                if (this.uniqueValueSymbols.Create().ContainsKey(newVal, out alreadyExists))
                {
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__already_exists_, alreadyExists), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }

                UniqueValueSymbolsSettings vals = this.uniqueValueSymbols;
                this.BindingContext[this.dataGridView_classes.DataSource].SuspendBinding();
                UniqueValueSymbols = null;
                vals.Add(new UniqueValueSymbolSettings(newVal, null, Symbology.GetRandomSymbology(PrimarySymbologyParts)));
                vals.SettingsChanged();
                UniqueValueSymbols = vals;
                if (SettingsChanged != null)
                    SettingsChanged(this.uniqueValueSymbols);
                this.BindingContext[this.dataGridView_classes.DataSource].ResumeBinding();
            }
        }

        /// <summary>
        /// Works on a copy so the displayed list is untouched unless something changed. When
        /// ComputeUniqueValues succeeds and reports unused ids, the user may remove them, which
        /// also counts as a change. Only a change replaces the bound list and raises
        /// SettingsChanged.
        /// </summary>
        private void buttonReload_Click(object sender, EventArgs e)
        {
            if (this.comp != null)
            {
                UniqueValueSymbols uvs = QUARONEX.LibGo.Drawing.Vector.UniqueValueSymbols.CreateCopy(this.uniqueValueSymbols.Create());
                bool changed;
                string[] removeSlibIds;
                var res = this.comp.ComputeUniqueValues(uvs, out changed, true, out removeSlibIds);
                if (res && removeSlibIds.Length > 0)
                {
                    if (MessageBoxEx.Show(ResLibViewerStrings.Do_you_want_to_remove_symbols_that_are_currently_not_being_used_,
                      Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                    {
                        foreach (var removeSlibId in removeSlibIds)
                            uvs.Remove(removeSlibId);
                        changed = true;
                    }
                }
                if (changed)
                {
                    UniqueValueSymbols = new UniqueValueSymbolsSettings(uvs);
                    if (SettingsChanged != null)
                        SettingsChanged(this.uniqueValueSymbols);
                }                
            }
        }

        private void button_deleteSelected_Click(object sender, EventArgs e)
        {
            this.deleteSelected();
        }

        /// <summary>
        /// Without symbol columns the ramp colors PrimarySymbologyParts straight away; with them a
        /// menu asks which part to color.
        /// </summary>
        private void button_ApplyColorMap_Click(object sender, EventArgs e)
        {
            if (this.comboBox_ColorMap.SelectedItem is Helpers.ColorRampEntry)
            {
                if (applyColormapMenuStrip == null)
                    ApplyColorRamp(PrimarySymbologyParts);
                else applyColormapMenuStrip.Show(this.button_ApplyColorMap, new Point(this.button_ApplyColorMap.Width, 0));
            }
        }

        /// <summary>
        /// Publishes after every finished cell edit, whether or not the value differs.
        /// </summary>
        private void dataGridView_classes_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.uniqueValueSymbols.SettingsChanged();
            if (SettingsChanged != null)
                SettingsChanged(this.uniqueValueSymbols);
        }

        /// <summary>
        /// Setting Cancel keeps the cell in edit mode until the value passes. The Value column must
        /// be unique among the other rows and nonempty; a value failing both checks gets both
        /// messages.
        /// </summary>
        private void dataGridView_classes_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (ignoreCellValidating)
                return;

            if (e.ColumnIndex == 0)
            {
                string val = e.FormattedValue as string;
                if (ValueAlreadyExists(e.RowIndex, val))
                {
                    e.Cancel = true;
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__already_exists_, val), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                }
                if (string.IsNullOrEmpty(val))
                {
                    e.Cancel = true;
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__is_not_a_valid_value_, "\"" + val + "\""), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Stop);
                    return;
                }
            }
        }

        /// <summary>
        /// Linear scan that skips the row being edited, so a row may keep its own value. The
        /// comparison is ordinal and case-sensitive: "A" and "a" are different values.
        /// </summary>
        bool ValueAlreadyExists(int rowIndex, string val)
        {
            bool valueExists = false;
            string value = val;
            for (int i = 0; i < uniqueValueSymbols.Count; i++)
                if (i != rowIndex && uniqueValueSymbols[i].Value == value)
                {
                    valueExists = true;
                    break;
                }
            return valueExists;
        }

        /// <summary>
        /// Writes the list produced by Create() under an element named UniqueValues; the file's
        /// folder goes into the export settings. A cancelled dialog gives an empty name and nothing
        /// is written.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            string fileName = GuiHelpers.BrowseSaveFile("(*.xml)|*.xml", "xml", null, "LayerSymbologies", "UniqueValues");
            if (!string.IsNullOrEmpty(fileName))
            {
                var exportSettings = new ExportImportSettings(System.IO.Path.GetDirectoryName(fileName), false);
                XmlDocument doc = XmlHelper.CreateEmptyDoc();
                XmlHelper.exportValue(exportSettings, doc, doc, "UniqueValues", this.uniqueValueSymbols.Create());
                doc.Save(fileName);
            }
        }

        /// <summary>
        /// Reads the UniqueValues node from the chosen file. A list of another symbology type is
        /// rejected because the symbol columns were fixed in the constructor. On success the
        /// imported list replaces the bound one and is published.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            var fileName = GuiHelpers.BrowseFile("(*.xml)|*.xml", 1, null, "LayerSymbologies");
            if (!string.IsNullOrEmpty(fileName))
            {
                ImportErrorLogger logger = new ImportErrorLogger();
                ExportImportSettings importSettings;
                XmlDocument doc = XmlHelper.LoadFromFile(fileName, out importSettings);
                var dataNode = doc.SelectSingleNode("UniqueValues");
                var importedVals = QUARONEX.LibGo.Drawing.Vector.UniqueValueSymbols.ImportFromXml(importSettings, dataNode, logger);
                if (importedVals.SymbologyType != this.uniqueValueSymbols.SymbologyType)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Different_symbol_types_selected_, this.buttonImport.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                UniqueValueSymbols = new UniqueValueSymbolsSettings(importedVals);
                if (SettingsChanged != null)
                    SettingsChanged(this.uniqueValueSymbols);
            }
        }
    }
}
