/*
 * Repairs polygon topology in the chosen editable multipolygon feature layers. A layer-selection
 * dialog fills the shared featLayers list, and the start handler checks the inputs and collects
 * features, optionally limited to an extent. It starts edit sessions where needed, then runs the
 * chosen repairs between main.BeginUpdate and EndUpdate. Gap filling (or, with only-islands, hole
 * removal) runs before overlap removal, and both act on the same feature list. Overlap removal can
 * delete features from that list. Changed multipart results can then be split into single-part
 * features, and the number of adjusted geometries is reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms {
    /// <summary>
    /// Form to repair topology errors
    /// </summary>
    public class AutoFixTopologyForm : Form {

        #region Variables
        /// <summary>
        /// Map manager that supplies the layer tree, the data spatial reference, the update bracket
        /// and the close-on-success setting.
        /// </summary>
        private readonly MapViewerManager main;

        /// <summary>
        /// Layers the repairs work on; setFeatureLayer replaces its contents and the start handler
        /// reads it.
        /// </summary>
        private readonly List<FeatureLayer> featLayers = new List<FeatureLayer>();
        #endregion

        #region constructors
        /// <summary>
        /// InitializeComponent must run first so that extentControl1 and btnShowHelp exist before
        /// they are set up here.
        /// </summary>
        public AutoFixTopologyForm(MapViewerManager main) {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.main = main;
            // set Extent control from map
            this.extentControl1.Initialize(this.main, null);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }
        #endregion

        #region event handler
        /// <summary>
        /// Reads every option at click time, so the checkboxes and max-size text can change freely
        /// between runs.
        /// </summary>
        private void button_start_Click(object sender, EventArgs e) {
            // Stays double.MaxValue when the max-size checkbox is off, so no area limit applies;
            // otherwise it takes the parsed value.
            double maxSize = double.MaxValue;
            // Rejects the run when no layer is chosen, when a checked max size does not parse as a
            // double, or when neither repair is selected.
            if (featLayers.Count == 0 ||
                (checkBoxMaxError.Checked && !double.TryParse(textBox_maxSize.Text, out maxSize)) ||
                (!checkBox_FillGaps.Checked && !checkBox_RemoveOverlaps.Checked)) {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.Ok,
                    MessageBoxExIcon.Exclamation);
                return;
            }
            // A null extent means no spatial restriction; an invalid entry makes GetExtent throw,
            // which is reported here.
            Extent? extent;
            try {
                extent = extentControl1.GetExtent();
            } catch {
                MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.Ok,
                    MessageBoxExIcon.Exclamation);
                return;
            }
            try {
                var inputFeatures = new List<FeatureRow>();
                var startedEditing = false;
                foreach (var flay in featLayers) {
                    // With an extent, only multipolygon features whose geometry hits it are
                    // collected; without one, every feature of the layer is taken.
                    if (extent != null) {
                        foreach (var f in flay) {
                            if (f.Geometry is DMultiPolygon geo && geo.HitTest(extent.Value)) {
                                inputFeatures.Add(f);
                            }
                        }
                    } else {
                        inputFeatures.AddRange(flay);
                    }
                    // Layers not yet being edited get an edit session so their geometries can be
                    // changed; one notice is shown afterwards for all of them.
                    if (!flay.Editing) {
                        startedEditing = true;
                        flay.StartEditing(true);
                    }
                }
                if (startedEditing) {
                    MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, Text, MessageBoxExButtons.Ok,
                        MessageBoxExIcon.Information);
                }
                // Edit sessions started above stay open even when no features were found.
                if (inputFeatures.Count == 0) {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.Ok,
                        MessageBoxExIcon.Information);
                    return;
                }
                // The finally block ensures EndUpdate runs even when a repair throws.
                main.BeginUpdate();
                try {
                    // UniqueList keeps each feature once, even if it is changed by both gap
                    // filling and overlap removal.
                    var changedFeatures = new UniqueList<FeatureRow>();
                    if (checkBox_FillGaps.Checked) {
                        if (checkBox_OnlyIslands.Checked)
                            changedFeatures.AddRange(RemoveIslands(inputFeatures, maxSize, extent));
                        else
                            changedFeatures.AddRange(FillGaps(inputFeatures, maxSize, extent));
                    }
                    // RemoveOverlaps removes deleted features from inputFeatures, so the count
                    // before minus the count after equals the number deleted. For example, 10
                    // before and 8 after adds 2.
                    var geometriesAdjusted = 0;
                    if (checkBox_RemoveOverlaps.Checked) {
                        geometriesAdjusted += inputFeatures.Count;
                        changedFeatures.AddRange(RemoveOverlaps(inputFeatures, maxSize, extent));
                        geometriesAdjusted -= inputFeatures.Count;
                    }
                    geometriesAdjusted += changedFeatures.Count;
                    // Only features changed by a repair are split.
                    if (checkBoxPreventMultipart.Checked) {
                        // make single part polygons
                        foreach (FeatureRow feat in changedFeatures) {
                            // The original feature keeps the first part, and each further part
                            // becomes a new feature in the same table with copied attributes. For
                            // example, a 3-part result leaves part 0 on the feature, adds two
                            // features, and raises the count by 2.
                            if (feat.Geometry is DMultiPolygon mp) {
                                if (mp.Polygons.Length > 1) {
                                    feat.Geometry = new DMultiPolygon(mp.Polygons[0]);
                                    for (int iPart = 1; iPart < mp.Polygons.Length; iPart++) {
                                        var newFeat = feat.FeatureTable.CreateAndAttachNewFeature();
                                        newFeat.Geometry = new DMultiPolygon(mp.Polygons[iPart]);
                                        FeatureTableHelpers.CopyAttributes(feat, newFeat);
                                        geometriesAdjusted++;
                                    }
                                }
                            }
                        }
                    }
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Number_of_adjusted_geometries___0_, geometriesAdjusted),
                        Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Information);
                    // With this setting on, a successful run closes the form; otherwise it stays
                    // open for another run.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess) {
                        Close();
                    }
                } finally {
                    main.EndUpdate();
                }
            } catch (Exception ex) {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Compares each pair i &lt; j once. Each part of their intersection that meets the extent
        /// and whose metric area is at most maxSize is cut out of the earlier feature i, while j
        /// keeps it. For example, with maxSize 10, a 5-unit overlap between features 0 and 1 is
        /// removed from feature 0 only; with maxSize 3 neither changes. A feature whose geometry
        /// becomes null is deleted from its table and from the list.
        /// </summary>
        private UniqueList<FeatureRow> RemoveOverlaps(List<FeatureRow> inputFeatures, double maxSize, Extent? extent) {
            var changedFeatures = new UniqueList<FeatureRow>();
            using (ProcessInfo.Create(out var ip, ResLibViewerStrings.Removing_Overlaps)) {
                using (ip.Pbc?.Create(Text)) {
                    for (int iNewFeature = 0; iNewFeature < inputFeatures.Count; iNewFeature++) {
                        for (int jExistingFeature = iNewFeature + 1; jExistingFeature < inputFeatures.Count; jExistingFeature++) {
                            // Once feature i has lost all its area, the null check skips the rest
                            // of its pairs.
                            if (inputFeatures[iNewFeature].Geometry != null &&
                                GeometryOperator.Overlaps(inputFeatures[iNewFeature].Geometry,
                                    inputFeatures[jExistingFeature].Geometry)) {
                                // GetPolygonComponents keeps only the polygon parts of the
                                // intersection, which may be null when there are none.
                                var overlapping = DGeometry.GetPolygonComponents(
                                    GeometryOperator.ComputeIntersection(
                                        inputFeatures[iNewFeature].Geometry,
                                        inputFeatures[jExistingFeature].Geometry, false));
                                if (overlapping != null) {
                                    foreach (var poly in overlapping.Polygons) {
                                        if (extent == null || poly.HitTest(extent.Value)) {
                                            SpatRefHelpers.GetMetricMeasures(poly, out var area, out var perimeter);
                                            // Abs is used because the measured area can be
                                            // negative, depending on ring orientation.
                                            if (area != null && Math.Abs(area.Value) <= maxSize) {
                                                changedFeatures.Add(inputFeatures[iNewFeature]);
                                                inputFeatures[iNewFeature].Geometry = DMultiPolygon.GetPolygonComponents(
                                                    GeometryOperator.ComputeDifference(inputFeatures[iNewFeature].Geometry, poly));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Stepping the index back after RemoveAt keeps the next feature, which has
                        // moved into this slot, from being skipped.
                        if (inputFeatures[iNewFeature].Geometry == null) {
                            changedFeatures.Add(inputFeatures[iNewFeature]);
                            inputFeatures[iNewFeature].FeatureTable.DeleteFeatures(new[] { inputFeatures[iNewFeature] });
                            inputFeatures.RemoveAt(iNewFeature);
                            iNewFeature--;
                        }
                    }
                    return changedFeatures;
                }
            }
        }

        /// <summary>
        /// Gaps are the inner rings of the cascaded union of all input polygons, meaning holes
        /// enclosed by the features together. Each gap that meets the extent and is no larger than
        /// maxSize is merged into the first input feature that intersects it. Every input geometry
        /// is cast to DMultiPolygon.
        /// </summary>
        private UniqueList<FeatureRow> FillGaps(List<FeatureRow> inputFeatures, double maxSize, Extent? extent) {
            var changedFeatures = new UniqueList<FeatureRow>();
            using (ProcessInfo.Create(out var ip, ResLibViewerStrings.Filling_Gaps)) {
                using (ip.Pbc?.Create(Text)) {
                    var polys = new List<DSinglePolygon>();
                    foreach (var feat in inputFeatures) {
                        polys.AddRange(((DMultiPolygon)feat.Geometry).Polygons);
                    }
                    var unionFeats = GeometryOperator.ComputeUnionCascaded(polys, GeoOpCheckMode.MAKE_GEOMETRY_VALID);
                    foreach (var poly in unionFeats.Polygons) {
                        foreach (var recess in poly.InRings) {
                            if (extent == null || recess.HitTest(extent.Value)) {
                                SpatRefHelpers.GetMetricMeasures(recess, out var area, out var perimeter);
                                if (area != null && Math.Abs(area.Value) <= maxSize) {
                                    DSinglePolygon islandGeo;
                                    // A negative measured area means the ring has the opposite
                                    // orientation, so it is reversed before a polygon is built
                                    // from it.
                                    if (area < 0) {
                                        islandGeo = new DSinglePolygon(recess.getReversedRing());
                                    } else {
                                        islandGeo = new DSinglePolygon(recess);
                                    }
                                    // gap found, find feature to merge geometry with
                                    foreach (var toChangeFeature in inputFeatures) {
                                        if (GeometryOperator.Intersects(toChangeFeature.Geometry, islandGeo)) {
                                            toChangeFeature.Geometry = DMultiPolygon.GetPolygonComponents(GeometryOperator.ComputeUnion(
                                                toChangeFeature.Geometry, islandGeo, GeoOpCheckMode.MAKE_GEOMETRY_VALID));
                                            changedFeatures.Add(toChangeFeature);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return changedFeatures;
                }
            }
        }

        /// <summary>
        /// Works per feature on its own holes. An inner ring that meets the extent, is no larger
        /// than maxSize and overlaps no other input feature is dropped, which fills that hole. A
        /// ring whose area cannot be measured is also dropped. All other rings are kept, and only
        /// features where at least one ring was dropped get a new geometry.
        /// </summary>
        private UniqueList<FeatureRow> RemoveIslands(List<FeatureRow> inputFeatures, double maxSize, Extent? extent) {
            var changedFeatures = new UniqueList<FeatureRow>();
            using (ProcessInfo.Create(out var ip, ResLibViewerStrings.Removing_Islands)) {
                using (ip.Pbc?.Create(Text)) {
                    foreach (var inputFeature in inputFeatures) {
                        // Set per feature, not per polygon, so once it is true each later polygon
                        // of the feature is rebuilt from its outer ring and kept rings. This gives
                        // the same shape whenever none of its rings were dropped.
                        bool changed = false;
                        var polys = new List<DSinglePolygon>();
                        foreach (var mp in ((DMultiPolygon)inputFeature.Geometry).Polygons) {
                            var innerRings = new List<DRing>();
                            foreach (var inRing in mp.InRings) {
                                if (extent == null || inRing.HitTest(extent.Value)) {
                                    QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricMeasures(inRing, out var area, out var perimeter);
                                    if (area == null) {
                                        changed = true;
                                    } else {
                                        if (Math.Abs(area.Value) <= maxSize) {
                                            DSinglePolygon islandGeo;
                                            if (area < 0) {
                                                islandGeo = new DSinglePolygon(inRing.getReversedRing());
                                            } else {
                                                islandGeo = new DSinglePolygon(inRing);
                                            }
                                            //only postprocess if not completely inside another feature
                                            bool found = false;
                                            // A hole overlapped by another input feature is kept,
                                            // so the two features do not overlap once it is
                                            // filled.
                                            foreach (var f in inputFeatures) {
                                                if (!ReferenceEquals(f, inputFeature) &&
                                                    GeometryOperator.Overlaps(islandGeo, f.Geometry)) {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                            if (!found) {
                                                changed = true;
                                            } else {
                                                innerRings.Add(inRing);
                                            }
                                        } else {
                                            innerRings.Add(inRing);
                                        }
                                    }
                                } else {
                                    innerRings.Add(inRing);
                                }
                            }
                            if (changed) {
                                polys.Add(
                                    new DSinglePolygon(mp.ExRing,
                                        ImmutableArray.Create(innerRings.ToArray())));
                            } else {
                                polys.Add(mp);
                            }
                        }
                        if (changed) {
                            // The feature's geometry is replaced only when a ring was dropped,
                            // which keeps the returned list limited to real changes.
                            inputFeature.Geometry = new DMultiPolygon(polys.ToArray().ToImmutableArray());
                            changedFeatures.Add(inputFeature);
                        }
                    }
                    return changedFeatures;
                }
            }
        }

        /// <summary>
        /// The tree offers only feature layers that allow an edit session and store multipolygons.
        /// The dialog opens in multi-select-check mode with the current featLayers preselected.
        /// </summary>
        private void button_SelectLayer_Click(object sender, EventArgs e) {
            var layersRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
                 main.LayerGroup,
                new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(
                    l => l is FeatureLayer fLy && fLy.IsEditSessionPossible &&
                         fLy.ShapeType == GeometryType.MultiPolygon),
                null);
            SelectFromTreeForm dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer,
                 layersRoot, SelectFromTreeMode.MultiSelectCheck, 1, 100, featLayers.ToArray());
            // The selection is applied only when the dialog returns OK; cancelling keeps the
            // previous layers.
            if (dlg.ShowDialogEx() == DialogResult.OK) {
                setFeatureLayer(dlg.SelectedObjects);
            }
        }

        /// <summary>
        /// Rebuilds featLayers and the read-only text from scratch, listing names separated by ";
        /// ".
        /// </summary>
        private void setFeatureLayer(object[] layers) {
            featLayers.Clear();
            textBox_SelectedLayer.Text = "";
            foreach (var fLayer in layers.Cast<FeatureLayer>()) {
                // A warning is shown when the layer's spatial reference differs from the data
                // spatial reference and IsEqualOrCannotTransform returns false. The user can save
                // the response so the warning is not shown again. The layer is added whatever the
                // answer.
                if (!SpatRefHelpers.IsEqualOrCannotTransform(main.DataLayerSpatialReference, fLayer.SpatialReference)) {
                    WinFormsMessageBox msgBox =
                        WinFormsMessageBoxManager.CreateMessageBox(
                            ResLibViewerStrings.TopologyInDifferentSpatRefWarning);
                    msgBox.AllowSaveResponse = true;
                    msgBox.UseSavedResponse = true;
                    msgBox.Text = ResLibViewerStrings.TopologyInDifferentSpatRefWarning;
                    msgBox.Icon = MessageBoxExIcon.Warning;
                    msgBox.Caption = Text;
                    msgBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    //ignore response
                    msgBox.ShowDialog();
                }
                textBox_SelectedLayer.Text += fLayer.NameInTOC + "; ";
                featLayers.Add(fLayer);
            }
            Refresh();
        }

        private void button_cancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Only-islands changes what gap filling does, so it is enabled only while gap filling is
        /// selected.
        /// </summary>
        private void checkBox_FillGaps_CheckedChanged(object sender, EventArgs e) {
            checkBox_OnlyIslands.Enabled = checkBox_FillGaps.Checked;
        }

        /// <summary>
        /// The max-size text is used only while its checkbox is on, so it is disabled otherwise.
        /// </summary>
        private void checkBoxMaxError_CheckedChanged(object sender, EventArgs e) {
            textBox_maxSize.Enabled = checkBoxMaxError.Checked;
        }

        /// <summary>
        /// Splitting into single parts is enabled only while overlap removal is selected.
        /// </summary>
        private void checkBox_RemoveOverlaps_CheckedChanged(object sender, EventArgs e) {
            checkBoxPreventMultipart.Enabled = checkBox_RemoveOverlaps.Checked;
        }
        #endregion

        #region Windows Form Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout: control texts and positions come from the form's resources, and
        /// the handlers above are wired here. checkBoxMaxError starts checked, so an area limit
        /// applies by default.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoFixTopologyForm));
            button_start = new Button();
            label1 = new Label();
            btnShowHelp = new Button();
            button_SelectLayer = new Button();
            textBox_SelectedLayer = new TextBox();
            button_cancel = new Button();
            checkBox_FillGaps = new CheckBox();
            textBox_maxSize = new TextBox();
            label3 = new Label();
            checkBox_OnlyIslands = new CheckBox();
            checkBox_RemoveOverlaps = new CheckBox();
            checkBoxMaxError = new CheckBox();
            checkBoxPreventMultipart = new CheckBox();
            extentControl1 = new ExtentControl();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += button_start_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
            button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
            button_SelectLayer.Name = "button_SelectLayer";
            button_SelectLayer.UseVisualStyleBackColor = true;
            button_SelectLayer.Click += button_SelectLayer_Click;
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
            textBox_SelectedLayer.BackColor = Color.FromArgb(235, 240, 245);
            textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            textBox_SelectedLayer.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += button_cancel_Click;
            // 
            // checkBox_FillGaps
            // 
            resources.ApplyResources(checkBox_FillGaps, "checkBox_FillGaps");
            checkBox_FillGaps.Name = "checkBox_FillGaps";
            checkBox_FillGaps.UseVisualStyleBackColor = true;
            checkBox_FillGaps.CheckedChanged += checkBox_FillGaps_CheckedChanged;
            // 
            // textBox_maxSize
            // 
            resources.ApplyResources(textBox_maxSize, "textBox_maxSize");
            textBox_maxSize.Name = "textBox_maxSize";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // checkBox_OnlyIslands
            // 
            resources.ApplyResources(checkBox_OnlyIslands, "checkBox_OnlyIslands");
            checkBox_OnlyIslands.Name = "checkBox_OnlyIslands";
            checkBox_OnlyIslands.UseVisualStyleBackColor = true;
            // 
            // checkBox_RemoveOverlaps
            // 
            resources.ApplyResources(checkBox_RemoveOverlaps, "checkBox_RemoveOverlaps");
            checkBox_RemoveOverlaps.Name = "checkBox_RemoveOverlaps";
            checkBox_RemoveOverlaps.UseVisualStyleBackColor = true;
            checkBox_RemoveOverlaps.CheckedChanged += checkBox_RemoveOverlaps_CheckedChanged;
            // 
            // checkBoxMaxError
            // 
            checkBoxMaxError.Checked = true;
            checkBoxMaxError.CheckState = CheckState.Checked;
            resources.ApplyResources(checkBoxMaxError, "checkBoxMaxError");
            checkBoxMaxError.Name = "checkBoxMaxError";
            checkBoxMaxError.UseVisualStyleBackColor = true;
            checkBoxMaxError.CheckedChanged += checkBoxMaxError_CheckedChanged;
            // 
            // checkBoxPreventMultipart
            // 
            resources.ApplyResources(checkBoxPreventMultipart, "checkBoxPreventMultipart");
            checkBoxPreventMultipart.Name = "checkBoxPreventMultipart";
            checkBoxPreventMultipart.UseVisualStyleBackColor = true;
            // 
            // extentControl1
            // 
            extentControl1.BorderStyle = BorderStyle.FixedSingle;
            extentControl1.DefaultExtent = null;
            resources.ApplyResources(extentControl1, "extentControl1");
            extentControl1.Name = "extentControl1";
            extentControl1.SpatialReference = null;
            // 
            // AutoFixTopologyForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(extentControl1);
            Controls.Add(checkBoxPreventMultipart);
            Controls.Add(checkBoxMaxError);
            Controls.Add(checkBox_RemoveOverlaps);
            Controls.Add(checkBox_OnlyIslands);
            Controls.Add(label3);
            Controls.Add(textBox_maxSize);
            Controls.Add(checkBox_FillGaps);
            Controls.Add(button_cancel);
            Controls.Add(textBox_SelectedLayer);
            Controls.Add(button_SelectLayer);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AutoFixTopologyForm";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        /// <summary>
        /// Controls created in InitializeComponent; the handlers above read and enable them.
        /// </summary>
        private Button button_start;
        private Label label1;
        private Button btnShowHelp;
        private Button button_SelectLayer;
        private TextBox textBox_SelectedLayer;
        private Button button_cancel;
        private CheckBox checkBox_FillGaps;
        private TextBox textBox_maxSize;
        private Label label3;
        private CheckBox checkBox_OnlyIslands;
        private CheckBox checkBox_RemoveOverlaps;
        private CheckBox checkBoxMaxError;
        private CheckBox checkBoxPreventMultipart;
        /// <summary>
        /// Supplies the optional extent used to limit which features and rings are repaired.
        /// </summary>
        private ExtentControl extentControl1;
    }
}
