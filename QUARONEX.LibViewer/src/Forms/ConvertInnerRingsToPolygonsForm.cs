/*
 * Lets the user pick a polygon feature layer and an output vector file, then writes each hole
 * (inner ring) of the layer's multipolygons as its own polygon feature into a new table that
 * copies the source's columns. The layer comes from a tree dialog and the path from a save dialog;
 * both are kept until the start button reads them along with optional minimum and maximum area
 * limits. Input is checked first. The conversion then edits the new table inside a block that
 * either commits or discards the edits. A non-empty result is added to the map as a new layer, and
 * an empty one is deleted.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Form to convert inner rings of polygons to new polygon features.
    /// </summary>
    public class ConvertInnerRingsToPolygonsForm : Form
    {
        #region Fields

        System.ComponentModel.IContainer components = null;
        private Button button_start;
        private Label label1;
        private Button btnShowHelp;
        private Button button_SelectLayer1;
        private TextBox textBox_SelectedLayer1;
        private Button button_cancel;
        private CheckBox checkBox_selected;
        /// <summary>
        /// Map manager given to the constructor; it supplies the layer tree, the save dialog, the
        /// close-on-success setting and the place where the output layer is added.
        /// </summary>
        private readonly MapViewerManager main;
        /// <summary>
        /// Stays null until the user picks a layer, and the start button refuses to run while it is
        /// null.
        /// </summary>
        private FeatureLayer featLayer;
        private Button button_browse;
        private Label label2;
        private TextBox textBox_file;
        private CheckBox checkBoxMin;
        private TextBox textBoxMinArea;
        private Label label4;
        private Label label5;
        private TextBox textBoxMaxArea;
        private CheckBox checkBoxMax;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ConvertInnerRingsToPolygonsForm(MapViewerManager main)
        {
            InitializeComponent();
            // Called after InitializeComponent, so the form's controls already exist when the
            // scaling helper receives the form.
            QUARONEX.LibGo.WinForms.GuiHelpers.FixDpiScalingIssues(this);
            this.main = main;
            // Links the help button to a topic chosen by this form's type.
            QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }
        #endregion

        #region Private Functions

        private void button_start_Click(object sender, EventArgs e)
        {
            // Null means no limit; a limit is set only when its box is checked and its text
            // parses.
            double? minArea = null;
            double? maxArea = null;
            // Layer and output file are checked before the area fields, so no file is created
            // while input is incomplete.
            if (featLayer == null || string.IsNullOrWhiteSpace(textBox_file.Text))
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            // When a box is unchecked its text is ignored, even if it would not parse.
            if (checkBoxMin.Checked)
            {
                double v;
                // TryParse uses the current culture, so the decimal separator the user types must
                // match the system locale.
                if (!double.TryParse(textBoxMinArea.Text, out v))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                // For example, with the box checked and "100" typed, minArea becomes 100, and
                // holes smaller than 100 are skipped.
                minArea = v;
            }
            if (checkBoxMax.Checked)
            {
                double v;
                if (!double.TryParse(textBoxMaxArea.Text, out v))
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
                maxArea = v;
            }
            try
            {
                // Passed by ref, so the copy routine may fill or replace it; nothing reads it
                // afterwards.
                UniqueList<string> fieldsNotToTransfer = new UniqueList<string>();
                DataColumnMapping[] mappings;
                // The output table takes the source's shape type, Z awareness and spatial
                // references, and the mappings pair source columns with destination columns for
                // the attribute copy below.
                var dest = featLayer.FeatureTable.CreateEmptyFeatureTableCopy(textBox_file.Text, featLayer.FeatureTable.ShapeType, featLayer.FeatureTable.ZAware, featLayer.FeatureTable.SrcSpatRef, featLayer.FeatureTable.DestSpatRef, null, ref fieldsNotToTransfer, out mappings);
                // This editing session is closed either by the commit after the loop or by the
                // discard in the catch block.
                dest.StartEditing();
                // A FeatureLayer enumerates as its feature rows; by default every feature is
                // processed.
                IEnumerable<FeatureRow> featureRows = featLayer;
                if (checkBox_selected.Checked)
                {
                    // Only the selected features are processed; if none are selected, nothing is
                    // written.
                    featureRows = featLayer.SelectedFeatures;
                }
                // Counts written holes; after the loop it decides between adding a layer and
                // deleting the file.
                var counter = 0;
                try
                {
                    foreach (var featureRow in featureRows)
                    {
                        // Features whose geometry is not a DMultiPolygon are skipped without
                        // notice.
                        if (featureRow.Geometry is DMultiPolygon mp)
                        {
                            foreach (var poly in mp.Polygons)
                            {
                                // Polygons without holes add nothing; a multipolygon with two
                                // parts, one with three holes and one with none, yields three
                                // features.
                                foreach (var inRing in poly.InRings)
                                {
                                    // The hole's ring is reversed so it can stand as the outer
                                    // ring of a new single polygon; each hole becomes its own
                                    // feature.
                                    var p = new DMultiPolygon(new DSinglePolygon(inRing.getReversedRing()));
                                    // With min 10 and max 50, holes of area 5 and 60 are skipped,
                                    // while holes of area 10, 30 and 50 are written.
                                    if (minArea != null || maxArea != null)
                                    {
                                        // Area is measured only when a limit is set, so without
                                        // limits every hole is written whatever its area.
                                        p.GetMetricMeasures(out var area, out _, false);
                                        // A hole whose area cannot be measured is dropped whenever
                                        // either limit is active.
                                        if (area == null)
                                        {
                                            continue;
                                        }
                                        // Both limits are inclusive: an area equal to the minimum
                                        // or maximum is kept.
                                        if (minArea != null && area.Value < minArea)
                                        {
                                            continue;
                                        }
                                        if (maxArea != null && area.Value > maxArea)
                                        {
                                            continue;
                                        }
                                    }
                                    // A row is created only after the hole passes the area
                                    // filters, so skipped holes leave no empty rows.
                                    var newFeatRow = dest.CreateAndAttachNewFeature();
                                    foreach (var map in mappings)
                                    {
                                        // Each mapping copies source column A into destination
                                        // column B, so every hole carries the attributes of the
                                        // feature it came from.
                                        newFeatRow[map.B] = featureRow[map.A];
                                    }
                                    // The geometry is the reversed hole wrapped as a one-part
                                    // multipolygon, which matches the source's polygon shape type.
                                    newFeatRow.Geometry = p;
                                    counter++;
                                }
                            }
                        }
                    }
                    // Passing true keeps the edits. This runs only if every feature was processed
                    // without an exception.
                    dest.StopEditing(ProcessInfo.NoDialog, true);
                }
                catch
                {
                    // On failure the edits are discarded and the table disposed before rethrowing;
                    // the outer handler only logs, so no message is shown.
                    dest.StopEditing(ProcessInfo.NoDialog, false);
                    dest.Dispose();
                    throw;
                }
                if (counter > 0)
                {
                    // The new layer is named after the output table and is built from the same
                    // table object that was just edited.
                    var layer = FeatureLayer.CreateFromTable(dest, main, dest.TableName);
                    main.AddLayers(layer);
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_created_, counter), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
                }
                else
                {
                    // With no holes written, the empty output is disposed and its file deleted, so
                    // the run leaves no file behind.
                    dest.Dispose();
                    // Deletes by the path still shown in the text box, which is the path the table
                    // was created with.
                    FileHelpers.DeleteShapeFile(textBox_file.Text);
                    MessageBoxEx.Show(ResLibViewerStrings.Nothing_to_do_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Info);
                }
                // Reached after both outcomes, including "nothing to do", so the window can close
                // even when no layer was added.
                if (main.OtherSettings.CloseToolWindowsOnSuccess)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only and the form stays open for another try.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the previous layer and its name unchanged.
        /// </summary>
        private void button_SelectLayer1_Click(object sender, EventArgs e)
        {
            // The classifier limits the tree to polygon feature layers, which is why the cast
            // below is expected to hold.
            var layer = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolygonFeatureLayerClassifier());
            SelectFromTreeForm form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, layer, featLayer);
            if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
            {
                // The layer name is shown in the read-only box, so the user can see which layer
                // will be processed.
                featLayer = (FeatureLayer)form.SelectedObject;
                textBox_SelectedLayer1.Text = featLayer.Name;
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Sets Cancel before closing so a caller that shows this form as a dialog can tell
            // that no run was confirmed.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_browse_Click(object sender, EventArgs e)
        {
            // featLayer may still be null here if no layer has been picked yet.
            var outFile = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "InnerRings", new[] { featLayer });
            // An empty or null result leaves any earlier path in place.
            if (!string.IsNullOrEmpty(outFile))
            {
                textBox_file.Text = outFile;
            }
        }
        #endregion

        private void checkBoxMin_CheckedChanged(object sender, EventArgs e)
        {
            // The area text is read only while its box is checked.
            textBoxMinArea.Enabled = checkBoxMin.Checked;
        }

        /// <summary>
        /// Same rule as the minimum box: the text box follows the check state.
        /// </summary>
        private void checkBoxMax_CheckedChanged(object sender, EventArgs e)
        {
            textBoxMaxArea.Enabled = checkBoxMax.Checked;
        }

        /// <summary>
        /// Releases the designer component container when disposing; the controls themselves are
        /// disposed by the base form.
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
        /// Positions, texts and sizes come from the form's resource file through ApplyResources.
        /// The event wiring here links Start, Cancel, Browse and layer selection to their handlers,
        /// and links the two area boxes to the enable and disable handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertInnerRingsToPolygonsForm));
            this.button_start = new Button();
            this.label1 = new Label();
            this.btnShowHelp = new Button();
            this.button_SelectLayer1 = new Button();
            this.textBox_SelectedLayer1 = new TextBox();
            this.button_cancel = new Button();
            this.checkBox_selected = new CheckBox();
            this.button_browse = new Button();
            this.label2 = new Label();
            this.textBox_file = new TextBox();
            this.checkBoxMin = new CheckBox();
            this.textBoxMinArea = new TextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            this.textBoxMaxArea = new TextBox();
            this.checkBoxMax = new CheckBox();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer1
            // 
            resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
            this.button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer1.Name = "button_SelectLayer1";
            this.button_SelectLayer1.UseVisualStyleBackColor = true;
            this.button_SelectLayer1.Click += new EventHandler(this.button_SelectLayer1_Click);
            // 
            // textBox_SelectedLayer1
            // 
            resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
            this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
            this.textBox_SelectedLayer1.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new EventHandler(this.button_browse_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // checkBoxMin
            // 
            resources.ApplyResources(this.checkBoxMin, "checkBoxMin");
            this.checkBoxMin.Name = "checkBoxMin";
            this.checkBoxMin.CheckedChanged += new EventHandler(this.checkBoxMin_CheckedChanged);
            // 
            // textBoxMinArea
            // 
            resources.ApplyResources(this.textBoxMinArea, "textBoxMinArea");
            this.textBoxMinArea.Name = "textBoxMinArea";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // textBoxMaxArea
            // 
            resources.ApplyResources(this.textBoxMaxArea, "textBoxMaxArea");
            this.textBoxMaxArea.Name = "textBoxMaxArea";
            // 
            // checkBoxMax
            // 
            resources.ApplyResources(this.checkBoxMax, "checkBoxMax");
            this.checkBoxMax.Name = "checkBoxMax";
            this.checkBoxMax.CheckedChanged += new EventHandler(this.checkBoxMax_CheckedChanged);
            // 
            // ConvertInnerRingsToPolygonsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxMaxArea);
            this.Controls.Add(this.checkBoxMax);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxMinArea);
            this.Controls.Add(this.checkBoxMin);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConvertInnerRingsToPolygonsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
