/*
 * Runs a geometry check and repair over one or more chosen feature layers, then writes the
 * repaired geometries back into those layers. The user picks layers in a tree dialog;
 * setFeatureLayer stores them in featLayer and enables the multipatch-only options. When Start is
 * clicked, each layer's rows are wrapped in check entries and processed by GeometryCleaner under
 * main.Run. Problem and difference shape files are then written and added as layers. Changed
 * geometries are applied, and empty features are deleted if the user agrees, inside an edit
 * session with the layers' edit constraints detached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms;

public partial class CleanGeometriesForm : Form
{
  /// <summary>
  /// Map viewer that supplies the layer tree, coordinate precision, spatial reference and job
  /// runner, and receives the output layers.
  /// </summary>
  private readonly MapViewerManager main;
  /// <summary>
  /// Current layer selection; null until a selection has been made in the layer dialog.
  /// </summary>
  private FeatureLayer[] featLayer;

  public CleanGeometriesForm(MapViewerManager main)
  {
    this.InitializeComponent();
    // Runs after InitializeComponent so the scaling fix applies to controls that already exist.
    GuiHelpers.FixDpiScalingIssues(this);
    this.main = main;
    HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
  }

  /// <summary>
  /// Rebuilds the selection from the dialog result: lists each name in the text box followed by ";
  /// " and stores the layers in featLayer.
  /// </summary>
  private void setFeatureLayer(object[] layer)
  {
    List<FeatureLayer> featureLayerList = new List<FeatureLayer>(layer.Length);
    this.textBox_SelectedLayer.Text = string.Empty;
    bool enabled;
    // All multipatch-only options start disabled, so a selection without multipatch layers leaves
    // them off.
    this.buttonBrowseDifferences.Enabled = enabled = false;
    this.textBoxDifferences.Enabled = enabled;
    this.checkBoxComputeDifferences.Enabled = enabled;
    this.checkBoxFindLoops.Enabled = false;
    if ((layer != null) && (layer.Length != 0))
    {
      bool isMultipatchLayer = false;
      foreach (FeatureLayer featureLayer in layer.Cast<FeatureLayer>())
      {
        this.textBox_SelectedLayer.Text = this.textBox_SelectedLayer.Text + featureLayer.NameInTOC + "; ";
        featureLayerList.Add(featureLayer);
        // One multipatch layer in the selection is enough to enable the loop and difference
        // options.
        isMultipatchLayer |= featureLayer.ShapeType == GeometryType.MultiPatch;
      }
      this.checkBoxComputeDifferences.Enabled = enabled = isMultipatchLayer;
      this.checkBoxFindLoops.Enabled = enabled = isMultipatchLayer;
      // The differences path and its browse button are usable only while the difference option is
      // both enabled and checked.
      this.textBoxDifferences.Enabled = this.buttonBrowseDifferences.Enabled = this.checkBoxComputeDifferences.Enabled && this.checkBoxComputeDifferences.Checked;
    }
    this.featLayer = featureLayerList.ToArray();
    this.Refresh();
  }

  /// <summary>
  /// Validates the inputs, cleans every selected layer, writes the optional problem and difference
  /// files, and then applies the results.
  /// </summary>
  private void button_start_Click(object sender, EventArgs e)
  {
    // No layer has been selected yet.
    if (this.featLayer == null)
    {
      MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
    }
    else
    {
      if (this.checkBoxLogProblems.Checked)
      {
        if (string.IsNullOrEmpty(this.textBox_Output.Text))
        {
          MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
          return;
        }
        try
        {
          // Any existing shape file at the output path is removed first; if that fails, the run
          // stops before any processing.
          FileHelpers.DeleteShapeFile(this.textBox_Output.Text);
        }
        catch
        {
          MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBox_Output.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
          return;
        }
      }
      if (this.checkBoxComputeDifferences.Checked)
      {
        // The differences file needs a path, and that path must differ from the problems file when
        // both are written.
        if (string.IsNullOrEmpty(this.textBoxDifferences.Text) || (this.checkBoxLogProblems.Checked && (this.textBoxDifferences.Text == this.textBox_Output.Text)))
        {
          MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
          return;
        }
        try
        {
          FileHelpers.DeleteShapeFile(this.textBoxDifferences.Text);
        }
        catch
        {
          MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, this.textBoxDifferences.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
          return;
        }
      }
      List<FeatureTable> featureTableList = new List<FeatureTable>();
      bool hasMultipatch = false;
      bool hasPolyline = false;
      bool anyNotEditing = false;
      foreach (FeatureLayer featureLayer in this.featLayer)
      {
        if (!featureLayer.Editing)
          anyNotEditing = true;
        // Two layers over the same FeatureTable would put the same rows into two groups, so the
        // run is refused and the shown selection is cleared.
        if (featureTableList.Contains(featureLayer.FeatureTable))
        {
          MessageBoxEx.Show(ResLibViewerStrings.Duplicate_Layer_selected_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
          this.textBox_SelectedLayer.Text = string.Empty;
          return;
        }
        featureTableList.Add(featureLayer.FeatureTable);
        hasMultipatch |= featureLayer.ShapeType == GeometryType.MultiPatch;
        hasPolyline |= featureLayer.ShapeType == GeometryType.Polyline;
      }

      using ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>> groups = new ProcessGeometriesGroups<CheckGeometryEntry<FeatureRow>>();
      try
      {
        bool useStrictSnapPriority = false;
        // These checks apply to every shape type.
        GeoOpCheckMode geoOpCheckMode1 = GeoOpCheckMode.CheckSelfIntersections | GeoOpCheckMode.CheckForAreaZeroIsMax | GeoOpCheckMode.FixRingOrientation | GeoOpCheckMode.RejectIfEmptyAreaPathsExist;
        // Missing-vertex and single-point-loop repair is added only for multipatch or polyline
        // input with the option checked.
        if ((hasMultipatch | hasPolyline) && this.checkBoxMissingVertices.Checked)
        {
          geoOpCheckMode1 |= GeoOpCheckMode.FixMissingPointsInSelfTouches | GeoOpCheckMode.RejectIfMissingPointsCantBeFixed | GeoOpCheckMode.FixSinglePointLoops;
          if (useStrictSnapPriority)
            geoOpCheckMode1 |= GeoOpCheckMode.CreateSnapRingsFirst;
        }
        bool parallel = true;
        bool collectProblems = this.checkBoxLogProblems.Checked;
        bool reportNullGeometriesAsProblems = collectProblems;
        // Loops are computed only when problems are also collected, a multipatch layer is present
        // and the option is checked.
        bool computeLoops = collectProblems & hasMultipatch && this.checkBoxFindLoops.Checked;
        bool computeDifferences = hasMultipatch && this.checkBoxComputeDifferences.Checked;

        CoordinatePrecision precision = this.main.CoordinatePrecision;
        // Each layer is enumerated as a read-only collection of its rows; empty layers add no
        // group.
        foreach (IReadOnlyCollection<FeatureRow> featureRowArray in this.featLayer)
        {
          if (featureRowArray.Count > 0)
            groups.Add(ProcessGeometriesHelper.CreateGroupEx<FeatureRow, CheckGeometryEntry<FeatureRow>>(featureRowArray,  f => new CheckGeometryEntry<FeatureRow>(f, f.Geometry), false, parallel, true));
        }

        // With useStrictSnapPriority false, the snap-ring flag is not set and 0 is passed in place
        // of the group count. The cleaner's results are read back afterwards from the entries held
        // in groups.
        this.main.Run<int>(
            ResLibViewerStrings.Clean_Geometries,
            processInfo => GeometryCleaner.CleanGeometriesGroups<FeatureRow>(processInfo, null, groups, geoOpCheckMode1, in QUARONEX.LibGo.Vector.SpatialIndexOptions.Default, precision.PointsIdenticalTol, null, useStrictSnapPriority ? groups.Count : 0, collectProblems, reportNullGeometriesAsProblems, computeLoops, computeDifferences),
            true, null, false);

        if (collectProblems)
        {
          // The problems file is written only if at least one entry recorded problems; the new
          // layer is named after the file name without its extension.
          if (groups.Any<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>>(g => g.Items.Any<CheckGeometryEntry<FeatureRow>>(entry => entry.Problems != null)))
          {
            DataColumn geometryIdColumn;
            // Supplies a per-row key function and its id column, so that entries in the written
            // file can be matched to their source rows.
            Func<FeatureRow, object> uniqueIdentifier = CheckGeometriesForm.CreateGetKeyFunc(this.featLayer, out geometryIdColumn);
            FeatureLayer featureLayer = FeatureLayer.CreateFromTable(GeometryCleaner.WriteProblemsToFile<FeatureRow>(groups, f => f.FeatureTable.TableName, uniqueIdentifier, geometryIdColumn, this.textBox_Output.Text, this.main.SpatialReference), this.main, Path.GetFileNameWithoutExtension(this.textBox_Output.Text));
            this.main.AddLayers(featureLayer);
          }
        }
        if (computeDifferences)
        {
          // The differences file is written in the same way, but only when some entry has a
          // Difference.
          if (groups.Any<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>>(g => g.Items.Any<CheckGeometryEntry<FeatureRow>>(entry => entry.Difference != null)))
          {
            DataColumn geometryIdColumn;
            Func<FeatureRow, object> uniqueIdentifier = CheckGeometriesForm.CreateGetKeyFunc(this.featLayer, out geometryIdColumn);
            FeatureLayer featureLayer = FeatureLayer.CreateFromTable(GeometryCleaner.WriteDifferencesToFile<FeatureRow>(groups, f => f.FeatureTable.TableName, uniqueIdentifier, geometryIdColumn, this.textBoxDifferences.Text, this.main.SpatialReference), this.main, Path.GetFileNameWithoutExtension(this.textBoxDifferences.Text));
            this.main.AddLayers(featureLayer);
          }
        }
      }
      catch (OperationCanceledException)
      {
        return;
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
        return;
      }
      try
      {
        // Entries whose Geometry no longer equals OldGeometry are the ones the cleaner changed.
        CheckGeometryEntry<FeatureRow>[] changedEntries = groups.SelectMany<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>, CheckGeometryEntry<FeatureRow>>((g => g.Items.Where<CheckGeometryEntry<FeatureRow>>((entry => entry.OldGeometry != entry.Geometry)))).ToArray<CheckGeometryEntry<FeatureRow>>();
        // If something changed, the candidates for deletion are rows with no geometry after
        // cleaning; otherwise they are rows that already had none. For example, 3 rows emptied by
        // cleaning plus 1 empty before gives 4 candidates.
        FeatureRow[] emptyFeatures = changedEntries.Length != 0 ? groups.SelectMany<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>, FeatureRow>((g => g.Items.Where<CheckGeometryEntry<FeatureRow>>((entry => entry.Geometry == null)).Select<CheckGeometryEntry<FeatureRow>, FeatureRow>((entry => entry.Item)))).ToArray<FeatureRow>() : groups.SelectMany<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>, FeatureRow>((g => g.Items.Where<CheckGeometryEntry<FeatureRow>>((entry => entry.OldGeometry == null)).Select<CheckGeometryEntry<FeatureRow>, FeatureRow>((entry => entry.Item)))).ToArray<FeatureRow>();
        int length = emptyFeatures.Length;
        // Counted separately so the prompt can show how many were already empty before adjustment.
        int emptyBeforeCount = groups.Sum<IProcessGeometriesGroup<CheckGeometryEntry<FeatureRow>>>((g => g.Items.Count<CheckGeometryEntry<FeatureRow>>((entry => entry.OldGeometry == null))));
        bool deleteFeatures = false;
        // Declining the deletion empties emptyFeatures, so only geometry updates are applied;
        // length keeps the original count for the summary.
        if (emptyFeatures.Length != 0)
        {
          string beforeAdjustment = " (" + string.Format(ResLibViewerStrings._0_before_adjustment, emptyBeforeCount) + ")";
          if (MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_have_no_geometry__delete_those_features_, emptyFeatures.Length, beforeAdjustment), this.Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
            deleteFeatures = true;
          else
            emptyFeatures = Array.Empty<FeatureRow>();
        }
        if ((changedEntries.Length != 0) || (emptyFeatures.Length != 0))
        {
          // Writing requires an edit session, so layers not yet editing are started after telling
          // the user.
          if (anyNotEditing)
          {
            MessageBoxEx.Show(ResLibViewerStrings.Starting_Edit_Session_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
            foreach (FeatureLayer featureLayer in this.featLayer)
            {
              if (!featureLayer.Editing)
                featureLayer.StartEditing(true);
            }
          }
          // Each layer's edit constraint is detached for the batch and restored by index in the
          // finally block, even if a write throws.
          BaseFeatureEditConstraint[] featureEditConstraintArray = new BaseFeatureEditConstraint[this.featLayer.Length];
          for (int index = 0; index < featureEditConstraintArray.Length; ++index)
          {
            featureEditConstraintArray[index] = this.featLayer[index].FeatureEditConstraint;
            this.featLayer[index].FeatureEditConstraint = null;
          }
          // EndUpdate sits in finally so the map never stays in update mode after a failed write.
          this.main.BeginUpdate();
          try
          {
            if (changedEntries.Length != 0)
            {
              foreach (var entry in changedEntries)
                entry.Item.Geometry = entry.Geometry;
            }
            if (emptyFeatures.Length != 0)
            {
              foreach (FeatureRow feature in emptyFeatures)
                feature.FeatureTable.DeleteFeatures(feature);
            }
          }
          finally
          {
            this.main.EndUpdate();
            for (int index = 0; index < this.featLayer.Length; ++index)
              this.featLayer[index].FeatureEditConstraint = featureEditConstraintArray[index];
          }
        }
        string msg;
        // Features emptied by cleaning also count as changed in changedEntries. Subtracting length - emptyBeforeCount
        // (the features emptied by cleaning) leaves only the reshaped ones. For example, 10
        // changed, 4 empty now and 1 empty before gives 10 - (4 - 1) = 7 adjusted and 4 deleted.
        if (deleteFeatures)
          msg = string.Format(ResLibViewerStrings.Number_of_adjusted_geometries___0_, changedEntries.Length - (length - emptyBeforeCount)) + Environment.NewLine + string.Format(ResLibViewerStrings.Number_of_deleted_features___0_, length);
        else
          msg = string.Format(ResLibViewerStrings.Number_of_adjusted_geometries___0_, changedEntries.Length) + Environment.NewLine + string.Format(ResLibViewerStrings.Number_of_empty_geometries___0_, length);
        MessageBoxEx.Show(msg, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Asterisk);
        // The form closes after success only when the viewer's settings ask for it; otherwise it
        // stays open for another run.
        if (!this.main.OtherSettings.CloseToolWindowsOnSuccess)
          return;
        this.Close();
      }
      catch (Exception ex)
      {
        GlobalLog.LogError(ex);
      }
    }
  }

  /// <summary>
  /// Offers only feature layers that can enter an edit session and hold multipatch, polyline, point
  /// or multipoint shapes. At least one must be chosen, and the current selection is preselected.
  /// </summary>
  private void button_SelectLayer_Click(object sender, EventArgs e)
  {
    RootWrappedObjectNode wrappedLayersRoot = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PredicateLayerClassifier(l => l is FeatureLayer featureLayer && featureLayer.IsEditSessionPossible && (featureLayer.ShapeType == GeometryType.MultiPatch || featureLayer.ShapeType == GeometryType.Polyline || featureLayer.ShapeType == GeometryType.Point || featureLayer.ShapeType == GeometryType.MultiPoint)), null);
    SelectFromTreeForm selectFromTreeForm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, wrappedLayersRoot, SelectFromTreeMode.MultiSelect, 1, int.MaxValue, this.featLayer);
    // Cancelling the dialog keeps the previous selection.
    if (GuiHelpers.ShowDialogEx(selectFromTreeForm) != DialogResult.OK)
      return;
    this.setFeatureLayer(selectFromTreeForm.SelectedObjects);
  }

  private void button_cancel_Click(object sender, EventArgs e)
  {
    this.DialogResult = DialogResult.Cancel;
    this.Close();
  }

  private void button_BrowseOutput_Click(object sender, EventArgs e)
  {
    // An empty result, as when the dialog is cancelled, keeps the previous output path.
    string fileName = BrowseHelpers.BrowseSaveVector(this.main, "VectorChecksOutput", "GeometryProblems", Array.Empty<BaseLayer>());
    if (string.IsNullOrEmpty(fileName))
      return;
    this.textBox_Output.Text = fileName;
  }

    private void buttonBrowseDifferences_Click(object sender, EventArgs e)
    {
        // Same handling as the problems file, with its own default name.
        string fileName = BrowseHelpers.BrowseSaveVector(this.main, "VectorChecksOutput", "GeometryDifferences", Array.Empty<BaseLayer>());
        if (string.IsNullOrEmpty(fileName))
            return;
        this.textBoxDifferences.Text = fileName;
    }

    private void checkBoxComputeDifferences_CheckedChanged(object sender, EventArgs e)
    {
        // Only the checkbox state is used here; setFeatureLayer handles whether the option is
        // available at all.
        this.textBoxDifferences.Enabled = this.buttonBrowseDifferences.Enabled = this.checkBoxComputeDifferences.Checked;
    }

    /// <summary>
    /// Output path, browse button and loop option follow this checkbox, since loops are computed
    /// only when problems are collected.
    /// </summary>
    private void checkBoxLogProblems_CheckedChanged(object sender, EventArgs e) => this.textBox_Output.Enabled = this.checkBoxFindLoops.Enabled = this.button_BrowseOutput.Enabled = this.checkBoxLogProblems.Checked;
}
