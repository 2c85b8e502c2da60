/*
 * Shows one grid row per column of the layer's feature table and lets the user edit, export,
 * import, remove and validate the column helpers behind those rows. The rows cache no helper, so
 * every change shows up once the grid is refreshed. Each action that changes helpers reports every
 * affected column through ColumnHelperChanged, with the table's auto-value updating suspended and
 * then resumed in a finally block. After that the action refreshes the grid, recomputes the
 * buttons through the selection handler, and recomputes the two display-name check boxes from all
 * drop-down helpers. The form is also the IProperties sink for the property bags it builds, so
 * visibility rules are reapplied after each edit.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.UITypeEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

public partial class ColumnHelpersForm : Form, IProperties
{
    /// <summary>
    /// Taken from the layer; its Suspension scope wraps bulk helper changes in import, remove and
    /// the check box handlers.
    /// </summary>
    private readonly MapViewerManager main;
    private readonly FeatureLayer layer;
    /// <summary>
    /// Grid data source, built once in the constructor and never rebuilt here, so it lists the
    /// columns the table had when the form opened.
    /// </summary>
    private readonly List<ColumnInfoRow> columnInfoRows;

    public ColumnHelpersForm(FeatureLayer layer)
    {
        main = layer.Main;
        InitializeComponent();
        this.FixDpiScalingIssues();

        this.layer = layer;
        this.Text = string.Format(ResLibViewerStrings.Attribute_Edit_Helper_of__0_, layer.Name);

        // One row per DataColumn in table order, including columns that have no helper yet.
        columnInfoRows = [];
        foreach (DataColumn column in this.layer.FeatureTable.Columns)
        {
            columnInfoRows.Add(new ColumnInfoRow(this.layer, column));
        }

        // Only the four designer columns are shown, bound by DataPropertyName; otherwise the
        // public ColumnHelper property would get a column of its own.
        dataGridView1.AutoGenerateColumns = false;
        dataGridView1.DataSource = columnInfoRows;

        // Setting CheckState here can raise the CheckedChanged handlers. Because the state is
        // derived from the helpers, those handlers find no helper whose value differs.
        refreshUseDisplayNamesCheckBox();

        // Applying auto values can start an edit session, so the button is offered only when the
        // layer is editable.
        buttonApplyAutoValues.Enabled = this.layer.Editable;

        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    /// <summary>
    /// Scans all rows, not only the selected ones, looking at edit helpers that are DropDownHelpers
    /// with display names. u and n record whether any of them uses or doesn't use display names; a
    /// and f do the same for AddValueToDisplayName.
    /// </summary>
    private void refreshUseDisplayNamesCheckBox()
    {
        bool u = false;
        bool n = false;
        bool a = false;
        bool f = false;
        foreach (var row in columnInfoRows)
        {
            if (row.ColumnHelper?.EditHelper is DropDownHelper dropDownEditHelper && dropDownEditHelper.HasDisplayNames)
            {
                if (dropDownEditHelper.UseDisplayNames)
                {
                    u = true;
                }
                else
                {
                    n = true;
                }

                if (dropDownEditHelper.AddValueToDisplayName)
                {
                    a = true;
                }
                else
                {
                    f = true;
                }
            }
        }

        // u || n is true exactly when at least one qualifying helper exists; with none, both boxes
        // are hidden.
        checkBox_UseDisplayNames.Visible = checkBoxAddValueToDisplayName.Visible = u || n;
        // Three helpers with two using display names and one not set u and n, which gives
        // Indeterminate. If all three use them the box is Checked, and if none do it is Unchecked.
        checkBox_UseDisplayNames.CheckState = u && n ? CheckState.Indeterminate : u ? CheckState.Checked : CheckState.Unchecked;
        // Same three-way rule for AddValueToDisplayName. The box's Enabled state is not touched
        // here, only in the check box handlers.
        checkBoxAddValueToDisplayName.CheckState = a && f ? CheckState.Indeterminate : a ? CheckState.Checked : CheckState.Unchecked;
    }

    /// <summary>
    /// Export and edit need at least one selected row. Validate, remove and apply-auto-values stay
    /// enabled and handle an empty selection themselves.
    /// </summary>
    private void dataGridView1_SelectionChanged(object sender, EventArgs e)
    {
        int numSelectedRows = dataGridView1.SelectedRows.Count;
        button_export.Enabled = button_edit.Enabled = numSelectedRows > 0;
    }

    private void button_edit_Click(object sender, EventArgs e)
    {
        editColumnInfo();
    }

    /// <summary>
    /// Uses GetOrCreateColumnHelper, so a column without a helper gets one, unlike export and
    /// remove, which skip null helpers. Each selected column gets its own PropBag, and all of them
    /// open together in one dialog.
    /// </summary>
    private void editColumnInfo()
    {
        var columnHelpers = dataGridView1.SelectedRows.Cast<DataGridViewRow>().Select(r => layer.FeatureTable.GetOrCreateColumnHelper(((ColumnInfoRow)r.DataBoundItem).Column)).ToList();

        // one or several column helpers
        var propBags = new List<PropBag>();
        foreach (var columnHelper in columnHelpers)
        {
            var propBag = new PropBag();

            // Passing this as the IProperties target makes the property grid call PropValueEdited
            // after each edit.
            propBag.addProperties(
                columnHelper, this,
                "Attribute Helper",
                [new PropGridAttribute()]);

            // Each of the four helper slots gets a ColumnHelperAttribute with its own provider
            // list, so the editor offers only helpers of that kind for this column and layer.
            propBag["EditHelper"].SetAttribute(
                new ColumnHelperAttribute(columnHelper.Column, layer, ColumnHelperProviders.EditHelperProviders),
                new EditorAttribute(typeof(EditHelperUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)));

            propBag["HiddenColumnHelper"].SetAttribute(
                new ColumnHelperAttribute(columnHelper.Column, layer, ColumnHelperProviders.HiddenColumnHelperProviders),
                new EditorAttribute(typeof(EditHelperUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)));

            propBag["ReadonlyColumnHelper"].SetAttribute(
                new ColumnHelperAttribute(columnHelper.Column, layer, ColumnHelperProviders.ReadonlyColumnHelperProviders),
                new EditorAttribute(typeof(EditHelperUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)));

            propBag["NotNullColumnHelper"].SetAttribute(
                new ColumnHelperAttribute(columnHelper.Column, layer, ColumnHelperProviders.NotNullColumnHelperProviders),
                new EditorAttribute(typeof(EditHelperUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)));

            // The layer travels to ExpressionTypeEditor through FeatureLayerAttribute.
            propBag["AutoValueExpression"].SetAttribute(
                new FeatureLayerAttribute(layer),
                new EditorAttribute(typeof(ExpressionTypeEditor), typeof(System.Drawing.Design.UITypeEditor)));

            propBag.Localize(LocalizedSettingsProperties.Localization);
            // Visibility is set once before the dialog opens; later edits reapply it through
            // PropValueEdited.
            updatePropertyVisibility(propBag);

            propBags.Add(propBag);
        }

        // The dialog result is not checked, so everything below runs however the dialog is closed.
        new PropertyGridForm(Text, true, [.. propBags]).ShowDialog();

        // TestSettings and refresh
        try
        {
            // If one TestSettings call throws, ForEach stops and the remaining helpers go
            // untested; the exception is only logged.
            columnHelpers.ForEach(c => c.TestSettings(layer));
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }

        // Repainting is enough because ColumnInfoRow reads the helpers live. A null sender is fine
        // because the selection handler ignores it.
        dataGridView1.Refresh();
        refreshUseDisplayNamesCheckBox();
        dataGridView1_SelectionChanged(null, EventArgs.Empty);

        // update auto values
        var featureTable = layer.FeatureTable;
        // Auto-value updating stays suspended while each edited column is reported, and the
        // finally block resumes it even if a report throws.
        featureTable.SuspendUpdateAutoValues();
        try
        {
            foreach (var columnHelper in columnHelpers)
            {
                featureTable.ColumnHelperChanged(columnHelper.Column);
            }
        }
        finally
        {
            featureTable.ResumeUpdateAutoValues();
        }
    }

    /// <summary>
    /// An empty filename means the dialog was cancelled. The suggested name is the cleaned layer
    /// name followed by _ColumnHelper.prop.
    /// </summary>
    private void button_export_Click(object sender, EventArgs e)
    {
        try
        {
            string filename = GuiHelpers.BrowseSaveFile(ResLibViewerStrings.Attribute_Edit_Help + "|*.prop",
                "prop", layer.Main.OtherSettings.DefaultDataDirectory, "ColumnHelperXMLs",
                FileHelpers.CleanFileName(layer.Name) + "_ColumnHelper.prop");

            if (!string.IsNullOrEmpty(filename))
            {
                // Export settings are built from the folder of the target file.
                var exportSettings = new ExportImportSettings(Path.GetDirectoryName(filename)!);
                var doc = XmlHelper.CreateEmptyDoc();
                // Writes LayerProperties/ColumnHelpers/ColumnHelper, the same root that import
                // looks for.
                var node = XmlHelper.createNode(doc, doc, "LayerProperties");
                var columnHelperListNode = XmlHelper.createNode(doc, node, "ColumnHelpers");

                // Only selected rows that have a helper are written. Selecting only columns
                // without helpers saves a file with an empty ColumnHelpers node.
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    var columnHelper = ((ColumnInfoRow)row.DataBoundItem).ColumnHelper;

                    if (columnHelper != null)
                    {
                        var columnHelperNode = XmlHelper.createNode(doc, columnHelperListNode, "ColumnHelper");
                        columnHelper.ExportToXml(exportSettings, columnHelperNode, true, false);
                    }
                }

                doc.Save(filename);
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    /// <summary>
    /// Accepts .prop and .xml files; a cancelled dialog returns an empty name and nothing happens.
    /// </summary>
    private void button_import_Click(object sender, EventArgs e)
    {
        try
        {
            string filename = GuiHelpers.BrowseFile(ResLibViewerStrings.Attribute_Edit_Help + "|*.prop;*.xml",
                1, layer.Main.OtherSettings.DefaultDataDirectory, "EditHelpXMLs");

            if (!string.IsNullOrEmpty(filename))
            {
                var doc = XmlHelper.LoadFromFile(filename, out ExportImportSettings exportSettings);
                var errorLogger = new ImportErrorLogger();

                using (main.Suspension())
                {
                    var mainNode = XmlHelper.GetFirstNode(doc, "LayerProperties");
                    // Falls back to the document itself when the file has no LayerProperties node.
                    // Each column the import returns is reported as changed.
                    var columns = layer.ImportColumnHelpers(exportSettings, mainNode ?? doc, errorLogger);

                    var featureTable = layer.FeatureTable;
                    featureTable.SuspendUpdateAutoValues();
                    try
                    {
                        foreach (var column in columns)
                        {
                            featureTable.ColumnHelperChanged(column);
                        }
                    }
                    finally
                    {
                        featureTable.ResumeUpdateAutoValues();
                    }
                }
                // The grid is refreshed only after the Suspension scope has ended.
                dataGridView1.Refresh();
                dataGridView1_SelectionChanged(dataGridView1, EventArgs.Empty);
                refreshUseDisplayNamesCheckBox();
                // Per-item import problems are collected and logged together after the UI update;
                // other exceptions go to the catch below.
                errorLogger.GlobalLogErrorIfAny();
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    /// <summary>
    /// Grid-bound row that holds only the column and the layer. Every property looks up the table's
    /// current helper on each read, so ColumnHelper is null for a column that has none.
    /// </summary>
    private class ColumnInfoRow
    {
        /// <summary>
        /// Localized field type names, loaded once and shared by all rows.
        /// </summary>
        private readonly static LocalizedList<FeatureFieldType> localizedFieldTypes = LocalizedEnums.Default.GetEnumLocalization<FeatureFieldType>();
        public readonly DataColumn Column;
        private FeatureLayer layer;

        public ColumnInfoRow(FeatureLayer layer, DataColumn column)
        {
            Column = column;
            this.layer = layer;
        }

        public string Name
        {
            get { return Column.ColumnName; }
        }

        public string DataType
        {
            get
            {
                var featureFieldType = Column.DataType.GetFieldType();
                // A type that GetFieldType maps to Other shows its .NET type name instead of a
                // localized label.
                string fieldTypeValue = featureFieldType == FeatureFieldType.Other ? Column.DataType.Name : localizedFieldTypes.GetText(featureFieldType);
                // Only string columns show a length: MaxLength 50 gives "(50)", and a string
                // column without a set maximum shows ADO.NET's default "(-1)".
                string length = Column.DataType == typeof(string) ? "(" + Column.MaxLength.ToString() + ")" : "";
                return fieldTypeValue + length;
            }
        }

        /// <summary>
        /// Comma-joined summary in a fixed order: the edit, not-null, hidden and read-only helpers
        /// by ToString, then one display name for each flag that is set. A default value appears as
        /// name:value. The result is empty when there is no helper or none of its parts are set.
        /// </summary>
        public string Helper
        {
            get
            {
                if (ColumnHelper == null)
                {
                    return string.Empty;
                }

                var helpers = new List<string>();

                if (ColumnHelper.EditHelper != null)
                {
                    helpers.Add(ColumnHelper.EditHelper.ToString());
                }

                if (ColumnHelper.NotNullColumnHelper != null)
                {
                    helpers.Add(ColumnHelper.NotNullColumnHelper.ToString());
                }

                if (ColumnHelper.HiddenColumnHelper != null)
                {
                    helpers.Add(ColumnHelper.HiddenColumnHelper.ToString());
                }

                if (ColumnHelper.ReadonlyColumnHelper != null)
                {
                    helpers.Add(ColumnHelper.ReadonlyColumnHelper.ToString());
                }

                if (!string.IsNullOrWhiteSpace(ColumnHelper.ValueFormatting))
                {
                    helpers.Add(ResSettings.ValueFormatting_DisplayName);
                }

                if (ColumnHelper.PreventValueCopying)
                {
                    helpers.Add(ResSettings.PreventValueCopying_DisplayName);
                }

                if (ColumnHelper.OverwriteDefaultValue)
                {
                    helpers.Add(ResSettings.DefaultValue_DisplayName + ":" + ColumnHelper.DefaultValue);
                }

                if (!string.IsNullOrWhiteSpace(ColumnHelper.AutoValueExpression))
                {
                    helpers.Add(ResSettings.AutoValueExpression_DisplayName);
                }

                return string.Join(", ", helpers);
            }
        }

        /// <summary>
        /// False when the column has no helper.
        /// </summary>
        public bool CanValidate
        {
            get
            {
                var columnHelper = layer.FeatureTable.GetColumnHelper(Column);
                return (columnHelper != null) && columnHelper.CanValidateFeatures;
            }
        }

        public ColumnHelper? ColumnHelper
        {
            get
            {
                return layer.FeatureTable.GetColumnHelper(Column);
            }
        }
    }

    private void button_close_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Indeterminate, which only refreshUseDisplayNamesCheckBox sets here, applies nothing.
    /// Otherwise the checked value goes to every qualifying drop-down helper in all rows, not just
    /// the selected ones.
    /// </summary>
    private void checkBox_UseDisplayNames_CheckedChanged(object sender, EventArgs e)
    {
        if (checkBox_UseDisplayNames.CheckState != CheckState.Indeterminate)
        {
            bool newUseDisplayNamesSetting = checkBox_UseDisplayNames.Checked;
            using (main.Suspension())
            {
                var featureTable = layer.FeatureTable;
                featureTable.SuspendUpdateAutoValues();
                try
                {
                    foreach (var row in columnInfoRows)
                    {
                        if (row.ColumnHelper?.EditHelper is DropDownHelper dropDownEditHelper && dropDownEditHelper.HasDisplayNames)
                        {
                            // Only helpers whose value actually differs are changed and reported.
                            if (dropDownEditHelper.UseDisplayNames != newUseDisplayNamesSetting)
                            {
                                dropDownEditHelper.UseDisplayNames = newUseDisplayNamesSetting;
                                layer.FeatureTable.ColumnHelperChanged(row.ColumnHelper.Column);
                            }
                        }
                    }
                }
                finally
                {
                    featureTable.ResumeUpdateAutoValues();
                }
                // The maps are redrawn inside the Suspension scope once all helpers are updated.
                layer.Main.RefreshMaps(layer.UsedDrawPhasesEx);
            }
        }
        // The add-value box stays enabled for Checked and Indeterminate, and is disabled only when
        // this box is Unchecked.
        checkBoxAddValueToDisplayName.Enabled = checkBox_UseDisplayNames.CheckState != CheckState.Unchecked;
    }

    private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        editColumnInfo();
    }

    /// <summary>
    /// Map drawing is suspended for the whole validation and resumed in finally, even after a
    /// logged exception.
    /// </summary>
    private void buttonValidate_Click(object sender, EventArgs e)
    {
        layer.Main.SuspendDrawing();
        try
        {
            int numOfSelectedHelpers = 0;

            // A UniqueList stores a feature that fails in several columns once, so the reported
            // count is the number of distinct features.
            var invalidRows = new UniqueList<FeatureRow>();
            using var cd = ProcessInfo.Create(out ProcessInfo pd, ResLibGoDataStrings.Validating);
            using (var pb = pd.Pbc?.Create(ResLibGoDataStrings.Validating))
            {
                foreach (var selectedRow in dataGridView1.SelectedRows.Cast<DataGridViewRow>())
                {
                    var columnInfoRow = (ColumnInfoRow)selectedRow.DataBoundItem;
                    if (columnInfoRow.ColumnHelper != null && columnInfoRow.ColumnHelper.CanValidateFeatures)
                    {
                        // [.. layer] copies the layer's features into an array before validating
                        // them.
                        invalidRows.AddRange(columnInfoRow.ColumnHelper.Validate(pd, [.. layer], layer));
                        numOfSelectedHelpers++;
                    }
                    if (pb != null)
                    {
                        // The bar advances for every selected row, including rows that can't be
                        // validated. With 4 rows selected, each step adds 0.25, reaching 1 at the
                        // end.
                        pb.IncrementProgress(1.0 / dataGridView1.SelectedRows.Count);
                    }
                }
            }

            // When no selected helper can validate, the selection is left unchanged and only a
            // notice is shown.
            if (numOfSelectedHelpers > 0)
            {
                layer.SetFeatureSelection(false, false, invalidRows);
                layer.Main.RefreshMapsIfNeeded(layer, MapRefresh.Selection);
                MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_are_invalid_and_have_been_selected_, invalidRows.Count), ResLibGoDataStrings.Validating);
            }
            else
            {
                MessageBoxEx.Show(ResLibViewerStrings.None_of_the_selected_Attribute_Edit_Helpers_can_be_validated_, ResLibGoDataStrings.Validating);
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
        finally
        {
            layer.Main.ResumeDrawing();
        }
    }

    /// <summary>
    /// Reapplies the rules to the bag holding the edited property; for example, toggling
    /// OverwriteDefaultValue shows or hides DefaultValue.
    /// </summary>
    public void PropValueEdited(PropBag.APropSpec propSpec)
    {
        if (propSpec?.PropBag != null)
        {
            updatePropertyVisibility(propSpec.PropBag);
        }
    }

    /// <summary>
    /// Every property spec in a bag shares the same ColumnHelper component, so any spec can supply
    /// the column. A column counts as editable only when the layer allows attribute editing, the
    /// table isn't read-only and the column's ordinal allows manual editing.
    /// </summary>
    private void updatePropertyVisibility(PropBag propBag)
    {
        bool isEditable =
            layer.AllowAttributeTableEditing &&
            !layer.FeatureTable.IsReadOnly &&
            layer.FeatureTable.AllowManualEditing(((ColumnHelper)propBag["EditHelper"].Component!).Column.Ordinal);
        propBag["EditHelper"].Browsable = isEditable;
        propBag["NotNullColumnHelper"].Browsable = isEditable;
        propBag["ReadonlyColumnHelper"].Browsable = isEditable;

        // Depends on data type alone, not on editability. DateTime, float and double columns show
        // ValueFormatting, while an int column hides it.
        propBag["ValueFormatting"].Browsable =
            ((ColumnHelper)propBag["ValueFormatting"].Component!).Column.DataType == typeof(DateTime) ||
            ((ColumnHelper)propBag["ValueFormatting"].Component!).Column.DataType == typeof(float) ||
            ((ColumnHelper)propBag["ValueFormatting"].Component!).Column.DataType == typeof(double);
        propBag["OverwriteDefaultValue"].Browsable = isEditable;
        // DefaultValue is shown only when the column is editable and OverwriteDefaultValue holds a
        // boolean true.
        propBag["DefaultValue"].Browsable = isEditable && propBag["OverwriteDefaultValue"].Value is bool os && os;
        propBag["AutoValueExpression"].Browsable = isEditable;

        // Locked flags make properties read-only, not hidden. OverwriteDefaultValue and
        // DefaultValue share the same DefaultValueLocked flag.
        propBag["ValueFormatting"].IsReadOnly = ((ColumnHelper)propBag["ValueFormatting"].Component!).ValueFormattingLocked;
        propBag["PreventValueCopying"].IsReadOnly = ((ColumnHelper)propBag["PreventValueCopying"].Component!).PreventValueCopyingLocked;
        propBag["OverwriteDefaultValue"].IsReadOnly = propBag["DefaultValue"].IsReadOnly = ((ColumnHelper)propBag["DefaultValue"].Component!).DefaultValueLocked;
        propBag["AutoValueExpression"].IsReadOnly = ((ColumnHelper)propBag["AutoValueExpression"].Component!).AutoValueExpressionLocked;
    }

    /// <summary>
    /// Nothing is done before an edit; only the after-edit callback matters here.
    /// </summary>
    public void PropValueEditing(PropBag.APropSpec propSpec)
    {
    }

    private void buttonRemove_Click(object sender, EventArgs e)
    {
        // The confirmation text is the button's tooltip followed by "?".
        if (MessageBoxEx.Show(toolTip1.GetToolTip(buttonRemove) + "?", Text, MessageBoxExButtons.YesNo,
            MessageBoxExIcon.Question) == MessageBoxExResult.No)
        {
            return;
        }

        using (main.Suspension())
        {
            var featureTable = layer.FeatureTable;
            featureTable.SuspendUpdateAutoValues();
            try
            {
                foreach (DataGridViewRow row in dataGridView1.SelectedRows)
                {
                    var columnHelper = ((ColumnInfoRow)row.DataBoundItem).ColumnHelper;
                    if (columnHelper != null)
                    {
                        // The helper is removed from the table only when ClearUnlocked returns
                        // true. Otherwise it stays, and the column is reported as changed in both
                        // cases.
                        if (columnHelper.ClearUnlocked())
                        {
                            featureTable.RemoveColumnHelper(columnHelper.Column.ColumnName);
                        }

                        featureTable.ColumnHelperChanged(columnHelper.Column);
                    }
                }
            }
            finally
            {
                featureTable.ResumeUpdateAutoValues();
            }
        }

        // Same refresh sequence as after import, so the grid, buttons and check boxes match the
        // new helpers.
        dataGridView1.Refresh();
        dataGridView1_SelectionChanged(dataGridView1, EventArgs.Empty);
        refreshUseDisplayNamesCheckBox();
    }

    private void buttonApplyAutoValues_Click(object sender, EventArgs e)
    {
        try
        {
            // The selected rows only decide whether to proceed. ApplyAutoValues is then called
            // once for every feature in the layer, with no column argument.
            bool hasAutoValues = false;
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                var columnInfoRow = (ColumnInfoRow)row.DataBoundItem;
                if (columnInfoRow.ColumnHelper != null && !string.IsNullOrWhiteSpace(columnInfoRow.ColumnHelper.AutoValueExpression))
                {
                    hasAutoValues = true;
                    break;
                }
            }

            if (hasAutoValues)
            {
                // When the layer isn't being edited, the user is notified and an edit session is
                // started first.
                if (!layer.Editing)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, toolTip1.GetToolTip(buttonApplyAutoValues));
                    layer.StartEditing(true);
                }

                // BeginUpdate is balanced by EndUpdate in finally, even if a feature throws.
                layer.Main.BeginUpdate();
                try
                {
                    using (var cd = ProcessInfo.Create(out ProcessInfo pd, toolTip1.GetToolTip(buttonApplyAutoValues)))
                    using (var pb = pd.Pbc?.Create(toolTip1.GetToolTip(buttonApplyAutoValues)))
                    {
                        foreach (var row in layer)
                        {
                            layer.FeatureTable.ApplyAutoValues(row);
                            if (pb != null)
                            {
                                // Each feature adds 1/FeatureCount, so 200 features advance 0.005
                                // each. With no features the loop never runs.
                                pb.IncrementProgress(1.0 / layer.FeatureCount);
                            }
                        }
                    }

                    layer.Main.RefreshMaps(layer.UsedDrawPhasesEx);
                }
                finally
                {
                    layer.Main.EndUpdate();
                }

                MessageBoxEx.Show(ResLibGoStrings.Done, toolTip1.GetToolTip(buttonApplyAutoValues));
            }
            else
            {
                MessageBoxEx.Show(ResLibViewerStrings.None_of_the_selected_Attribute_Helpers_has_an_Auto_Value_, toolTip1.GetToolTip(buttonApplyAutoValues));
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    /// <summary>
    /// Mirrors checkBox_UseDisplayNames_CheckedChanged but sets AddValueToDisplayName.
    /// newUseDisplayNamesSetting holds this box's state.
    /// </summary>
    private void checkBoxAddValueToDisplayName_CheckedChanged(object sender, EventArgs e)
    {
        if (checkBoxAddValueToDisplayName.CheckState != CheckState.Indeterminate)
        {
            bool newUseDisplayNamesSetting = checkBoxAddValueToDisplayName.Checked;
            using (main.Suspension())
            {
                var featureTable = layer.FeatureTable;
                featureTable.SuspendUpdateAutoValues();
                try
                {
                    foreach (var row in columnInfoRows)
                    {
                        if (row.ColumnHelper?.EditHelper is DropDownHelper dropDownEditHelper && dropDownEditHelper.HasDisplayNames)
                        {
                            if (dropDownEditHelper.AddValueToDisplayName != newUseDisplayNamesSetting)
                            {
                                dropDownEditHelper.AddValueToDisplayName = newUseDisplayNamesSetting;
                                layer.FeatureTable.ColumnHelperChanged(row.ColumnHelper.Column);
                            }
                        }
                    }
                }
                finally
                {
                    featureTable.ResumeUpdateAutoValues();
                }
                layer.Main.RefreshMaps(layer.UsedDrawPhasesEx);
            }
        }
        // Same rule as in the other handler; the result depends only on the display-name box.
        checkBoxAddValueToDisplayName.Enabled = checkBox_UseDisplayNames.CheckState != CheckState.Unchecked;
    }
}
