/*
 * Configures and starts a batch print of one feature layer through a layout viewer. The
 * constructor builds one row per map control layer of the layout and one row per feature layer of
 * the parent manager, keeps both lists in batchPrintSettings and binds them to the two grids. Grid
 * edits therefore land directly in the object that Save writes as XML and that Open merges back
 * into by name. Picking a layer fills the field list and decides whether quicklooks are available,
 * so Open can restore a saved field only after a layer has been picked. OK validates the inputs,
 * turns the grids into a BatchPrintFeatures job and asks for confirmation. It then optionally
 * prepares print to file, initializes the job, prints through the layout viewer form, and resets
 * and disposes the job.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering.Printing;
using QUARONEX.LibViewer.ViewerForms;

#endregion

namespace QUARONEX.LibViewer.Forms
{
    public class BatchPrintForm : Form
    {
        /// <summary>
        /// Null until a layer is picked. OK refuses to run without one.
        /// </summary>
        FeatureLayer layer = null;
        /// <summary>
        /// Source of the feature layers for the query grid, of the layer tree offered for
        /// selection, and of the feature selection that is cleared before printing. It also
        /// supplies OtherSettings, which gives the initial minimum scale and decides whether the
        /// dialog closes after success.
        /// </summary>
        private readonly MapViewerManager parentManager;
        /// <summary>
        /// Supplies the map control layers for the maps grid and is handed to BatchPrintFeatures.
        /// It gets a full refresh after printing, and its ParentManager's configuration decides
        /// whether the quicklook box is shown.
        /// </summary>
        private readonly MapViewerManager layoutMapViewerManager;
        /// <summary>
        /// Runs the actual printing through StartPrinting once the job has been initialized.
        /// </summary>
        private readonly LayoutViewerForm layoutViewerForm;
        /// <summary>
        /// Serves both as the grids' data source and as the object written and read by Save and
        /// Open.
        /// </summary>
        private readonly BatchPrintSerialzableSettings batchPrintSettings = new BatchPrintSerialzableSettings();

        /// <summary>
        /// Dialog state written by Save. The map rows and layer rows are the same list instances
        /// the grids edit.
        /// </summary>
        public class BatchPrintSerialzableSettings
        {
            /// <summary>
            /// One entry per map control layer. Its Zoom and Center flags say how the print moves
            /// that map; on load, entries are matched by Name first and then by Index.
            /// </summary>
            public List<BatchPrintMapControlLayerPositioning> BatchPrintMapControlLayerPositionings { get; set; }
            public bool UseMinZoomScale { get; set; }
            /// <summary>
            /// Kept as text, so invalid input is saved and restored unchanged; only OK parses it.
            /// </summary>
            public string MinZoomScale { get; set; }
            public bool UseDq { get; set; }
            /// <summary>
            /// Field used to build include/exclude queries. It is saved even in custom mode, but it
            /// is restored only if the currently selected layer has that field.
            /// </summary>
            public string DqField { get; set; }
            /// <summary>
            /// Mode flag only. The per-layer query text is the string property of the same name on
            /// each definition query row.
            /// </summary>
            public bool CustomDq { get; set; }
            /// <summary>
            /// One entry per feature layer of the parent manager, holding that layer's filter
            /// choice.
            /// </summary>
            public List<BatchPrintFormDefinitionQueryLayer> DefinitionQueryLayers { get; set; }
            public bool PrintToFile { get; set; }
            /// <summary>
            /// Effective quicklook choice: false whenever the box was disabled, even if it was
            /// checked.
            /// </summary>
            public bool AddQuicklooks { get; set; }
        }

        /// <summary>
        /// Per-layer filter row for the definition query grid.
        /// </summary>
        public class BatchPrintFormDefinitionQueryLayer
        {
            /// <summary>
            /// Backing fields for Include and Exclude, so each setter can clear the other flag.
            /// </summary>
            private bool include;
            private bool exclude;

            /// <summary>
            /// Layer name shown read-only in the grid.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Include and Exclude are mutually exclusive: setting either to true clears the other,
            /// while setting one to false leaves the other as it is. If a file has both set, the
            /// one applied last wins.
            /// </summary>
            public bool Include  { get { return include; } set { include = value; if (include && exclude) exclude = false; } }
            public bool Exclude { get { return exclude; } set { exclude = value; if (exclude && include) include = false; } }
            /// <summary>
            /// Free-text filter used only in custom mode. It may contain placeholders such as {ID};
            /// on OK they are filled from the first feature only for a test compile, and the stored
            /// text keeps them.
            /// </summary>
            public string CustomDq { get; set; }
            /// <summary>
            /// Not serialized. Entries read from XML have no layer, so loading copies their values
            /// into the live entries and never uses the read objects directly.
            /// </summary>
            [XmlIgnore]
            public FeatureLayer Layer { get;  }

            /// <summary>
            /// Name doubles as the key for matching saved entries on load.
            /// </summary>
            public BatchPrintFormDefinitionQueryLayer(FeatureLayer layer)
            {
                Layer = layer;
                // Reads the name from the layer at once, so a null layer throws here.
                Name = Layer.Name;
            }
            
            /// <summary>
            /// Needed by XmlSerializer. Layer stays null for objects built this way.
            /// </summary>
            public BatchPrintFormDefinitionQueryLayer()
            {
            }
        }

        /// <summary>
        /// printToFile only presets the check box; the user can still change it before pressing OK.
        /// </summary>
        public BatchPrintForm(MapViewerManager layoutMapViewerManager, MapViewerManager parentManager, bool printToFile, LayoutViewerForm layoutViewerForm)
        {
            InitializeComponent();
            // Runs after InitializeComponent, because it works on the controls that call creates.
            GuiHelpers.FixDpiScalingIssues(this);

            this.layoutMapViewerManager = layoutMapViewerManager;
            this.parentManager = parentManager;
            this.layoutViewerForm = layoutViewerForm;

            // One row per map control layer of the layout. These lists are the grids' data
            // sources, so grid edits write straight into batchPrintSettings, which Save
            // serializes.
            batchPrintSettings.BatchPrintMapControlLayerPositionings = new List<BatchPrintMapControlLayerPositioning>();
            // Graphics element layers of other kinds are skipped, so the maps grid can be empty if
            // the layout has no map control.
            foreach (var graphicsElementLayer in layoutMapViewerManager.GraphicsElementLayers)
            {
                var mapControlLayer = graphicsElementLayer as MapControlLayer;
                if (mapControlLayer != null)
                    batchPrintSettings.BatchPrintMapControlLayerPositionings.Add(new BatchPrintMapControlLayerPositioning(mapControlLayer));
            }
            // Only the designer columns bound to Name, Zoom and Center are shown.
            dataGridView_maps.AutoGenerateColumns = false;
            dataGridView_maps.DataSource = batchPrintSettings.BatchPrintMapControlLayerPositionings;

            batchPrintSettings.DefinitionQueryLayers = new List<BatchPrintFormDefinitionQueryLayer>();            
            // Every feature layer gets a row, whatever layer is later chosen for printing, because
            // any of them can receive a filter.
            foreach (var featureLayer in this.parentManager.FeatureLayers)
            {
                batchPrintSettings.DefinitionQueryLayers.Add(new BatchPrintFormDefinitionQueryLayer(featureLayer));
            }

            // Binds the help button to a topic looked up by this form's type.
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
            dataGridView_definitionQueryLayers.AutoGenerateColumns = false;
            dataGridView_definitionQueryLayers.DataSource = batchPrintSettings.DefinitionQueryLayers;
            // Include/exclude is the default mode, so the custom query column starts hidden.
            this.ColumnCustomDq.Visible = false;
            // The text box starts filled, but the value is used only once the min-scale box is
            // checked.
            textBoxMinScale.Text = this.parentManager.OtherSettings.SpecificMapScale.ToString();
            // Visibility depends on the extension; whether the box is enabled depends on the
            // selected layer.
            checkBoxQuicklooks.Visible = this.layoutMapViewerManager.ParentManager.AppConfig.IsExtensionEnabled("BatchPrintQuicklooks");

            checkBox_PrintToFile.Checked = printToFile;

        }

        /// <summary>
        /// Clears the current cell after the base call, once the form and its grids are shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // With EditOnEnter, a current cell would open in edit mode as soon as the dialog
            // appears.
            dataGridView_definitionQueryLayers.CurrentCell = null;
        }

        /// <summary>
        /// Builds a tree of the parent manager's layer group limited to feature layers and passes
        /// the current layer to the selection dialog.
        /// </summary>
        private void button_SelectLayer_Click(object sender, EventArgs e)
        {
            var root = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(parentManager.LayerGroup, new LibViewer.Helpers.WrappedLayerClassifiers.FeatureLayerClassifier());
            var selectedLayerDialog = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, layer);
            // Cancelling the selection dialog leaves the layer, the field list and the quicklook
            // box unchanged.
            if (selectedLayerDialog.ShowDialogEx() == DialogResult.OK)
            {
                // The as cast yields null if the chosen object is not a FeatureLayer, which leads
                // to the else branch below.
                layer = selectedLayerDialog.SelectedObject as FeatureLayer;
                // Cleared before refilling, so a null selection leaves no stale fields.
                comboBox_definitionQueryField.Items.Clear();

                if (layer != null)
                {
                    textBox_Layer.Text = layer.NameInTOC;
                    // Offers every column of the layer's feature table. The combo box is a
                    // drop-down list, so only these names can be chosen.
                    foreach (DataColumn column in layer.FeatureTable.Columns)
                    {
                        comboBox_definitionQueryField.Items.Add(column.ColumnName);
                    }

                    // Quicklooks need both QL_Image and QL_wf. Elsewhere the box only counts when
                    // enabled, so a checked but disabled box means off.
                    checkBoxQuicklooks.Enabled = layer.FeatureTable.Columns.Contains("QL_Image") && layer.FeatureTable.Columns.Contains("QL_wf");
                }
                else
                {
                    // Without a layer, OK will refuse to run, and quicklooks are turned off.
                    textBox_Layer.Text = null;
                    checkBoxQuicklooks.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: layer, at least one feature, DQ field, minimum scale, then
        /// the selection count. Each failed check shows a warning and returns, so the dialog stays
        /// open with its input intact.
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            try
            {
                if (layer == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                // The first feature serves both as the emptiness check and as sample data for
                // validating custom queries.
                FeatureRow firstFeature = checkBox_selected.Checked ? layer.SelectedFeatures.FirstOrDefault() : layer.FirstOrDefault();

                // With the selected-only box checked, an empty selection also ends here, because
                // FirstOrDefault on it returns null.
                if (firstFeature == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_found, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                // Custom mode needs no field here; its rows are checked later, one by one.
                if (checkBoxDefinitionQueries.Checked)
                {
                    if (radioButtonIncludeExclude.Checked)
                    {
                        if (string.IsNullOrEmpty(comboBox_definitionQueryField.Text))
                        {
                            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                            return;
                        }
                    }
                }

                // Null means no minimum scale. Non-integer text blocks printing only when the
                // option is checked.
                int? minSacle = null;
                if (checkBoxMinScale.Checked)
                {
                    int minScale;
                    // The default integer parse accepts an optional sign but no decimal point or
                    // group separators. For example, "25000" gives 25000, while "25000.5" and
                    // "25,000" are rejected.
                    if (!int.TryParse(textBoxMinScale.Text, out minScale))
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                    minSacle = minScale;
                }

                if ((checkBox_selected.Checked) && (layer.SelectedFeatures.Count == 0))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }

                // Read before any dialog is shown, so later changes to the box cannot affect this
                // run.
                bool printToFile = checkBox_PrintToFile.Checked;


                // Quicklooks are passed as Enabled and Checked together, which matches what Save
                // stores.
                var batchPrint = new BatchPrintFeatures(layoutMapViewerManager, layer, checkBox_selected.Checked, minSacle,  checkBoxQuicklooks.Enabled && checkBoxQuicklooks.Checked);


                // The data source is the positioning list built in the constructor.
                var data = (List<BatchPrintMapControlLayerPositioning>)dataGridView_maps.DataSource;
                // Rows with neither flag checked add nothing, so their maps stay as they are
                // during printing.
                foreach (var mapControlLayer in data)
                {
                    // Zoom takes precedence: a row with both Zoom and Center checked is only
                    // zoomed.
                    if (mapControlLayer.Zoom)
                        batchPrint.ZoomedMapControlLayer.Add(mapControlLayer.MapControlLayer);
                    else if (mapControlLayer.Center)
                        batchPrint.CenteredMapControlLayer.Add(mapControlLayer.MapControlLayer);
                }


                if (checkBoxDefinitionQueries.Checked)
                {
                    if (radioButtonIncludeExclude.Checked)
                    {
                        // Taken from the combo box, which lists the columns of the print layer.
                        var definitionQueryFieldName = comboBox_definitionQueryField.Text;

                        var dgvDq = (List<BatchPrintFormDefinitionQueryLayer>)dataGridView_definitionQueryLayers.DataSource;
                        foreach (var def in dgvDq)
                        {
                            // Rows with neither flag checked add no query, so those layers are
                            // printed unfiltered.
                            if (def.Include || def.Exclude)
                            {
                                // The field list comes from the print layer only, so every
                                // filtered layer must be checked for that field separately.
                                if (!def.Layer.FeatureTable.Columns.Contains(definitionQueryFieldName))
                                {
                                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__doesn_t_have_the_attribute__1__,def.Layer.Name,definitionQueryFieldName), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                                    return;
                                }

                                // The column type of the filtered layer, not of the print layer,
                                // decides whether the placeholder is quoted.
                                bool fieldIsNumeric = DataTableHelpers.IsNumericType(def.Layer.FeatureTable.Columns[definitionQueryFieldName].DataType);
                                // Numeric fields compare unquoted and other fields quoted. For a
                                // field ID, Include gives [ID] == {ID} for numbers and [ID] ==
                                // "{ID}" for text; Exclude gives != instead.
                                var exp = def.Include ? "==" : "!=";
                                string customDq;
                                if (fieldIsNumeric)
                                    customDq = $"[{definitionQueryFieldName}] {exp} {{{definitionQueryFieldName}}}";
                                else
                                    customDq = $"[{definitionQueryFieldName}] {exp} \"{{{definitionQueryFieldName}}}\"";
                                // Every query in this mode compares the filtered layer's field
                                // with the same-named placeholder of the current feature.
                                batchPrint.DefinitionQueryLayers.Add(new BatchPrintLayerDefinitionQuery(def.Layer, customDq));
                            }
                        }
                    }
                    else
                    {
                        // In custom mode only rows with non-blank text count; the Include and
                        // Exclude flags are ignored.
                        foreach (var def in ((List<BatchPrintFormDefinitionQueryLayer>)dataGridView_definitionQueryLayers.DataSource).Where(d=>!String.IsNullOrWhiteSpace(d.CustomDq)))
                        {
                            // The Include and Exclude flags of these rows are ignored; only rows
                            // with non-blank text get here.
                            var customDqLayer = new BatchPrintLayerDefinitionQuery(def.Layer, def.CustomDq);
                            // The test compile works on this expression rather than on the raw
                            // grid text.
                            string filter = customDqLayer.FilterFuncExpression;

                            // Placeholders such as {ID} are filled with the first feature's values
                            // of the print layer, matched case-insensitively and formatted with
                            // the invariant culture. This gives a concrete expression that can be
                            // test-compiled against the filtered layer.
                            foreach (DataColumn col in layer.Columns)
                            {
                                // Example: the filter [ID] == {id}, with a first feature whose ID
                                // is 42, becomes [ID] == 42, because {id} matches the column ID
                                // regardless of case. A decimal 1.5 becomes "1.5" in any UI
                                // culture.
                                filter = MiscHelpers.ReplaceString(filter, "{" + col.ColumnName + "}", Convert.ToString(firstFeature[col], System.Globalization.CultureInfo.InvariantCulture), StringComparison.InvariantCultureIgnoreCase);
                            }

                            try
                            {
                                // The compiled result is discarded; the call only surfaces syntax
                                // errors before printing. The query added afterwards keeps its
                                // unfilled placeholders.
                                LibViewer.Helpers.Expressions.GenericFieldCalculatorExpression<FeatureRow, FeatureRow, DataColumn>.CreateExpression(filter, customDqLayer.Layer, true);
                            }
                            catch (Exception ex)
                            {
                                // The warning carries the layer name and the compiler message,
                                // under the custom-mode radio button's caption. Nothing has been
                                // printed at this point.
                                MessageBoxEx.Show(customDqLayer.Layer.Name + ": " + ex.Message, this.radioButtonCustomDq.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                                return;
                            }

                            // Added only after the test compile succeeded, so one bad row stops
                            // the whole job before printing.
                            batchPrint.DefinitionQueryLayers.Add(customDqLayer);
                        }                        
                    }                        
                }
                
                // Confirmation happens before any print-to-file prompt. Declining leaves the map
                // untouched.
                if(MessageBoxEx.Show(batchPrint.PageCount.ToString() + " " + ResLibViewerStrings.Pages_will_be_printed_ + "\r\n" + ResLibViewerStrings.Continue, ResLibViewerStrings.Batch_Print_Vector_Layer, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) != MessageBoxExResult.Yes)
                    return;

                // Stays null when printing to a printer; StartPrinting and the final OpenResult
                // both take that case.
                PrintToFileSettings printToFileSettings = null;
                if (printToFile)
                {
                    // Null means the file settings step was cancelled, so nothing is printed.
                    printToFileSettings = batchPrint.PreparePrintToFile();
                    // Checked right after the page-count confirmation, so cancelling the file step
                    // also leaves the map untouched.
                    if(printToFileSettings == null) 
                        return;
                }

                // ResetMap and Dispose run even if printing throws. The exception then reaches the
                // outer catch, so the refreshes and the close are skipped.
                try
                {
                    // Initialize runs while the feature selection still exists; the selection is
                    // cleared only afterwards.
                    batchPrint.Initialize();

                    // Runs after Initialize and before StartPrinting, so the job reads the
                    // selection before it is cleared.
                    parentManager.ClearFeatureSelection();
                    // Receives the null settings when printing to a printer rather than to a file.
                    layoutViewerForm.StartPrinting(printToFileSettings, batchPrint);
                }
                finally
                {
                    // ResetMap comes before Dispose, so the map is reset while the job is still
                    // usable.
                    batchPrint.ResetMap();
                    batchPrint.Dispose();
                }

                // The parent view needs only a selection refresh after the clear; the layout is
                // refreshed completely because the print job changed its maps.
                parentManager.RefreshMaps(MapRefresh.Selection);
                layoutMapViewerManager.RefreshMaps(MapRefresh.Everything);

                // Runs only when printing to file, after the maps have been refreshed.
                printToFileSettings?.OpenResult();

                // If the setting is off, the dialog stays open with all choices in place for
                // another run.
                if (parentManager.OtherSettings.CloseToolWindowsOnSuccess)
                    this.Close();

            }
            catch (Exception ex)
            {
                // Any failure in OK, including one thrown by printing, is only logged, and the
                // dialog stays open.
                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
            }

        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Sets the result before closing, so a caller that shows the dialog sees Cancel.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void dataGridView_maps_MouseUp(object sender, MouseEventArgs e)
        {
            // Commits the clicked checkbox to the bound object at once, so the row's value is
            // current without leaving the cell; Invalidate redraws the grid.
            dataGridView_maps.EndEdit();
            // Without the redraw, the check mark could look stale until the row is repainted.
            dataGridView_maps.Invalidate(true);
        }

        private void checkBoxMinScale_CheckedChanged(object sender, EventArgs e)
        {
            // Enables or disables the label and the text box together with the check box; the text
            // itself is kept.
            textBoxMinScale.Enabled = labelMinScale.Enabled = checkBoxMinScale.Checked;
        }

        private void checkBoxDefinitionQueries_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the group also disables the radio buttons, the field box and the query
            // grid inside it.
            groupBox1.Enabled = checkBoxDefinitionQueries.Checked;
        }

        /// <summary>
        /// Attached to the definition query grid, which is disabled along with groupBox1. Header
        /// visual styles are turned off while disabled so the gray colours take effect.
        /// </summary>
        private void DataGridView_EnabledChanged(object sender, EventArgs e)
        {
            // The handler is attached only to the definition query grid, so the cast always
            // succeeds there.
            DataGridView dgv = sender as DataGridView;
            if (!dgv.Enabled)
            {

                dgv.DefaultCellStyle.BackColor = SystemColors.Control;
                dgv.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                dgv.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
                dgv.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;

                dgv.EnableHeadersVisualStyles = false; // to prevent parts of the style to stay in lighter color
                // Removes the current-cell highlight so that no cell looks active while the grid
                // is disabled.
                dgv.CurrentCell = null;
            }
            else
            {
                // Restores the normal window colours and the themed headers when the grid is
                // enabled again.
                dgv.DefaultCellStyle.BackColor = SystemColors.Window;
                dgv.DefaultCellStyle.ForeColor = SystemColors.ControlText;
                dgv.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Window;
                dgv.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
                dgv.EnableHeadersVisualStyles = true;
            }
        }

        /// <summary>
        /// Only radioButtonIncludeExclude is wired to this handler. Because the two radio buttons
        /// toggle each other, a click on either one raises it.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The field box applies only to include/exclude mode.
            labelDqField.Enabled = comboBox_definitionQueryField.Enabled = radioButtonIncludeExclude.Checked;
            // The two modes show different columns: the flag columns for include/exclude mode, and
            // the text column for custom mode.
            ColumnExlude.Visible = ColumnInclude.Visible = radioButtonIncludeExclude.Checked;
            ColumnCustomDq.Visible = radioButtonCustomDq.Checked;
        }

        private void dataGridView_definitionQueryLayers_MouseUp(object sender, MouseEventArgs e)
        {
            // Same commit-on-click handling as the maps grid, so Include and Exclude clear each
            // other as soon as a box is clicked.
            dataGridView_definitionQueryLayers.EndEdit();
            dataGridView_definitionQueryLayers.Invalidate(true);
        }

        /// <summary>
        /// Copies the control states into batchPrintSettings before the file dialog opens. The grid
        /// rows need no copying, because they already are the lists in that object.
        /// </summary>
        private void button_Save_Click(object sender, EventArgs e)
        {
            batchPrintSettings.UseMinZoomScale = checkBoxMinScale.Checked;
            batchPrintSettings.MinZoomScale = textBoxMinScale.Text;
            batchPrintSettings.UseDq = checkBoxDefinitionQueries.Checked;
            // Saved in both modes, so switching modes in a loaded file keeps the field.
            batchPrintSettings.DqField = comboBox_definitionQueryField.Text;
            // True only when definition queries are on and custom mode is chosen.
            batchPrintSettings.CustomDq = checkBoxDefinitionQueries.Checked && radioButtonCustomDq.Checked;
            batchPrintSettings.PrintToFile = checkBox_PrintToFile.Checked;
            // Stores the effective value, so a box that is checked but disabled is saved as false.
            batchPrintSettings.AddQuicklooks = checkBoxQuicklooks.Enabled && checkBoxQuicklooks.Checked;

            // A null or empty name means the file dialog was cancelled, and nothing is written.
            var fileName = GuiHelpers.BrowseSaveFile("Batch Print Settings XML (*.xml)|*.xml", "xml", null, "BatchPrintSettings", "BatchPrintSettings.xml", true);
            if (!string.IsNullOrEmpty(fileName))
            {
                // XmlSerializer writes the public read/write properties; the Layer of each query
                // row is skipped by XmlIgnore.
                var ser = new XmlSerializer(typeof(BatchPrintSerialzableSettings));
                // FileMode.Create overwrites an existing file.
                using (var fs = new FileStream(fileName, FileMode.Create))
                {
                    ser.Serialize(fs, batchPrintSettings);
                }
            }
        }

        /// <summary>
        /// Applies a saved file to the current dialog rather than replacing it. The live row lists
        /// are kept and only the values of matching entries change.
        /// </summary>
        private void button_Open_Click(object sender, EventArgs e)
        {
            try
            {
                var fileName = GuiHelpers.BrowseFile("Batch Print Settings XML (*.xml)|*.xml", 1, null, "BatchPrintSettings", null);
                if (!string.IsNullOrEmpty(fileName))
                {
                    var ser = new XmlSerializer(typeof(BatchPrintSerialzableSettings));
                    // FileMode.Open fails for a missing file, and the catch below only logs that.
                    using(var fs = new FileStream(fileName, FileMode.Open))
                    {
                        // The query entries read here pass through the same Include and Exclude
                        // setters, so at most one of their two flags is true.
                        var newBatchPrintSettings = (BatchPrintSerialzableSettings)ser.Deserialize(fs);

                        // Setting Checked raises the check box's handler, which enables or
                        // disables the text box to match.
                        checkBoxMinScale.Checked = newBatchPrintSettings.UseMinZoomScale;
                        // Restored as text; it is validated only when OK is pressed.
                        textBoxMinScale.Text = newBatchPrintSettings.MinZoomScale;

                        // Restores the check even if the box is disabled, where it has no effect.
                        checkBoxQuicklooks.Checked = newBatchPrintSettings.AddQuicklooks;

                        // Raises the handler that enables or disables the definition query group.
                        checkBoxDefinitionQueries.Checked = newBatchPrintSettings.UseDq;
                        // The combo box is a drop-down list filled from the currently selected
                        // layer, so a saved field applies only if that layer has it. The layer
                        // itself is not saved.
                        if (comboBox_definitionQueryField.Items.Contains(newBatchPrintSettings.DqField))
                        {
                            // Setting Text on a drop-down list selects the matching item, which is
                            // why the name is checked against Items first.
                            comboBox_definitionQueryField.Text = newBatchPrintSettings.DqField;
                        }
                        // Only switches to custom mode; false leaves the current mode as it is.
                        if (newBatchPrintSettings.CustomDq)
                        {
                            // Checking the custom button unchecks the include/exclude button,
                            // whose handler then swaps the visible grid columns.
                            radioButtonCustomDq.Checked = true;
                        }

                        foreach (var read in newBatchPrintSettings.BatchPrintMapControlLayerPositionings)
                        {
                            // Matches by name first and falls back to the index. Saved entries
                            // matching neither are ignored.
                            var setting = batchPrintSettings.BatchPrintMapControlLayerPositionings.FirstOrDefault(p => p.Name == read.Name);
                            // The Index fallback can restore flags onto a map whose name has
                            // changed.
                            if (setting == null)
                                setting = batchPrintSettings.BatchPrintMapControlLayerPositionings.FirstOrDefault(p => p.Index == read.Index);

                            if (setting != null)
                            {
                                // Only the flags are copied, and the live row keeps its own map
                                // control layer.
                                setting.Center = read.Center;
                                setting.Zoom = read.Zoom;
                            }
                        }
                        // The bound objects raise no change notifications, so the grid must be
                        // refreshed by hand.
                        dataGridView_maps.Refresh();


                        // Saved rows carry no layer, so their values are copied onto the live rows
                        // that hold one.
                        foreach (var read in newBatchPrintSettings.DefinitionQueryLayers)
                        {
                            // Matched by layer name only. Saved entries for layers absent from the
                            // map are dropped.
                            var setting = batchPrintSettings.DefinitionQueryLayers.FirstOrDefault(p => p.Name == read.Name);

                            if (setting != null)
                            {
                                setting.CustomDq = read.CustomDq;
                                // Include is set before Exclude. Because the read entry has at
                                // most one flag set, the live row ends with exactly the saved
                                // pair.
                                setting.Include = read.Include;
                                setting.Exclude = read.Exclude;
                            }
                        }

                        dataGridView_definitionQueryLayers.Refresh();

                        // Restored last, so an exception earlier in the loading leaves this box
                        // unchanged.
                        checkBox_PrintToFile.Checked = newBatchPrintSettings.PrintToFile;
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception partway through leaves the controls partly updated and is only
                // logged.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is created only when the designer adds container-owned components; it is
            // null here, so the check guards against that.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls, applies their localized resources and wires every event handler
        /// used by this form. The grids bind to properties through DataPropertyName.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchPrintForm));
            this.textBox_Layer = new System.Windows.Forms.TextBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.dataGridView_maps = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUse = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colColor = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.comboBox_definitionQueryField = new System.Windows.Forms.ComboBox();
            this.dataGridView_definitionQueryLayers = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCustomDq = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnInclude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnExlude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.checkBox_PrintToFile = new System.Windows.Forms.CheckBox();
            this.checkBoxMinScale = new System.Windows.Forms.CheckBox();
            this.textBoxMinScale = new System.Windows.Forms.TextBox();
            this.labelMinScale = new System.Windows.Forms.Label();
            this.radioButtonIncludeExclude = new System.Windows.Forms.RadioButton();
            this.labelDqField = new System.Windows.Forms.Label();
            this.radioButtonCustomDq = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxDefinitionQueries = new System.Windows.Forms.CheckBox();
            this.button_Open = new System.Windows.Forms.Button();
            this.button_Save = new System.Windows.Forms.Button();
            this.checkBoxQuicklooks = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_maps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_definitionQueryLayers)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_Layer
            // 
            resources.ApplyResources(this.textBox_Layer, "textBox_Layer");
            this.textBox_Layer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            this.textBox_Layer.Name = "textBox_Layer";
            this.textBox_Layer.ReadOnly = true;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // dataGridView_maps
            // 
            this.dataGridView_maps.AllowUserToAddRows = false;
            this.dataGridView_maps.AllowUserToDeleteRows = false;
            this.dataGridView_maps.AllowUserToResizeColumns = false;
            this.dataGridView_maps.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_maps, "dataGridView_maps");
            this.dataGridView_maps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_maps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.ColUse,
            this.colColor});
            this.dataGridView_maps.Name = "dataGridView_maps";
            this.dataGridView_maps.RowHeadersVisible = false;
            this.dataGridView_maps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_maps.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_maps_MouseUp);
            // 
            // colName
            // 
            this.colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colName.DataPropertyName = "Name";
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // ColUse
            // 
            this.ColUse.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColUse.DataPropertyName = "Zoom";
            this.ColUse.FillWeight = 40F;
            resources.ApplyResources(this.ColUse, "ColUse");
            this.ColUse.Name = "ColUse";
            // 
            // colColor
            // 
            this.colColor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colColor.DataPropertyName = "Center";
            this.colColor.FillWeight = 40F;
            resources.ApplyResources(this.colColor, "colColor");
            this.colColor.Name = "colColor";
            this.colColor.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // comboBox_definitionQueryField
            // 
            resources.ApplyResources(this.comboBox_definitionQueryField, "comboBox_definitionQueryField");
            this.comboBox_definitionQueryField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_definitionQueryField.FormattingEnabled = true;
            this.comboBox_definitionQueryField.Name = "comboBox_definitionQueryField";
            // 
            // dataGridView_definitionQueryLayers
            // 
            this.dataGridView_definitionQueryLayers.AllowUserToAddRows = false;
            this.dataGridView_definitionQueryLayers.AllowUserToDeleteRows = false;
            this.dataGridView_definitionQueryLayers.AllowUserToResizeColumns = false;
            this.dataGridView_definitionQueryLayers.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_definitionQueryLayers, "dataGridView_definitionQueryLayers");
            this.dataGridView_definitionQueryLayers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_definitionQueryLayers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnCustomDq,
            this.ColumnInclude,
            this.ColumnExlude});
            this.dataGridView_definitionQueryLayers.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView_definitionQueryLayers.Name = "dataGridView_definitionQueryLayers";
            this.dataGridView_definitionQueryLayers.RowHeadersVisible = false;
            this.dataGridView_definitionQueryLayers.EnabledChanged += new System.EventHandler(this.DataGridView_EnabledChanged);
            this.dataGridView_definitionQueryLayers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_definitionQueryLayers_MouseUp);
            // 
            // ColumnName
            // 
            this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnName.DataPropertyName = "Name";
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.ReadOnly = true;
            // 
            // ColumnCustomDq
            // 
            this.ColumnCustomDq.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColumnCustomDq.DataPropertyName = "CustomDq";
            this.ColumnCustomDq.FillWeight = 200F;
            resources.ApplyResources(this.ColumnCustomDq, "ColumnCustomDq");
            this.ColumnCustomDq.Name = "ColumnCustomDq";
            // 
            // ColumnInclude
            // 
            this.ColumnInclude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ColumnInclude.DataPropertyName = "Include";
            this.ColumnInclude.FillWeight = 40F;
            resources.ApplyResources(this.ColumnInclude, "ColumnInclude");
            this.ColumnInclude.Name = "ColumnInclude";
            // 
            // ColumnExlude
            // 
            this.ColumnExlude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ColumnExlude.DataPropertyName = "Exclude";
            this.ColumnExlude.FillWeight = 40F;
            resources.ApplyResources(this.ColumnExlude, "ColumnExlude");
            this.ColumnExlude.Name = "ColumnExlude";
            this.ColumnExlude.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // checkBox_PrintToFile
            // 
            resources.ApplyResources(this.checkBox_PrintToFile, "checkBox_PrintToFile");
            this.checkBox_PrintToFile.Name = "checkBox_PrintToFile";
            this.checkBox_PrintToFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxMinScale
            // 
            resources.ApplyResources(this.checkBoxMinScale, "checkBoxMinScale");
            this.checkBoxMinScale.Name = "checkBoxMinScale";
            this.checkBoxMinScale.UseVisualStyleBackColor = true;
            this.checkBoxMinScale.CheckedChanged += new System.EventHandler(this.checkBoxMinScale_CheckedChanged);
            // 
            // textBoxMinScale
            // 
            resources.ApplyResources(this.textBoxMinScale, "textBoxMinScale");
            this.textBoxMinScale.Name = "textBoxMinScale";
            // 
            // labelMinScale
            // 
            resources.ApplyResources(this.labelMinScale, "labelMinScale");
            this.labelMinScale.Name = "labelMinScale";
            // 
            // radioButtonIncludeExclude
            // 
            this.radioButtonIncludeExclude.Checked = true;
            resources.ApplyResources(this.radioButtonIncludeExclude, "radioButtonIncludeExclude");
            this.radioButtonIncludeExclude.Name = "radioButtonIncludeExclude";
            this.radioButtonIncludeExclude.TabStop = true;
            this.radioButtonIncludeExclude.UseVisualStyleBackColor = true;
            this.radioButtonIncludeExclude.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // labelDqField
            // 
            resources.ApplyResources(this.labelDqField, "labelDqField");
            this.labelDqField.Name = "labelDqField";
            // 
            // radioButtonCustomDq
            // 
            resources.ApplyResources(this.radioButtonCustomDq, "radioButtonCustomDq");
            this.radioButtonCustomDq.Name = "radioButtonCustomDq";
            this.radioButtonCustomDq.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonCustomDq);
            this.groupBox1.Controls.Add(this.labelDqField);
            this.groupBox1.Controls.Add(this.radioButtonIncludeExclude);
            this.groupBox1.Controls.Add(this.dataGridView_definitionQueryLayers);
            this.groupBox1.Controls.Add(this.comboBox_definitionQueryField);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxDefinitionQueries
            // 
            resources.ApplyResources(this.checkBoxDefinitionQueries, "checkBoxDefinitionQueries");
            this.checkBoxDefinitionQueries.Name = "checkBoxDefinitionQueries";
            this.checkBoxDefinitionQueries.UseVisualStyleBackColor = true;
            this.checkBoxDefinitionQueries.CheckedChanged += new System.EventHandler(this.checkBoxDefinitionQueries_CheckedChanged);
            // 
            // button_Open
            // 
            resources.ApplyResources(this.button_Open, "button_Open");
            this.button_Open.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Folder;
            this.button_Open.Name = "button_Open";
            this.button_Open.UseVisualStyleBackColor = true;
            this.button_Open.Click += new System.EventHandler(this.button_Open_Click);
            // 
            // button_Save
            // 
            resources.ApplyResources(this.button_Save, "button_Save");
            this.button_Save.Image = global::QUARONEX.LibViewer.ResLibViewerImages.Save;
            this.button_Save.Name = "button_Save";
            this.button_Save.UseVisualStyleBackColor = true;
            this.button_Save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // checkBoxQuicklooks
            // 
            resources.ApplyResources(this.checkBoxQuicklooks, "checkBoxQuicklooks");
            this.checkBoxQuicklooks.Name = "checkBoxQuicklooks";
            this.checkBoxQuicklooks.UseVisualStyleBackColor = true;
            // 
            // BatchPrintForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxQuicklooks);
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.button_Save);
            this.Controls.Add(this.checkBoxDefinitionQueries);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxMinScale);
            this.Controls.Add(this.checkBoxMinScale);
            this.Controls.Add(this.checkBox_PrintToFile);
            this.Controls.Add(this.dataGridView_maps);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.textBox_Layer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.labelMinScale);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchPrintForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_maps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_definitionQueryLayers)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Stays null unless the designer adds container-owned components; Dispose checks it for
        /// that reason.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox_Layer;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_OK;
        /// <summary>
        /// Maps grid. Its columns bind to Name, Zoom and Center of each positioning row.
        /// </summary>
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_maps;
        private System.Windows.Forms.ComboBox comboBox_definitionQueryField;
        /// <summary>
        /// Query grid. It uses EditOnEnter, so a focused cell opens for editing at once, which is
        /// why OnShown and the disabled state clear CurrentCell.
        /// </summary>
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_definitionQueryLayers;
        private System.Windows.Forms.CheckBox checkBox_PrintToFile;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        /// <summary>
        /// Despite its name, this column is bound to Zoom.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColUse;
        /// <summary>
        /// Despite its name, this column is bound to Center.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn colColor;
        private System.Windows.Forms.CheckBox checkBoxMinScale;
        private System.Windows.Forms.TextBox textBoxMinScale;
        private System.Windows.Forms.Label labelMinScale;
        private System.Windows.Forms.RadioButton radioButtonIncludeExclude;
        private System.Windows.Forms.Label labelDqField;
        private System.Windows.Forms.RadioButton radioButtonCustomDq;
        /// <summary>
        /// Container for the definition query controls, enabled by checkBoxDefinitionQueries.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxDefinitionQueries;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        /// <summary>
        /// Bound to the per-row query text and visible only in custom mode.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCustomDq;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnInclude;
        /// <summary>
        /// Bound to Exclude and hidden together with the Include column in custom mode.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnExlude;
        private System.Windows.Forms.Button button_Open;
        private System.Windows.Forms.Button button_Save;
        /// <summary>
        /// Shown only when the extension is enabled, enabled only for layers with both quicklook
        /// columns, and honoured only while enabled.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxQuicklooks;
    }
}
