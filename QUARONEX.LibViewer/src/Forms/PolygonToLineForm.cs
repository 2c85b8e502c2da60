/*
 * Converts the features of a chosen layer into polyline features, writes them to a new shapefile
 * and adds that file to the map as a layer. The source layer comes from a tree dialog limited by
 * PolygonFeatureLayerClassifier, and the output path comes from a save dialog. button_start_Click
 * checks the input, deletes any existing output, builds the destination table and fills it, then
 * commits it. When checkBoxCleanBorders is checked, all outlines go to a work-layer edit
 * constraint at once and the table gets only a Name column. Otherwise each feature's outline
 * becomes one feature with copied attributes, or one feature per part. On cancel, the edits are
 * discarded and the output file is deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms {
    public partial class PolygonToLineForm : Form {
        /// <summary>
        /// Supplies the output spatial reference and the layer group to choose from. It also
        /// brackets the run with BeginUpdate/EndUpdate and receives the new layer.
        /// </summary>
        readonly MapViewerManager main;
        /// <summary>
        /// Null until a layer is chosen. Assign it only through setFeatureLayer so the read-only
        /// textbox stays in step.
        /// </summary>
        FeatureLayer featLayer; 

        public PolygonToLineForm(MapViewerManager main) {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            this.main = main;

            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        /// <summary>
        /// A null layer clears the name shown in the textbox.
        /// </summary>
        private void setFeatureLayer(FeatureLayer layer) {
            featLayer = layer;
            if (layer != null)
                textBox_SelectedLayer.Text = layer.NameInTOC;
            else
                textBox_SelectedLayer.Text = null;
        }

        private void button_browse_Click(object sender, EventArgs e) {
            // The current source layer, which may still be null, is passed to the save browser. An
            // empty result keeps the previous path.
            string file = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Lines", new BaseLayer[] { featLayer });
            if (!string.IsNullOrEmpty(file)) {
                textBox_file.Text = file;
            }
        }

        private void button_start_Click(object sender, EventArgs e) {
            // The null test comes first so SelectedFeaturesCount is never read on a null layer.
            if (featLayer == null || (checkBox_selected.Checked && 0 == featLayer.SelectedFeaturesCount)) {
                MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }

            if (0 == featLayer.FeatureCount || string.IsNullOrEmpty(textBox_file.Text)) {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
                return;
            }

            try {
                // Any existing output is removed before a table is created. If removal fails, the
                // run stops with a warning and nothing is written.
                FileHelpers.DeleteShapeFile(textBox_file.Text);
            }
            catch {
                MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }


            // Paired with EndUpdate in the finally block, so every exit path, including errors and
            // cancel, ends the update.
            main.BeginUpdate();
            try {
                using (ProcessInfo.Create(out ProcessInfo info, Text))
                using (info.Pbc?.Create(Text, ProgressStyle.Marquee)) {
                    // Only CreateEmptyFeatureTableCopy fills this list. The names it collects are
                    // shown to the user after the commit.
                    UniqueList<string> dbfColNameCollisions = new UniqueList<string>();

                    FeatureTable destTable;
                    DataColumnMapping[]? mappings = null;

                    // In this mode mappings stays null, so no attributes are copied. The output
                    // gets a single string Name column of width 254.
                    if (checkBoxCleanBorders.Checked) {
                        List<DataColumn> columns = new List<DataColumn>();
                        columns.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
                        destTable = FeatureTableLoader.CreateLoader(textBox_file.Text).CreateNew(QUARONEX.LibGo.Vector.GeometryType.Polyline, featLayer.ZAware, columns, main.SpatialReference, null);
                    }
                    else {
                        destTable = FeatureTableHelpers.CreateEmptyFeatureTableCopy(
                            featLayer.FeatureTable,
                            textBox_file.Text,
                            QUARONEX.LibGo.Vector.GeometryType.Polyline,
                            featLayer.ZAware,
                            main.SpatialReference,
                            null,
                            null,
                            ref dbfColNameCollisions,
                            out mappings
                            );
                    }

                    // The constraint exists only when checkBoxCleanBorders is checked. Whether it
                    // is null chooses the fill path below.
                    BaseWorkLayerEditConstraint? workConstraint = null;
                    if (checkBoxCleanBorders.Checked) {
                        destTable.FeatureEditConstraint = workConstraint = new BaseWorkLayerEditConstraint(destTable);
                    }

                    // Editing must be started before any row is created. Both the cancel path and
                    // the success path stop it.
                    destTable.StartEditing();

                    IEnumerable<FeatureRow> rows;
                    if (checkBox_selected.Checked) {
                        rows = featLayer.SelectedFeatures;
                    }
                    else {
                        rows = featLayer;
                    }

                    try {
                        if (workConstraint != null) {
                            // Every outline is collected into a list in one pass. A feature
                            // without geometry adds a null entry.
                            workConstraint.FillLines(info, polylines: rows.Select(f => f.Geometry?.ToPolyline(false, false)).ToList(), connect: true);
                        }
                        else {
                            foreach (FeatureRow feat in rows) {
                                if (feat.Geometry != null) {
                                    IEnumerable<DPolyline> lines;
                                    // For example, a shape whose polyline has three lines becomes
                                    // three features with the same attributes here. Without this
                                    // option it becomes one three-part feature.
                                    if (checkBoxPreventMultiparts.Checked)
                                        lines = feat.Geometry.ToPolyline(false, false).Lines.Select(l => new DPolyline(l));
                                    else
                                        lines = new DPolyline?[] { feat.Geometry.ToPolyline(false, false) };

                                    foreach (var line in lines) {
                                        FeatureRow newFeat = destTable.CreateAndAttachNewFeature();
                                        if (mappings != null)
                                            FeatureTableHelpers.CopyAttributes(feat, newFeat, mappings, dbfColNameCollisions);
                                        newFeat.Geometry = line;
                                    }
                                }
                                // Cancellation is checked once per source feature, including
                                // features that have no geometry.
                                info.ThrowIfCancellationRequested();
                            }
                        }
                    }
                    catch (OperationCanceledException) {
                        // Edits are discarded, the table is disposed and the partial file is
                        // deleted. The rethrow then reaches the outer catch, which ends the run
                        // quietly.
                        destTable.StopEditing(ProcessInfo.NoDialog, false);
                        destTable.Dispose();

                        FileHelpers.DeleteShapeFile(textBox_file.Text);

                        throw;
                    }
                    // Edits are committed only after every row has been written.
                    destTable.StopEditing(ProcessInfo.NoDialog, true);

                    // The constraint is detached after the commit, before the table becomes a map
                    // layer.
                    destTable.FeatureEditConstraint = null;

                    // make rule message at the end!
                    if (dbfColNameCollisions.Count > 0)
                        MessageBoxEx.Show(string.Join(Environment.NewLine, dbfColNameCollisions), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warn);

                    FeatureLayer newLayer = FeatureLayer.CreateFromTable(destTable, main, destTable.TableName);
                    main.AddLayers(newLayer);

                    // If this setting is off, the dialog stays open for another run.
                    if (main.OtherSettings.CloseToolWindowsOnSuccess)
                        Close();
                }
            }
            catch (OperationCanceledException) {
            }
            catch (Exception ex) {
                // Other failures are only logged and no message box is shown.
                GlobalLog.LogError(ex);
            }
            finally {
                main.EndUpdate();
            }
        }

        private void button_SelectLayer_Click(object sender, EventArgs e) {
            // Builds the tree from the map's layer group, filtered by
            // PolygonFeatureLayerClassifier. The current layer is passed to the selection form.
            var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolygonFeatureLayerClassifier(), null);
            SelectFromTreeForm frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, featLayer);
            if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK) {
                // The as cast turns any selection that is not a FeatureLayer into null, which
                // clears the choice.
                setFeatureLayer(frm.SelectedObject as FeatureLayer);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The multipart option is read only on the per-feature path, so it is disabled while
        /// checkBoxCleanBorders is checked.
        /// </summary>
        private void checkBoxCleanBorders_CheckedChanged(object sender, EventArgs e) {
            checkBoxPreventMultiparts.Enabled = !checkBoxCleanBorders.Checked;
        }
    }
}
