/*
 * Snaps and cleans the geometries of the chosen line and polygon feature layers to a user-given
 * tolerance, then writes the results back into those layers. The click handler first checks the
 * input. It then builds one geometry group per layer and runs GeometryCleaner through the
 * manager's Run. After that it asks whether features left without geometry should be deleted, and
 * it assigns the new geometries inside an edit session. Optionally, any problems found are written
 * to a vector file, which is added to the map as a new layer. The checkbox handler keeps the
 * output-path controls enabled only while problem logging is on.
 */
using Microsoft.Extensions.Logging;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

public partial class SnapGeometriesForm : Form
{
    /// <summary>
    /// Viewer manager that supplies the layer tree, the coordinate precision, the spatial
    /// reference, the Run wrapper used for the long operation and the settings.
    /// </summary>
    private readonly MapViewerManager main;
    public SnapGeometriesForm(MapViewerManager main)
    {
        this.InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        this.main = main;

        // The picker offers only feature layers that allow an edit session and have a
        // MultiPolygon, Polyline or Polygon shape type. Because of this, the cast to FeatureLayer
        // in the click handler holds for every picked layer.
        this.selectAndSortLayersUserControl1.Initialize(this.main, this.main.LayerGroup, new QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(l => l is FeatureLayer && ((FeatureLayer)l).IsEditSessionPossible &&
            (((FeatureLayer)l).ShapeType == GeometryType.MultiPolygon || ((FeatureLayer)l).ShapeType == GeometryType.Polyline || ((FeatureLayer)l).ShapeType == GeometryType.Polygon || ((FeatureLayer)l).ShapeType == GeometryType.Polyline)), false);
        HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    /// <summary>
    /// Runs in two phases, each with its own catch. The first validates the input and runs the
    /// cleaner, which only fills the group entries and the problem file. The second compares the
    /// old and new geometries and then changes the layers.
    /// </summary>
    private void button_start_Click(object sender, EventArgs e)
    {
        // check input and proceed
        if (!this.selectAndSortLayersUserControl1.Layers.Any() || !double.TryParse(this.textBox_Tolerance.Text, out var tolerance))
        {
            ResLibViewerStrings.Check_your_input_.Show(this.Text, icon: MessageBoxExIcon.Stop);
            return;
        }
        var layers = this.selectAndSortLayersUserControl1.Layers.Cast<FeatureLayer>().ToArray();
        // Tolerances below the duplicate-point tolerance are rejected. A value equal to it is
        // accepted and handled specially further down.
        if (tolerance < this.main.CoordinatePrecision.PointsDuplicateTol)
        {
            string.Format(ResLibViewerStrings.The_tolerance_must_be_at_least__0__, this.main.CoordinatePrecision.PointsDuplicateTol).Show(this.Text, icon: MessageBoxExIcon.Stop);
            return;
        }
        if (this.checkBoxLogProblems.Checked)
        {
            if (string.IsNullOrEmpty(this.textBox_Output.Text))
            {
                ResLibViewerStrings.Check_your_input_.Show(this.Text, icon: MessageBoxExIcon.Stop);
                return;
            }
            try
            {
                // Any existing output shapefile is removed first so the problem writer can create
                // it anew. If deleting throws, the run stops with a warning before anything is
                // processed.
                this.textBox_Output.Text.DeleteShapeFile();
            }
            catch
            {
                string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBox_Output.Text).Show(this.Text, icon: MessageBoxExIcon.Warning);
                return;
            }
        }
        // Only an informational notice about Z values, shown when a layer is Z-aware. The
        // saved-response flags let the user suppress it in later runs.
        if (layers.Any(l => l.ZAware))
        {
            var msg = QUARONEX.LibViewer.ResLibViewerStrings.Different_heights_are_not_considered_for_the_relation_;
            var box = WinFormsMessageBoxManager.CreateMessageBox(msg);
            box.AllowSaveResponse = true;
            box.UseSavedResponse = true;
            box.Text = msg;
            box.Icon = MessageBoxExIcon.Information;
            box.Caption = this.Text;
            box.SaveResponseText = QUARONEX.LibViewer.ResLibViewerStrings.Do_not_show_again_;
            box.ShowDialog();
        }
        var visited = new List<FeatureTable>();
        var containsPolygonLayer = false;
        var containsLineLayer = false;
        bool notAllLayersAreInEditMode = false;
        foreach (var l in layers)
        {
            if (!l.Editing)
            {
                notAllLayersAreInEditMode = true;
            }
            // Duplicates are detected by FeatureTable, so two layers over the same table are
            // refused. Also, only MultiPolygon and Polyline set the flags that enable validity,
            // area and strict-snap checks.
            if (visited.Contains(l.FeatureTable))
            {
                ResLibViewerStrings.Duplicate_Layer_selected_.Show(this.Text);
                return;
            }
            else
            {
                visited.Add(l.FeatureTable);
                containsPolygonLayer |= l.ShapeType == GeometryType.MultiPolygon;
                containsLineLayer |= l.ShapeType == GeometryType.Polyline;
            }
        }
        // The groups are disposed when the method returns, after both phases have read their
        // entries.
        using var groups = new QUARONEX.LibGo.Vector.ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>>();
        try
        {
            bool useStrictSnapPriority = this.checkBox_UseStrictSnap.Checked;
            // These three modes always apply. StrictSnap is added only with polygon or line layers
            // and the checkbox on, and the priority group count is then all groups.
            var geoOpCheckMode = GeoOpCheckMode.ConvertInconsistentGeometries | GeoOpCheckMode.SimplifyInconsistentGeometry | GeoOpCheckMode.AdjustDirection;
            if (containsPolygonLayer || containsLineLayer)
            {
                geoOpCheckMode |= GeoOpCheckMode.ValidityCheck | GeoOpCheckMode.ApplyAreaPredicate;
                if (useStrictSnapPriority)
                {
                    geoOpCheckMode |= GeoOpCheckMode.StrictSnap;
                }
            }
            bool collectProblems = this.checkBoxLogProblems.Checked;
            bool reportNullGeometriesAsProblems = collectProblems;
            bool computeLoops = false, computeDifferences = false;

            foreach (var layer in layers)
            {
                // Either the layer's selected features or every feature in it. Layers that end up
                // with nothing to process add no group.
                IReadOnlyCollection<FeatureRow> selection = this.checkBox_selected.Checked ? layer.SelectedFeatures : layer;
                if (selection.Count > 0)
                {
                    groups.Add(selection.CreateGroupEx(f => new CheckGeometryEntry<FeatureRow>(f, f.Geometry), false, true,
                        true));
                }
            }
            VertexCleaner? vertexFilter;
            // Example: with a duplicate tolerance of 0.001, entering 0.001 runs with no vertex
            // cleaner and swaps in the identical-points tolerance. Entering 0.01 instead creates a
            // VertexCleaner(0.01) and, for line or polygon layers, removes vertices below it.
            if (tolerance == main.CoordinatePrecision.PointsDuplicateTol)
            {
                vertexFilter = null;
                tolerance = main.CoordinatePrecision.PointsIdenticalTol;
            }
            else
            {
                vertexFilter = new VertexCleaner(tolerance);
                if (containsPolygonLayer || containsLineLayer)
                {
                    geoOpCheckMode |= GeoOpCheckMode.RemoveVerticesBelowThreshold;
                }
            }
            _ = main.Run(ResLibViewerStrings.Snap_Geometries, (processInfo) =>
                GeometryCleaner.CleanGeometriesGroups(processInfo, ResLibViewerStrings.Snap_Geometries, groups,
               geoOpCheckMode, spatialIndexOptions: SpatialIndexOptions.Default, pointCheckTolerance: tolerance, vertexCleaner: vertexFilter, strictSnapPriorityGroupCount: useStrictSnapPriority ? groups.Count : 0,
               collectProblems: collectProblems, addNullGeometriesAsProblems: reportNullGeometriesAsProblems, addLoopsAsProblems: computeLoops,
               computeDifferences: computeDifferences));
            if (collectProblems)
            {
                // The problem file is written and shown as a layer only when at least one entry
                // has recorded problems.
                if (groups.Any(g => g.Items.Any(entry => entry.Problems != null)))
                {
                    var getKey = CheckGeometriesForm.CreateGetKeyFunc(layers, out DataColumn key);
                    var featureTable = GeometryCleaner.WriteProblemsToFile(groups, f => f.FeatureTable.TableName, getKey, key, this.textBox_Output.Text, this.main.SpatialReference);
                    var layer = FeatureLayer.CreateFromTable(featureTable, this.main, Path.GetFileNameWithoutExtension(this.textBox_Output.Text));
                    this.main.AddLayers(layer);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // A cancelled run ends quietly, and no geometry has been changed yet.
            return;
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
            return;
        }
        try
        {
            // Entries whose cleaned geometry differs from the original by != are collected. These
            // include entries whose geometry became null.
            var pairs = groups.SelectMany(g => g.Items.Where(entry => entry.OldGeometry != entry.Geometry).ToArray()).ToArray();
            // When something changed, empty means null after cleaning. Otherwise it means null
            // before, and then nEmptyAll equals nEmptyBefore.
            var empty = pairs.Length != 0 ? groups.SelectMany(g => g.Items.Where(entry => entry.Geometry == null).Select(entry => entry.Item)).ToArray() : groups.SelectMany(g => g.Items.Where(entry => entry.OldGeometry == null).Select(entry => entry.Item)).ToArray();
            var nEmptyAll = empty.Length;
            var nEmptyBefore = groups.Sum(g => g.Items.Count(entry => entry.OldGeometry == null));
            bool areToDelete = false;
            if (empty.Length != 0)
            {
                var beforeStr = " (" + string.Format(ResLibViewerStrings._0_before_adjustment, nEmptyBefore) + ")";
                // If the user answers No, empty is cleared so that only geometry assignments
                // follow.
                var result = string.Format(ResLibViewerStrings._0__features_have_no_geometry__delete_those_features_, empty.Length, beforeStr).Show(this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Hand);
                if (result == MessageBoxExResult.Yes)
                {
                    areToDelete = true;
                }
                else
                {
                    // nothing to delete, if selected not to delete
                    empty = Array.Empty<FeatureRow>();
                }
            }
            if (pairs.Length != 0 || empty.Length != 0)
            {
                // Layers not already in edit mode are switched into it before any write.
                if (notAllLayersAreInEditMode)
                {
                    ResLibViewerStrings.Starting_Edit_Session_.Show(this.Text, icon: MessageBoxExIcon.Information);
                    foreach (FeatureLayer l in layers)
                    {
                        if (!l.Editing)
                        {
                            l.StartEditing(true);
                        }
                    }
                }
                // Each layer's edit constraint is cleared while writing and restored in the
                // finally block, even if an assignment or deletion throws.
                var defConstraints = new BaseFeatureEditConstraint[layers.Length];
                for (int i = 0; i < defConstraints.Length; i++)
                {
                    defConstraints[i] = layers[i].FeatureEditConstraint;
                    layers[i].FeatureEditConstraint = null;
                }
                // first, add new geometries
                this.main.BeginUpdate();
                try
                {
                    // Inside BeginUpdate/EndUpdate, new geometries are assigned first and the
                    // features left empty are deleted after.
                    if (pairs.Length != 0)
                    {
                        foreach (var p in pairs)
                        {
                            p.Item.Geometry = p.Geometry;
                        }
                    }
                    if (empty.Length != 0)
                    {
                        foreach (var f in empty)
                        {
                            f.FeatureTable.DeleteFeatures(f);
                        }
                    }
                }
                finally
                {
                    this.main.EndUpdate();
                    for (int i = 0; i < defConstraints.Length; i++)
                    {
                        layers[i].FeatureEditConstraint = defConstraints[i];
                    }
                }
            }

            // summary
            string msg;
            if (areToDelete)
            {
                // Geometries that became null are counted in pairs but get deleted rather than
                // adjusted. Example: 10 changed, 3 empty now, 1 already empty before, gives 10 -
                // (3 - 1) = 8 adjusted and 3 deleted.
                msg = string.Format(QUARONEX.LibViewer.ResLibViewerStrings.Number_of_adjusted_geometries___0_, pairs.Length - (nEmptyAll - nEmptyBefore)) + Environment.NewLine +
                    string.Format(QUARONEX.LibViewer.ResLibViewerStrings.Number_of_deleted_features___0_, nEmptyAll);
            }
            else
            {
                msg = string.Format(QUARONEX.LibViewer.ResLibViewerStrings.Number_of_adjusted_geometries___0_, pairs.Length) + Environment.NewLine +
                    string.Format(QUARONEX.LibViewer.ResLibViewerStrings.Number_of_empty_geometries___0_, nEmptyAll);
            }
            msg.Show(this.Text, icon: MessageBoxExIcon.Information);

            // The form closes itself only when the viewer setting for closing tool windows on
            // success is on.
            if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
            {
                this.Close();
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
            return;
        }
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
        // Sets DialogResult to Cancel before closing, so a caller using ShowDialog sees a cancel.
        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    private void button_BrowseOutput_Click(object sender, EventArgs e)
    {
        string s = BrowseHelpers.BrowseSaveVector(this.main, "VectorChecksOutput", "GeometryAdjustments");
        // A cancelled browse returns an empty string and leaves the current path unchanged.
        if (!string.IsNullOrEmpty(s))
        {
            this.textBox_Output.Text = s;
        }
    }

    private void checkBoxLogProblems_CheckedChanged(object sender, EventArgs e)
    {
        // One assignment enables or disables both the path box and its browse button to match the
        // logging checkbox.
        this.textBox_Output.Enabled =
            this.button_BrowseOutput.Enabled = this.checkBoxLogProblems.Checked;
    }
}
