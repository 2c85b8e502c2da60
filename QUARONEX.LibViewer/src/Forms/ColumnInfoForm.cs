/*
 * Lists every column of a layer's feature table that allows manual editing and lets the user add,
 * edit, remove, export, import and validate the column infos attached to those columns. The grid
 * is bound to one ColumnInfoRow per column, and each row reads its column info from the layer on
 * every access, so a grid Refresh shows the layer's current state. Helper kinds that need more
 * input open a separate editor form, which is tracked in openForms by row so that each column has
 * at most one editor. When a column info changes, the handlers repaint the grid, call the
 * selection handler to recompute button states and recompute the display-names checkbox. The
 * checkbox sends one UseDisplayNames value to every lookup info and to every open editor that
 * implements IUseDisplayNamesOptionForm.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnInfos;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.ColumnInfos;

namespace QUARONEX.LibViewer.Forms
{
    public partial class ColumnInfoForm : Form
    {

        #region Fields

        /// <summary>
        /// Supplies the columns, and stores the column infos that ColumnInfoRow reads through
        /// GetColumnInfo.
        /// </summary>
        private readonly FeatureLayer layer;
        /// <summary>
        /// Filled only in the constructor and used as the grid's data source, so the set of rows
        /// stays fixed while the form is open.
        /// </summary>
        private readonly List<ColumnInfoRow> columnInfoRows;

        /// <summary>
        /// Holds the editor form open for each row. An entry here disables add, edit and single-row
        /// remove for that row, and makes editColumnInfo focus the existing window instead of
        /// opening another one.
        /// </summary>
        private Dictionary<ColumnInfoRow, Form> openForms = new Dictionary<ColumnInfoRow, Form>();

        #endregion

        #region Constructors

        public ColumnInfoForm(FeatureLayer layer)
        {

            this.InitializeComponent();

            GuiHelpers.FixDpiScalingIssues(this);

            this.layer = layer;

            columnInfoRows = new List<ColumnInfoRow>();

            // A column whose ordinal fails AllowManualEditing gets no row and never appears in the
            // grid.
            foreach (DataColumn column in this.layer.FeatureTable.Columns)
            {

                if (layer.FeatureTable.AllowManualEditing(column.Ordinal))
                {
                    columnInfoRows.Add(new ColumnInfoRow(this.layer, column));
                }

            }

            // With auto-generation off, only the five designer columns appear, and they bind by
            // DataPropertyName to Name, DataType, Helper, LockedStr and CanValidate. A plain List
            // gives the grid no change notification, which is why each handler that changes column
            // infos calls Refresh explicitly.
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = this.columnInfoRows;

            // Sets the checkbox's first state. This can raise CheckedChanged, and the handler then
            // finds nothing to change.
            this.refreshUseDisplayNamesCheckBox();

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());

        }

        #endregion

        /// <summary>
        /// Derives one tri-state value from the lookup infos. Each flag turns true once any row's
        /// lookup has that setting. For example, two lookups, one using display names and one not,
        /// set both flags, and the checkbox shows Indeterminate. With no lookups, both flags stay
        /// false and the checkbox is hidden.
        /// </summary>
        private void refreshUseDisplayNamesCheckBox()
        {

            bool allUseDisplayNames = false;
            bool allDoNotUseDisplayNames = false;

            foreach (ColumnInfoRow columnInfoRow in this.columnInfoRows)
            {

                if (columnInfoRow.ColumnInfo is LookUpColumnInfo lookupColumnInfo)
                {

                    if (lookupColumnInfo.UseDisplayNames)
                    {
                        allUseDisplayNames = true;
                    }
                    else
                    {
                        allDoNotUseDisplayNames = true;
                    }

                }

            }

            this.checkBox_UseDisplayNames.Visible = allUseDisplayNames || allDoNotUseDisplayNames;
            // Assigning CheckState may raise CheckedChanged. When the state is not Indeterminate,
            // every lookup already matches it, so the handler changes no column info, but it still
            // tells open editors the value and refreshes the maps.
            this.checkBox_UseDisplayNames.CheckState = allUseDisplayNames && allDoNotUseDisplayNames ? CheckState.Indeterminate : (allUseDisplayNames ? CheckState.Checked : CheckState.Unchecked);

        }

        #region Event handlers

        /// <summary>
        /// Also called directly, with a null sender, after any change so that the button states
        /// follow openForms and the layer's column infos. The validate button is not handled here.
        /// </summary>
        private void dataGridView1_SelectionChanged(object sender, EventArgs e)
        {

            int selectedRowCount = this.dataGridView1.SelectedRows.Count;

            ColumnInfoRow selectedColumnInfoRow = null;

            if (selectedRowCount == 1)
            {
                selectedColumnInfoRow = (ColumnInfoRow)this.dataGridView1.SelectedRows[0].DataBoundItem;
            }

            // Add needs exactly one selected row that has no column info, is not locked and has no
            // editor open.
            this.button_add.Enabled = selectedColumnInfoRow != null && selectedColumnInfoRow.ColumnInfo == null && !selectedColumnInfoRow.Locked && !this.openForms.ContainsKey(selectedColumnInfoRow);
            // Edit is allowed only for the helper labels that have an editor form. It does not
            // check Locked, so locked infos of those kinds can be opened.
            this.button_edit.Enabled = selectedColumnInfoRow != null && (selectedColumnInfoRow.Helper == ResLibGoStrings.PickList || selectedColumnInfoRow.Helper == ResLibGoStrings.LookUp || selectedColumnInfoRow.Helper == ResLibViewerStrings.Conditional_LookUp || selectedColumnInfoRow.Helper == ResLibGoStrings.LookUpTable || selectedColumnInfoRow.Helper == ResLibViewerStrings.Conditional_Hidden_Readonly_NotNull_) && !this.openForms.ContainsKey(selectedColumnInfoRow);
            // For a multi-row selection, remove is enabled without checking the rows.
            // button_remove_Click later skips rows that have no info or whose info comes from the
            // source.
            this.button_remove.Enabled = selectedRowCount > 1 || (selectedColumnInfoRow != null && selectedColumnInfoRow.ColumnInfo != null && !selectedColumnInfoRow.Locked && !this.openForms.ContainsKey(selectedColumnInfoRow));
            this.button_export.Enabled = selectedRowCount > 0;

        }

        #endregion

        /// <summary>
        /// The add path relies on the enabled state of button_add and does not recheck whether the
        /// row already has an info.
        /// </summary>
        private void button_add_Click(object sender, EventArgs e)
        {

            try
            {

                if (this.dataGridView1.SelectedRows.Count == 1)
                {

                    ColumnInfoRow columnInfoRow = (ColumnInfoRow)this.dataGridView1.SelectedRows[0].DataBoundItem;

                    List<string> helpers = new List<string>()
                    {
                        ResLibGoStrings.PickList,
                        ResLibGoStrings.LookUp,
                        ResLibViewerStrings.Conditional_LookUp,
                        ResLibGoStrings.LookUpTable,
                        ResLibGoStrings.NotNull,
                        ResLibGoStrings.Readonly,
                        ResLibGoStrings.Hidden,
                        ResLibViewerStrings.Conditional_Hidden_Readonly_NotNull_
                    };

                    // FileBrowse is offered only for string and byte[] columns, which matches the
                    // two branches that handle it further down.
                    if (columnInfoRow.Column.DataType == typeof(string) || columnInfoRow.Column.DataType == typeof(byte[]))
                    {
                        helpers.Add(ResLibGoStrings.FileBrowse);
                    }

                    // BrowseAndCopyToLayer is offered only for string columns, and only when the
                    // layer has a FilePath.
                    if (columnInfoRow.Column.DataType == typeof(string) && this.layer.FilePath != null)
                    {
                        helpers.Add(ResLibGoStrings.BrowseAndCopyToLayer);
                    }

                    var form = new SelectForm(ResLibViewerStrings.Attribute_Edit_Help + " " + ResLibViewerStrings.type, null, helpers, -1, true, null);
                    if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
                    {

                        // The offered list holds the same localized strings that are compared
                        // here, so the chosen string always falls into one of these branches.
                        if (form.SelectedString == ResLibGoStrings.PickList)
                        {

                            this.openForm(columnInfoRow, new PickListColumnInfoForm(columnInfoRow.Column, this.layer));

                        }
                        else if (form.SelectedString == ResLibGoStrings.LookUp)
                        {

                            this.openForm(columnInfoRow, new LookUpColumnInfoForm(columnInfoRow.Column, this.layer));

                        }
                        else if (form.SelectedString == ResLibViewerStrings.Conditional_LookUp)
                        {

                            this.openForm(columnInfoRow, new ConditionalLookUpColumnInfoForm(columnInfoRow.Column, this.layer));

                        }
                        else if (form.SelectedString == ResLibGoStrings.LookUpTable)
                        {

                            this.openForm(columnInfoRow, new LookUpTableColumnInfoForm(columnInfoRow.Column, this.layer));

                        }
                        else if (form.SelectedString == ResLibViewerStrings.Conditional_Hidden_Readonly_NotNull_)
                        {

                            this.openForm(columnInfoRow, new ConditionalHiddenReadonlyNotNullColumnInfoForm(columnInfoRow.Column, this.layer));

                        }
                        else if (form.SelectedString == ResLibGoStrings.NotNull)
                        {

                            // The simple kinds are written to the layer at once, always with false
                            // as the second constructor argument. The editor kinds only register
                            // their form in openForms at this point.
                            layer.SetColumnInfo(new NotNullColumnInfo(columnInfoRow.Column.ColumnName, false));

                        }
                        else if (form.SelectedString == ResLibGoStrings.Readonly)
                        {

                            layer.SetColumnInfo(new ReadonlyColumnInfo(columnInfoRow.Column.ColumnName, false));

                        }
                        else if (form.SelectedString == ResLibGoStrings.Hidden)
                        {

                            layer.SetColumnInfo(new HiddenColumnInfo(columnInfoRow.Column.ColumnName, false));

                        }
                        else if (form.SelectedString == ResLibGoStrings.FileBrowse)
                        {

                            if (columnInfoRow.Column.DataType == typeof(string))
                            {

                                layer.SetColumnInfo(new FileNameBrowseColumnInfo(columnInfoRow.Column.ColumnName, false));

                            }
                            else if (columnInfoRow.Column.DataType == typeof(byte[]))
                            {

                                layer.SetColumnInfo(new FileDataBrowseColumnInfo(columnInfoRow.Column.ColumnName, false));

                            }

                        }
                        else if (form.SelectedString == ResLibGoStrings.BrowseAndCopyToLayer)
                        {
                            layer.SetColumnInfo(new CopyFileColumnInfo(columnInfoRow.Column.ColumnName, false));
                        }

                        // The order matters. Refresh re-reads the computed row properties, the
                        // selection handler then sees the new ColumnInfo and openForms entry, and
                        // the checkbox is recomputed last.
                        this.dataGridView1.Refresh();
                        this.dataGridView1_SelectionChanged(this.dataGridView1, new EventArgs());
                        this.refreshUseDisplayNamesCheckBox();

                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions, including any raised while building an editor form, go to
                // GlobalLog.LogError and are not passed out of the click handler.
                GlobalLog.LogError(ex, null);
            }

        }

        /// <summary>
        /// Registers the form before showing it so that Form_Closed can find it. Dictionary.Add
        /// throws if the row already has a form, so callers must check openForms first.
        /// </summary>
        private void openForm(ColumnInfoRow columnInfoRow, Form form)
        {
            this.openForms.Add(columnInfoRow, form);
            form.Closed += this.Form_Closed;
            form.ShowOnTopOf(this);
        }

        /// <summary>
        /// Finds the entry by the closing form. First throws if no entry holds that form. It then
        /// repeats the refresh sequence, because the editor may have changed the column info.
        /// </summary>
        private void Form_Closed(object sender, EventArgs e)
        {
            this.openForms.Remove(this.openForms.First(p => p.Value == (Form)sender).Key);
            this.dataGridView1.Refresh();
            dataGridView1_SelectionChanged(null, EventArgs.Empty);
            this.refreshUseDisplayNamesCheckBox();
        }

        private void button_edit_Click(object sender, EventArgs e)
        {
            this.editColumnInfo();
        }

        /// <summary>
        /// Shared by the edit button and by double-click. The editor is chosen from the row's
        /// Helper label. For labels without an editor, such as NotNull or Hidden, no form opens and
        /// only the refresh below runs.
        /// </summary>
        private void editColumnInfo()
        {

            if (this.dataGridView1.SelectedRows.Count == 1)
            {

                ColumnInfoRow columnInfoRow = (ColumnInfoRow)this.dataGridView1.SelectedRows[0].DataBoundItem;

                //Can't do two edits at once, only one per column
                if (openForms.TryGetValue(columnInfoRow, out Form runningForm))
                {
                    // Restores a minimised editor before focusing it, so a second edit request
                    // brings the same window forward.
                    runningForm.WindowState = FormWindowState.Normal;
                    runningForm.Focus();
                    return;
                }

                if (columnInfoRow.Helper == ResLibGoStrings.PickList)
                {

                    this.openForm(columnInfoRow, new PickListColumnInfoForm(columnInfoRow.Column, this.layer));

                }
                else if (columnInfoRow.Helper == ResLibGoStrings.LookUpTable)
                {

                    this.openForm(columnInfoRow, new LookUpTableColumnInfoForm(columnInfoRow.Column, this.layer));

                }
                else if (columnInfoRow.Helper == ResLibViewerStrings.Conditional_LookUp)
                {

                    this.openForm(columnInfoRow, new ConditionalLookUpColumnInfoForm(columnInfoRow.Column, this.layer));

                }
                else if (columnInfoRow.Helper == ResLibGoStrings.LookUp)
                {

                    this.openForm(columnInfoRow, new LookUpColumnInfoForm(columnInfoRow.Column, this.layer));

                }
                else if (columnInfoRow.Helper == ResLibViewerStrings.Conditional_Hidden_Readonly_NotNull_)
                {

                    this.openForm(columnInfoRow, new ConditionalHiddenReadonlyNotNullColumnInfoForm(columnInfoRow.Column, this.layer));

                }

                this.dataGridView1.Refresh();
                this.refreshUseDisplayNamesCheckBox();
                dataGridView1_SelectionChanged(null, EventArgs.Empty);

            }

        }

        /// <summary>
        /// Collects only rows that have an info not marked FromSource. For example, with four rows
        /// selected, one without an info and one locked, the prompt shows 2 and two infos are
        /// removed. If no row qualifies, no prompt appears.
        /// </summary>
        private void button_remove_Click(object sender, EventArgs e)
        {

            List<string> columnNames = new List<string>();

            foreach (DataGridViewRow columnRow in this.dataGridView1.SelectedRows)
            {

                ColumnInfoRow columnInfoRow = (ColumnInfoRow)columnRow.DataBoundItem;
                if (columnInfoRow.ColumnInfo != null && !columnInfoRow.ColumnInfo.FromSource)
                {
                    columnNames.Add(((ColumnInfoRow)columnRow.DataBoundItem).Column.ColumnName);
                }

            }

            if (columnNames.Count > 0 && MessageBoxEx.Show(string.Format(ResLibViewerStrings.Delete__0__Attribute_Edit_Helper_, columnNames.Count), ResLibViewerStrings.Delete,
                MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
            {

                foreach (string columnName in columnNames)
                {
                    // Removes by column name, which is how the layer looks up a column's info.
                    this.layer.RemoveColumnInfo(columnName);
                }

                this.dataGridView1.Refresh();
                this.dataGridView1_SelectionChanged(this.dataGridView1, new EventArgs());
                this.refreshUseDisplayNamesCheckBox();

            }

        }

        /// <summary>
        /// Writes a ColumnInfos root with one ColumnInfo element for each selected row that has an
        /// info. Locked infos are included. A selection with no infos still saves a file with an
        /// empty root.
        /// </summary>
        private void button_export_Click(object sender, EventArgs e)
        {

            try
            {

                // The suggested file name is the cleaned layer name followed by _EditHelper.xml.
                string path = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.Attribute_Edit_Help + " XML|*.xml", "xml", this.layer.Main.OtherSettings.DefaultDataDirectory, "EditHelpXMLs", this.layer.Name.CleanFileName(false) + "_EditHelper.xml", true);

                if (!string.IsNullOrEmpty(path))
                {

                    // The settings object receives the directory of the chosen file.
                    var exportSettings = new ExportImportSettings(System.IO.Path.GetDirectoryName(path));

                    var doc = XmlHelper.CreateEmptyDoc();
                    XmlNode columnInfosNode = doc.CreateElement("ColumnInfos");
                    doc.AppendChild(columnInfosNode);

                    foreach (DataGridViewRow row in this.dataGridView1.SelectedRows)
                    {

                        ColumnInfo columnInfo = ((ColumnInfoRow)row.DataBoundItem).ColumnInfo;
                        if (columnInfo != null)
                        {
                            XmlHelper.exportValue(exportSettings, doc, columnInfosNode, "ColumnInfo", columnInfo);
                        }

                    }

                    doc.Save(path);

                }

            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, null);
            }

        }

        /// <summary>
        /// Reads the settings stored in the file together with the document, then imports the
        /// ColumnInfos node into this layer.
        /// </summary>
        private void button_import_Click(object sender, EventArgs e)
        {

            try
            {

                string path = GuiHelpers.BrowseFile(ResLibViewerStrings.Attribute_Edit_Help + " XML|*.xml", 0, this.layer.Main.OtherSettings.DefaultDataDirectory, "EditHelpXMLs", null);

                if (!string.IsNullOrEmpty(path))
                {

                    var doc = XmlHelper.LoadFromFile(path, out ExportImportSettings importSettings);

                    var importErrorLogger = new ImportErrorLogger();

                    // Attribute refresh stays suspended for the whole import. The finally block
                    // resumes it even when the import throws, and the outer catch then logs the
                    // error.
                    this.layer.SuspendAttributeRefresh();
                    try
                    {
                        FeatureLayer.ImportColumnInfos(this.layer, importSettings, doc.SelectSingleNode("ColumnInfos"), importErrorLogger);
                    }
                    finally
                    {
                        this.layer.ResumeAttributeRefresh();
                    }

                    // The rows pick up the imported infos because every property reads the layer
                    // again.
                    this.dataGridView1.Refresh();
                    this.dataGridView1_SelectionChanged(this.dataGridView1, new EventArgs());
                    this.refreshUseDisplayNamesCheckBox();

                }

            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, null);
            }

        }

        private void button_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Does nothing in the Indeterminate state. Otherwise it writes the chosen value only to
        /// lookups that differ. For example, if two lookups use display names, one does not, and
        /// the user picks Unchecked, only the first two are changed and set again.
        /// </summary>
        private void checkBox_UseDisplayNames_CheckedChanged(object sender, EventArgs e)
        {

            if (this.checkBox_UseDisplayNames.CheckState != CheckState.Indeterminate)
            {

                bool useDisplayNames = this.checkBox_UseDisplayNames.Checked;

                this.layer.SuspendAttributeRefresh();

                try
                {

                    foreach (ColumnInfoRow columnInfoRow in this.columnInfoRows)
                    {

                        if (columnInfoRow.ColumnInfo is LookUpColumnInfo lookupColumnInfo && lookupColumnInfo.UseDisplayNames != useDisplayNames)
                        {

                            // Changes the info object in place and then passes it back to
                            // SetColumnInfo, so the layer registers the change.
                            lookupColumnInfo.UseDisplayNames = useDisplayNames;

                            layer.SetColumnInfo(lookupColumnInfo);

                        }

                    }

                    // Open editors that opt in through the interface also receive the value, so
                    // their unsaved settings match it.
                    foreach (IUseDisplayNamesOptionForm form in this.openForms.Values.OfType<IUseDisplayNamesOptionForm>())
                    {
                        form.SetUseDisplayNames(this.checkBox_UseDisplayNames.Checked);
                    }

                }
                finally
                {

                    this.layer.ResumeAttributeRefresh();

                    // Runs in the finally block, so the maps are redrawn even when no info changed
                    // or an exception occurred.
                    this.layer.Main.RefreshMaps(this.layer.UsedDrawPhasesEx);

                }

            }

        }

        /// <summary>
        /// Uses the current selection and not the clicked cell, and bypasses button_edit's enabled
        /// state. An editor that is already open is handled by editColumnInfo, which focuses it.
        /// </summary>
        private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {

            if (this.dataGridView1.SelectedRows.Count == 1)
            {

                ColumnInfoRow row = (ColumnInfoRow)this.dataGridView1.SelectedRows[0].DataBoundItem;

                if (row.ColumnInfo is PickListColumnInfo || row.ColumnInfo is LookUpColumnInfo || row.ColumnInfo is ConditionalHiddenReadonlyNotNullColumnInfo)
                {
                    this.editColumnInfo();
                }

            }

        }

        /// <summary>
        /// Wraps one DataColumn for the grid. Every property except Name and DataType looks up the
        /// layer's column info again, so the values are never cached. It has no Equals override, so
        /// as a key in openForms it compares by reference, and the rows are created only once.
        /// </summary>
        private class ColumnInfoRow
        {

            public readonly DataColumn Column;

            /// <summary>
            /// Static, so all rows share a single localization list for field types.
            /// </summary>
            private static readonly LocalizedList<FeatureFieldType> localizedFieldTypes = LocalizedEnums.Default.GetEnumLocalization<FeatureFieldType>();

            private FeatureLayer layer;

            public ColumnInfoRow(FeatureLayer layer, DataColumn column)
            {
                this.Column = column;
                this.layer = layer;
            }

            public string Name => this.Column.ColumnName;

            /// <summary>
            /// Uses the localized field type text, or the CLR type's short Name for Other, and adds
            /// the length for strings. For example, a string column with MaxLength 50 shows the
            /// localized text followed by (50).
            /// </summary>
            public string DataType
            {

                get
                {

                    FeatureFieldType fieldType = this.Column.DataType.GetFieldType();

                    string result;

                    if (fieldType == FeatureFieldType.Other)
                    {
                        result = this.Column.DataType.Name;
                    }
                    else
                    {
                        result = localizedFieldTypes.GetText(fieldType);
                    }

                    string sizeStr = "";
                    if (this.Column.DataType == typeof(string))
                    {
                        sizeStr = "(" + this.Column.MaxLength + ")";
                    }

                    return result + sizeStr;

                }

            }

            /// <summary>
            /// Maps the info type to the localized label that the grid shows and that the add, edit
            /// and selection logic compares. The first matching test wins, and because is also
            /// matches subclasses, a more specific type must be tested before its base. With no
            /// info, or an unlisted type, it returns an empty string.
            /// </summary>
            public string Helper
            {

                get
                {

                    if (this.ColumnInfo is PickListColumnInfo)
                    {
                        return ResLibGoStrings.PickList;
                    }

                    if (this.ColumnInfo is LookUpTableColumnInfo)
                    {
                        return ResLibGoStrings.LookUpTable;
                    }

                    if (this.ColumnInfo is ConditionalLookUpColumnInfo)
                    {
                        return ResLibViewerStrings.Conditional_LookUp;
                    }

                    if (this.ColumnInfo is LookUpColumnInfo)
                    {
                        return ResLibGoStrings.LookUp;
                    }

                    if (this.ColumnInfo is FileDataBrowseColumnInfo || this.ColumnInfo is FileNameBrowseColumnInfo)
                    {
                        return ResLibGoStrings.FileBrowse;
                    }

                    if (this.ColumnInfo is NotNullColumnInfo)
                    {
                        return ResLibGoStrings.NotNull;
                    }

                    if (this.ColumnInfo is ReadonlyColumnInfo)
                    {
                        return ResLibGoStrings.Readonly;
                    }

                    if (this.ColumnInfo is HiddenColumnInfo)
                    {
                        return ResLibGoStrings.Hidden;
                    }

                    if (this.ColumnInfo is ConditionalHiddenReadonlyNotNullColumnInfo)
                    {
                        return ResLibViewerStrings.Conditional_Hidden_Readonly_NotNull_;
                    }

                    if (this.ColumnInfo is CopyFileColumnInfo)
                    {
                        return ResLibGoStrings.BrowseAndCopyToLayer;
                    }

                    return string.Empty;

                }
            }

            /// <summary>
            /// True only when an info exists and is marked FromSource. Such rows block add and
            /// single-row remove, and bulk remove skips them.
            /// </summary>
            public bool Locked
            {

                get
                {

                    ColumnInfo columnInfo = this.layer.GetColumnInfo(this.Column);

                    return columnInfo != null && columnInfo.FromSource;

                }

            }

            /// <summary>
            /// The same test as Locked, returned as the localized text of true or false for the
            /// grid column.
            /// </summary>
            public string LockedStr
            {

                get
                {

                    ColumnInfo columnInfo = this.layer.GetColumnInfo(this.Column);

                    return columnInfo != null && columnInfo.FromSource ? LocalizedEnums.Default.GetText(true) : LocalizedEnums.Default.GetText(false);

                }

            }

            /// <summary>
            /// False when the column has no info.
            /// </summary>
            public bool CanValidate
            {
                get => this.layer.GetColumnInfo(this.Column)?.CanValidateFeatures ?? false;
            }

            /// <summary>
            /// Null when the layer holds no info for this column, which is the state that enables
            /// add.
            /// </summary>
            public ColumnInfo ColumnInfo
            {

                get => this.layer.GetColumnInfo(this.Column);

            }

        }

        /// <summary>
        /// Lets editor forms receive changes from the display-names checkbox while they are open.
        /// </summary>
        internal interface IUseDisplayNamesOptionForm
        {
            void SetUseDisplayNames(bool useDisplayNames);
        }

        /// <summary>
        /// Drawing stays suspended for the whole run and is resumed in the finally block. Only
        /// selected rows whose info reports CanValidateFeatures are validated, each against all of
        /// the layer's features.
        /// </summary>
        private void buttonValidate_Click(object sender, EventArgs e)
        {

            this.layer.Main.SuspendDrawing();

            try
            {

                int validatedColumnInfosCount = 0;

                var invalidRows = new UniqueList<FeatureRow>();

                using (ProcessInfo.Create(out ProcessInfo info, ResLibGoDataStrings.Validating))
                {
                    // Pbc may be null, in which case no progress bar is shown and the progress
                    // calls are skipped.
                    using (var progressBar = info.Pbc?.Create(ResLibGoDataStrings.Validating))
                    {

                        foreach (DataGridViewRow row in this.dataGridView1.SelectedRows)
                        {

                            ColumnInfoRow columnInfoRow = (ColumnInfoRow)row.DataBoundItem;

                            if (columnInfoRow.ColumnInfo != null && columnInfoRow.ColumnInfo.CanValidateFeatures)
                            {

                                // A new feature list is built from the layer for each validated
                                // info.
                                invalidRows.AddRange(columnInfoRow.ColumnInfo.Validate(info, this.layer.ToList(), this.layer));

                                validatedColumnInfosCount++;

                            }

                            // Advances for every selected row, skipped ones included, so that the
                            // bar reaches the end. For example, four selected rows advance it by
                            // 0.25 each.
                            progressBar?.IncrementProgress(1d / this.dataGridView1.SelectedRows.Count);

                        }

                    }

                    if (validatedColumnInfosCount > 0)
                    {

                        // Selects the collected features on the layer, with both flags false, and
                        // then refreshes the maps' selection drawing.
                        this.layer.SetFeatureSelection(false, false, invalidRows);
                        this.layer.Main.RefreshMapsIfNeeded(this.layer, MapRefresh.Selection);

                        MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_are_invalid_and_have_been_selected_, invalidRows.Count),
                            ResLibGoDataStrings.Validating, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

                    }
                    else
                    {

                        MessageBoxEx.Show(ResLibViewerStrings.None_of_the_selected_Attribute_Edit_Helpers_can_be_validated_, ResLibGoDataStrings.Validating, MessageBoxExButtons.OK, MessageBoxExIcon.Information);

                    }

                }

            }
            catch (Exception ex)
            {

                GlobalLog.LogError(ex, null);

            }
            finally
            {
                this.layer.Main.ResumeDrawing();
            }

        }

    }

}
