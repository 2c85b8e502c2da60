/*
 * A tool window that selects line features in one or more polyline layers.
 * button_SelectLayer1_Click fills featLayers. button_start_Click validates the inputs, then
 * collects each layer's matching features into its own UniqueList. If proximity is checked, it
 * also passes the features to SelectPolygonsForm.AddCloser. Finally, each layer's selection is
 * updated in Select, Add or Remove mode. Map drawing is suspended for the whole run and always
 * resumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
  /// <summary>
  /// Selects the line features of the chosen layers that match any of the checked criteria, in
  /// the manner of <see cref="SelectPolygonsForm"/> (whose AddCloser finds features closer than a
  /// distance).
  /// </summary>
  public partial class SelectLinesForm : Form
  {
    private readonly MapViewerManager main;

    /// <summary>
    /// This stays null until the layer dialog is confirmed, and Start refuses to run while it is
    /// null. Each confirmation replaces the whole list.
    /// </summary>
    private List<FeatureLayer> featLayers;

    public SelectLinesForm(MapViewerManager main)
    {
      this.InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.main = main;

      QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    private void button_start_Click(object sender, EventArgs e)
    {
      // Unchecked criteria keep these zeros, because their text is never parsed.
      var min_len = 0d;
      var min_seg = 0d;
      var min_dist = 0d;
      // Only the values of checked criteria are parsed, using the current culture. Running on
      // selected features also requires at least one selection in some chosen layer.
      if (this.featLayers == null
        || ((this.checkBoxCloser.Checked && !double.TryParse(this.textBoxDist.Text, out min_dist))
          || (this.checkBoxLength.Checked && !double.TryParse(this.textBoxLength.Text, out min_len))
          || (this.checkBoxSegmentLength.Checked && !double.TryParse(this.textBoxSegmentLength.Text, out min_seg))
          || (this.checkBox_selected.Checked && this.featLayers.All(f => f.SelectedFeaturesCount == 0))))
      {
        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        return;
      }

      // It is paired with ResumeDrawing in the finally block, so drawing resumes even when an
      // exception is thrown.
      this.main.SuspendDrawing();
      try
      {
        // Every chosen layer gets an entry, even one with no matches, so each layer is passed to
        // SetFeatureSelection below.
        var affectedGeometries = featLayers.ToDictionary(a => a, a => new UniqueList<FeatureRow>());

        foreach (var l in this.featLayers)
        {
          IEnumerable<FeatureRow> allFeats = this.checkBox_selected.Checked ? l.SelectedFeatures : l;
          foreach (var f in allFeats)
          {
            var pl = f.Geometry as DPolyline;
            // Any geometry that is not a DPolyline, including null, counts as empty. All other
            // criteria need a polyline; they are combined with OR.
            var matchAtt = this.checkBoxEmpty.Checked && pl == null;
            if (!matchAtt && pl is not null)
            {
              // A polyline with two or more parts, for example Lines.Length == 2, matches here.
              matchAtt = this.checkBoxMultiPart.Checked && pl.Lines.Length > 1;
              if (!matchAtt && this.checkBoxLength.Checked)
              {
                pl.GetMetricMeasures(out var _, out var len);
                // The comparison is strict: with min_len 5, a length of 5.0 does not match and
                // 4.99 does.
                matchAtt = len < min_len;
              }
              if (!matchAtt && this.checkBoxSegmentLength.Checked)
              {
                // All parts are split into single segments, and the first one shorter than min_seg
                // decides the match. For example, with min_seg 1 and segments of 3 and 0.4, the
                // second segment matches and the loop stops.
                foreach (var la in pl.Lines.SelectMany(p => p.GetSegmentsAsLines()))
                {
                  la.GetMetricMeasures(out var _, out var len);
                  matchAtt = len < min_seg;
                  if (matchAtt)
                    break;
                }
              }
            }

            if (matchAtt)
              affectedGeometries[l].Add(f);
          }
        }

        if (this.checkBoxCloser.Checked)
        {
          // Only features with geometry take part in the proximity check. Each one is paired with
          // its layer so AddCloser receives the layer along with the feature and the within-layer
          // flag.
          var all = this.checkBox_selected.Checked
            ? this.featLayers.SelectMany(l => l.SelectedFeatures.Where(f => f.Geometry != null).Select(f => (Feature: f, Layer: l)))
            : this.featLayers.SelectMany(l => l.Where(f => f.Geometry != null).Select(f => (Feature: f, Layer: l))).ToArray();

          SelectPolygonsForm.AddCloser(this.checkBoxCloserWithinLayer.Checked, this.main, all, min_dist, affectedGeometries);
        }

        // With neither Add nor Remove checked, the matches replace the selection.
        affectedGeometries.ForEach(l => l.Key.SetFeatureSelection(this.radioButtonAdd.Checked, this.radioButtonRemove.Checked, l.Value));

        // Otherwise the window stays open for another run.
        if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
          this.Close();
      }
      catch (Exception ex)
      {
        // Exceptions are only logged, with no message to the user. Layers whose selection was
        // already set before the failure keep it.
        GlobalLog.LogError(ex);
      }
      finally
      {
        this.main.ResumeDrawing();
      }
    }

    private void button_SelectLayer1_Click(object sender, EventArgs e)
    {
      // The classifier limits the tree to polyline feature layers.
      var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PolylineFeatureLayerClassifier(), null);
      // At least one layer must be checked, with no upper limit, and the previous choice starts
      // out checked.
      var form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.CheckboxesAndSelect,
        1, int.MaxValue, this.featLayers?.ToArray());
      if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
      {
        // The text is rebuilt from scratch with a trailing separator, for example "Roads; Rivers;
        // ".
        this.textBox_SelectedLayer1.Text = string.Empty;
        this.featLayers = new List<FeatureLayer>();
        foreach (var l in form.SelectedObjects.Cast<FeatureLayer>())
        {
          this.featLayers.Add(l);
          this.textBox_SelectedLayer1.Text += l.Name + "; ";
        }
      }
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
      // Cancel only closes the form, leaving all layer selections unchanged.
      DialogResult = DialogResult.Cancel;
      this.Close();
    }
  }
}
