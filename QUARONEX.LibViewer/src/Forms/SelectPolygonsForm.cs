/*
 * Lets the user pick polygon feature layers and select features whose geometry fails size or shape
 * tests or lies near another feature. The start handler parses the threshold boxes and runs the
 * per-feature tests on each layer, or only on its current selection. It collects hits per layer,
 * optionally calls AddCloser to add features whose buffered geometries intersect, and then applies
 * the result to each layer's selection. The layer list set by the picker button is the shared
 * state the start handler requires. AddCloser is static and works only on its arguments.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using static QUARONEX.LibGo.Vector.GeometryOperator;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using static QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Forms
{
  public class SelectPolygonsForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Viewer manager supplying the layer tree for the picker, drawing suspension, the map spatial
    /// reference and transforms, the coordinate tolerance and the close-on-success setting.
    /// </summary>
    private readonly MapViewerManager main;

    /// <summary>
    /// Null until the picker returns OK, and each OK replaces the whole list; the start button
    /// refuses to run while it is null.
    /// </summary>
    private List<FeatureLayer> featLayers;

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_SelectLayer1;
    private System.Windows.Forms.TextBox textBox_SelectedLayer1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.CheckBox checkBoxArea;
    private System.Windows.Forms.TextBox textBoxArea;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox checkBoxInRingArea;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox textBoxInRingArea;
    private System.Windows.Forms.CheckBox checkBoxMultiPart;
    private System.Windows.Forms.CheckBox checkBoxEmpty;
    private System.Windows.Forms.CheckBox checkBox_selected;
    private GroupBox groupBox1;
    private RadioButton radioButtonAdd;
    private RadioButton radioButtonSelect;
    private RadioButton radioButtonRemove;
    private Label label4;
    private TextBox textBoxSegmentLength;
    private CheckBox checkBoxSegmentLength;
    private Label label5;
    private TextBox textBoxRingPerimeter;
    private CheckBox checkBoxRingPerimeter;
    private CheckBox checkBoxCloserWithinLayer;
    private CheckBox checkBoxCloser;
    private Label label6;
    private TextBox textBoxDist;

    /// <summary>
    /// InitializeComponent must run first so the controls exist before the DPI fix-up and the help
    /// button hookup touch them.
    /// </summary>
    public SelectPolygonsForm(MapViewerManager main)
    {
      this.InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.main = main;

      QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    private void button_start_Click(object sender, EventArgs e)
    {
      bool mp = checkBoxMultiPart.Checked;
      bool emp = checkBoxEmpty.Checked;

      bool area = checkBoxArea.Checked;
      bool inringArea = checkBoxInRingArea.Checked;
      bool ringPerimeter = checkBoxRingPerimeter.Checked;
      bool segmentLength = checkBoxSegmentLength.Checked;

      // Thresholds stay 0 when their check box is off, because the short-circuit && calls TryParse
      // only for checked boxes.
      var min = 0d;
      var min_inring = 0d;
      var min_ring = 0d;
      var min_seg = 0d;
      var min_dist = 0d;
      // Rejects the run when no layers were picked, when any checked threshold does not parse, or
      // when 'selected only' is on and no chosen layer has a selection; one layer with a selection
      // is enough to pass.
      if (this.featLayers == null
        || ((this.checkBoxArea.Checked && !double.TryParse(this.textBoxArea.Text, out min))
          || (this.checkBoxInRingArea.Checked && !double.TryParse(this.textBoxInRingArea.Text, out min_inring))
          || (this.checkBoxRingPerimeter.Checked && !double.TryParse(this.textBoxRingPerimeter.Text, out min_ring))
          || (this.checkBoxSegmentLength.Checked && !double.TryParse(this.textBoxSegmentLength.Text, out min_seg))
          || (this.checkBoxCloser.Checked && !double.TryParse(this.textBoxDist.Text, out min_dist))
          || (this.checkBox_selected.Checked && this.featLayers.All(f => f.SelectedFeaturesCount == 0))))
      {
        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        return;
      }

      // Drawing stays suspended for all tests and selection changes, and the finally block resumes
      // it even when an exception is logged.
      this.main.SuspendDrawing();
      try
      {
        // One UniqueList per layer, so a feature matched by several tests, or again by the closer
        // pass, is recorded once.
        var affectedGeometries = featLayers.ToDictionary(a => a, a => new UniqueList<FeatureRow>());

        foreach (var l in this.featLayers)
        {
          IEnumerable<FeatureRow> allFeats = this.checkBox_selected.Checked ? l.SelectedFeatures : l;
          foreach (var f in allFeats)
          {
            var mpg = f.Geometry as DMultiPolygon;
            // A feature whose geometry is missing or is not a DMultiPolygon can match only through
            // the empty test; none of the measure tests run for it.
            var matchAtt = emp && mpg == null;
            if (!matchAtt && mpg is not null)
            {
              // Each later test runs only while nothing has matched yet, so the first passing test
              // decides and the costlier ones after it are skipped.
              matchAtt = mp && mpg.Polygons.Length > 1;
              if (!matchAtt && area)
              {
                // Matches when any single part's absolute metric area is below the limit; with a
                // limit of 10, parts of area 5 and 50 match on the first part.
                foreach (var p in mpg.Polygons)
                {
                  p.GetMetricMeasures(out var a, out var _);
                  matchAtt = Math.Abs(a.Value) < min;

                  if (matchAtt)
                    break;
                }
              }
              if (!matchAtt && inringArea)
              {
                // Only interior rings are measured here; the inner break leaves the ring loop and
                // the outer break leaves the polygon loop.
                foreach (var p in mpg.Polygons)
                {
                  foreach (var ir in p.InRings)
                  {
                    ir.GetMetricMeasures(out var a, out var _);
                    matchAtt = Math.Abs(a.Value) < min_inring;

                    if (matchAtt)
                      break;
                  }

                  if (matchAtt)
                    break;
                }
              }
              if (!matchAtt && ringPerimeter)
              {
                // EnumeratePaths yields the rings of every part, and the second out value of the
                // measure is compared as the ring's perimeter.
                foreach (var ra in mpg.EnumeratePaths())
                {
                  ra.GetMetricMeasures(out var _, out var b);
                  matchAtt = b.Value < min_ring;

                  if (matchAtt)
                    break;
                }
              }
              if (!matchAtt && segmentLength)
              {
                // Splits every ring into single segments and matches on the first one whose metric
                // length is below the limit.
                foreach (var la in mpg.EnumeratePaths().SelectMany(p => p.GetSegmentsAsLines()))
                {
                  la.GetMetricMeasures(out var _, out var b);
                  matchAtt = b.Value < min_seg;

                  if (matchAtt)
                    break;
                }
              }
            }

            if (matchAtt)
              affectedGeometries[l].Add(f);
          }
        }

        // Runs after the attribute tests so AddCloser can skip features they already matched.
        if (this.checkBoxCloser.Checked)
        {
          // Uses the same feature scope as the tests: the current selection or all features of
          // each chosen layer.
          var all = this.checkBox_selected.Checked
            ? this.featLayers.SelectMany(l => l.SelectedFeatures.Select(f => (Feature: f, Layer: l)))
            : this.featLayers.SelectMany(l => l.Select(f => (Feature: f, Layer: l))).ToArray();

          SelectPolygonsForm.AddCloser(this.checkBoxCloserWithinLayer.Checked, this.main, all, min_dist, affectedGeometries);
        }

        // Add and remove modes are passed as flags, and the select radio button is the case where
        // both are false; each chosen layer gets a call, also those with an empty list.
        affectedGeometries.ForEach(l => l.Key.SetFeatureSelection(this.radioButtonAdd.Checked, this.radioButtonRemove.Checked, l.Value));

        if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
          this.Close();
      }
      catch (Exception ex)
      {
        // Errors are logged, not shown, and the form stays open because Close is not reached.
        QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
      }
      finally
      {
        this.main.ResumeDrawing();
      }
    }

    /// <summary>
    /// Offers only polygon feature layers, requires at least one with no upper bound, and
    /// pre-checks the current list.
    /// </summary>
    private void button_SelectLayer1_Click(object sender, EventArgs e)
    {
      var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new PolygonFeatureLayerClassifier(), null);
      var form = new QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.CheckboxesAndSelect,
        1, int.MaxValue, this.featLayers?.ToArray());
      if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
      {
        // Text and list are rebuilt from scratch so deselected layers drop out; each name is
        // followed by "; ".
        this.textBox_SelectedLayer1.Text = string.Empty;
        this.featLayers = new List<FeatureLayer>();

        foreach (var l in form.SelectedObjects.Cast<FeatureLayer>())
        {
          this.featLayers.Add(l);
          this.textBox_SelectedLayer1.Text += l.Name + "; ";
        }
      }
    }

    private void button_cancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Adds both features of any pair whose geometries, each buffered by half of minLength,
    /// intersect. With minLength 4, each geometry grows by 2, so two polygons 3 apart overlap by 1
    /// and both are added. With minLength 0 or less there is no buffer, and only touching or
    /// overlapping geometries pair up. Every layer named in layerFeatures must be a key of
    /// features.
    /// </summary>
    public static void AddCloser(bool closerWithinLayer, MapViewerManager main,
      IEnumerable<(FeatureRow Feature, FeatureLayer Layer)> layerFeatures, double minLength, Dictionary<FeatureLayer, UniqueList<FeatureRow>> features)
    {
      // Buffering goes through a UTM zone when the map has a spatial reference whose linear unit
      // is not 1, or which is neither transverse Mercator nor Lambert azimuthal equal-area;
      // otherwise the distance is applied in map units directly.
      var wgs84ToDe = main.SpatialReference != null && (main.SpatialReference.GetLinearUnits() != 1d
        || (!main.SpatialReference.IsTransverseMercator() && !main.SpatialReference.IsLambertAzimuthalEqualArea()));

      // Transform pairs are cached per UTM zone, so features in the same zone share one map-to-UTM
      // and one UTM-to-map transform.
      var utmCache = new Dictionary<int, (IReprojectionTransform WgstoUtm, IReprojectionTransform UtmtoWgs)>();
      var validGeom = new List<(FeatureRow Row, DGeometry Geom, FeatureLayer Layer)>();
      var fullExtent = Extent.Empty;
      foreach (var lf in layerFeatures)
      {
        var geom = lf.Feature.Geometry!; // w/o geometry no closer possible
        if (minLength > 0 && geom is not null)
        {
          if (wgs84ToDe)
          {
            var ext = lf.Feature.Geometry!.CreateTransformed(main.ToWgs84Transform).Extent;
            // The zone comes from the center of the feature's extent after transforming it to
            // WGS84.
            var zone = ext.Center.GetDefaultUtmZone(out var _);
            if (!utmCache.TryGetValue(zone, out var tos))
            {
              tos = (main.SpatialReference!.GetReprojectionTransform(ext.Center.GetDefaultUtmZone()),
                default);
              tos.UtmtoWgs = tos.WgstoUtm.TargetSpatRef.GetReprojectionTransform(main.SpatialReference);
              utmCache.Add(zone, tos);
            }
            // Buffers in UTM coordinates, then transforms back to the map system so all geometries
            // stay comparable in one extent and one index.
            geom = geom.CreateTransformed(tos.WgstoUtm).ComputeBuffered(minLength / 2).CreateTransformed(tos.UtmtoWgs);
          }
          else
          {
            geom = geom.ComputeBuffered(minLength / 2);
          }
        }
        if (geom is not null)
        {
          validGeom.Add((lf.Feature, geom, lf.Layer));
          var ge = geom.Extent;
          fullExtent.Include(ref ge); //we know all are in one datum
        }
      }

      // Nothing to compare when no feature had a geometry.
      if (validGeom.Count == 0)
        return;

      // Buffering is finished at this point, so the cached transforms are released before the
      // pairwise search.
      utmCache.ForEach(t =>
      {
        t.Value.UtmtoWgs.Dispose();
        t.Value.WgstoUtm.Dispose();
      });

      //Compute SpatialIndex of all selected geometries
      var index = new ExtentSpatialIndex<(FeatureRow Row, DGeometry Geom, FeatureLayer Layer)>(fullExtent, validGeom.Count, main.CoordinatePrecision.PointsDuplicateTol);
      // The index covers the union of all buffered extents, is sized by the feature count and uses
      // the point duplicate tolerance.
      validGeom.ForEach(b => index.AddEntry(b, b.Geom.Extent));

      // One list is reused for every index query.
      var res = new UniqueList<(FeatureRow Feature, DGeometry Geometry, FeatureLayer Layer)>();
      foreach (var comp in validGeom)
      {
        var (compRow, compGeom, compLayer) = comp;

        // Features that already matched are skipped as search origins, but they can still be found
        // as partners of other features.
        if (features[compLayer].Contains(compRow)) //already contained
          continue;

        // Extent overlap only narrows the candidates; the exact Intersects test below decides.
        index.GetIntersecting(compGeom.Extent, res);
        foreach (var src in res)
        {
          var (srcRow, srcGeom, srcLayer) = comp;
          var (searchRow, searchGeom, searchLayer) = src;
          // The query also returns the feature itself, which must not pair with itself.
          if (ReferenceEquals(srcRow, searchRow) && ReferenceEquals(srcGeom, searchGeom) && ReferenceEquals(srcLayer, searchLayer)) //same item
            continue;

          if (closerWithinLayer && !ReferenceEquals(compLayer, searchLayer)) //different layer
            continue;

          if (compGeom.Intersects(searchGeom))
          {
            features[compLayer].Add(compRow);
            features[searchLayer].Add(searchRow);
            // One partner is enough to mark the feature, so the search stops at the first.
            break;
          }
        }
      }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is disposed only on explicit disposal, not on the finalizer path.
      if (disposing)
      {
        if (this.components is not null)
        {
          this.components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPolygonsForm));
      this.button_start = new Button();
      this.label1 = new Label();
      this.btnShowHelp = new Button();
      this.button_SelectLayer1 = new Button();
      this.textBox_SelectedLayer1 = new TextBox();
      this.button_cancel = new Button();
      this.checkBoxArea = new CheckBox();
      this.textBoxArea = new TextBox();
      this.label2 = new Label();
      this.checkBoxInRingArea = new CheckBox();
      this.label3 = new Label();
      this.textBoxInRingArea = new TextBox();
      this.checkBoxMultiPart = new CheckBox();
      this.checkBoxEmpty = new CheckBox();
      this.checkBox_selected = new CheckBox();
      this.groupBox1 = new GroupBox();
      this.radioButtonRemove = new RadioButton();
      this.radioButtonSelect = new RadioButton();
      this.radioButtonAdd = new RadioButton();
      this.label4 = new Label();
      this.textBoxSegmentLength = new TextBox();
      this.checkBoxSegmentLength = new CheckBox();
      this.label5 = new Label();
      this.textBoxRingPerimeter = new TextBox();
      this.checkBoxRingPerimeter = new CheckBox();
      this.checkBoxCloserWithinLayer = new CheckBox();
      this.checkBoxCloser = new CheckBox();
      this.label6 = new Label();
      this.textBoxDist = new TextBox();
      this.groupBox1.SuspendLayout();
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
      this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
      this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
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
      this.textBox_SelectedLayer1.BackColor = Color.FromArgb(235, 240, 245);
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
      // checkBoxArea
      // 
      resources.ApplyResources(this.checkBoxArea, "checkBoxArea");
      this.checkBoxArea.Name = "checkBoxArea";
      this.checkBoxArea.UseVisualStyleBackColor = true;
      // 
      // textBoxArea
      // 
      resources.ApplyResources(this.textBoxArea, "textBoxArea");
      this.textBoxArea.Name = "textBoxArea";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // checkBoxInRingArea
      // 
      resources.ApplyResources(this.checkBoxInRingArea, "checkBoxInRingArea");
      this.checkBoxInRingArea.Name = "checkBoxInRingArea";
      this.checkBoxInRingArea.UseVisualStyleBackColor = true;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // textBoxInRingArea
      // 
      resources.ApplyResources(this.textBoxInRingArea, "textBoxInRingArea");
      this.textBoxInRingArea.Name = "textBoxInRingArea";
      // 
      // checkBoxMultiPart
      // 
      resources.ApplyResources(this.checkBoxMultiPart, "checkBoxMultiPart");
      this.checkBoxMultiPart.Name = "checkBoxMultiPart";
      this.checkBoxMultiPart.UseVisualStyleBackColor = true;
      // 
      // checkBoxEmpty
      // 
      this.checkBoxEmpty.Checked = true;
      this.checkBoxEmpty.CheckState = CheckState.Checked;
      resources.ApplyResources(this.checkBoxEmpty, "checkBoxEmpty");
      this.checkBoxEmpty.Name = "checkBoxEmpty";
      this.checkBoxEmpty.UseVisualStyleBackColor = true;
      // 
      // checkBox_selected
      // 
      resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
      this.checkBox_selected.Name = "checkBox_selected";
      this.checkBox_selected.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.radioButtonAdd);
      this.groupBox1.Controls.Add(this.radioButtonSelect);
      this.groupBox1.Controls.Add(this.radioButtonRemove);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // radioButtonRemove
      // 
      resources.ApplyResources(this.radioButtonRemove, "radioButtonRemove");
      this.radioButtonRemove.Name = "radioButtonRemove";
      this.radioButtonRemove.UseVisualStyleBackColor = true;
      // 
      // radioButtonSelect
      // 
      this.radioButtonSelect.Checked = true;
      resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
      this.radioButtonSelect.Name = "radioButtonSelect";
      this.radioButtonSelect.TabStop = true;
      this.radioButtonSelect.UseVisualStyleBackColor = true;
      // 
      // radioButtonAdd
      // 
      resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
      this.radioButtonAdd.Name = "radioButtonAdd";
      this.radioButtonAdd.UseVisualStyleBackColor = true;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // textBoxSegmentLength
      // 
      resources.ApplyResources(this.textBoxSegmentLength, "textBoxSegmentLength");
      this.textBoxSegmentLength.Name = "textBoxSegmentLength";
      // 
      // checkBoxSegmentLength
      // 
      resources.ApplyResources(this.checkBoxSegmentLength, "checkBoxSegmentLength");
      this.checkBoxSegmentLength.Name = "checkBoxSegmentLength";
      this.checkBoxSegmentLength.UseVisualStyleBackColor = true;
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // textBoxRingPerimeter
      // 
      resources.ApplyResources(this.textBoxRingPerimeter, "textBoxRingPerimeter");
      this.textBoxRingPerimeter.Name = "textBoxRingPerimeter";
      // 
      // checkBoxRingPerimeter
      // 
      resources.ApplyResources(this.checkBoxRingPerimeter, "checkBoxRingPerimeter");
      this.checkBoxRingPerimeter.Name = "checkBoxRingPerimeter";
      this.checkBoxRingPerimeter.UseVisualStyleBackColor = true;
      // 
      // checkBoxCloserWithinLayer
      // 
      this.checkBoxCloserWithinLayer.Checked = true;
      this.checkBoxCloserWithinLayer.CheckState = CheckState.Checked;
      resources.ApplyResources(this.checkBoxCloserWithinLayer, "checkBoxCloserWithinLayer");
      this.checkBoxCloserWithinLayer.Name = "checkBoxCloserWithinLayer";
      this.checkBoxCloserWithinLayer.UseVisualStyleBackColor = true;
      // 
      // checkBoxCloser
      // 
      resources.ApplyResources(this.checkBoxCloser, "checkBoxCloser");
      this.checkBoxCloser.Name = "checkBoxCloser";
      this.checkBoxCloser.UseVisualStyleBackColor = true;
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // textBoxDist
      // 
      resources.ApplyResources(this.textBoxDist, "textBoxDist");
      this.textBoxDist.Name = "textBoxDist";
      // 
      // SelectPolygonsForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.checkBoxCloserWithinLayer);
      this.Controls.Add(this.checkBoxCloser);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.textBoxDist);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.textBoxRingPerimeter);
      this.Controls.Add(this.checkBoxRingPerimeter);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.textBoxSegmentLength);
      this.Controls.Add(this.checkBoxSegmentLength);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.checkBox_selected);
      this.Controls.Add(this.checkBoxEmpty);
      this.Controls.Add(this.checkBoxMultiPart);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.textBoxInRingArea);
      this.Controls.Add(this.checkBoxInRingArea);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.textBoxArea);
      this.Controls.Add(this.checkBoxArea);
      this.Controls.Add(this.button_cancel);
      this.Controls.Add(this.textBox_SelectedLayer1);
      this.Controls.Add(this.button_SelectLayer1);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.button_start);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectPolygonsForm";
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
