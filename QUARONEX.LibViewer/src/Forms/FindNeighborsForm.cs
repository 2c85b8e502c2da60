/*
 * Lets the user pick a polygon or polyline layer, a set of attribute columns and the kinds of
 * contact to report, then writes a new point layer that marks where features with equal values in
 * those columns touch or overlap. setLayer stores the chosen layer in the layer field and fills
 * both checked lists; button_Start_Click reads these lists back, groups the features by their
 * joined attribute values and intersects every pair inside a group. AddPoints writes one output
 * point per label point of each intersection part. The result is added to the map as a layer, or a
 * message is shown when nothing was found.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D_Geom = QUARONEX.LibGo.Vector.GeometryType;

namespace QUARONEX.LibViewer.Forms
{
  public class FindNeighborsForm : Form
  {
    /// <summary>
    /// Flag values picked for polygon layers; the checked items are OR-ed together, and each bit
    /// selects which part type (lines, areas, points) of a polygon pair's intersection is written
    /// out.
    /// </summary>
    [Flags]
    private enum PolygonIntersectionType
    {
      Line = 0x01,
      Polygon = 0x02,
      Point = 0x04
    }

    /// <summary>
    /// Flag values picked for polyline layers; EndToStart, StartsOrEnds and Point sort the point
    /// contacts between two segments, and Line reports the stretches where segments overlap.
    /// </summary>
    [Flags]
    private enum LineIntersectionType
    {
      EndToStart = 0x01,
      StartsOrEnds = 0x02,
      Point = 0x04,
      Line = 0x08
    }

    /// <summary>
    /// Supplies coordinate precision, spatial reference, layer tree and settings, and receives the
    /// result layer.
    /// </summary>
    private MapViewerManager main;
    /// <summary>
    /// Null until a layer is chosen through setLayer; the start button refuses to run while it is
    /// null.
    /// </summary>
    private FeatureLayer layer;

    private System.ComponentModel.IContainer components;
    private CheckBox checkBox_selected;
    private TextBox textBox_layers;
    private Button button_SelectLayers;
    private CheckedListBox checkedListBox_Attributes;
    private Label label3;
    private TextBox tbOutput;
    private Button btnBrowseOutput;
    private Button btnShowHelp;
    private Button button_cancel;
    private Button button_start;
    private Label label1;
    private Label label2;
    private Button button_inv;
    private Button button_none;
    private Button button_all;
    private CheckedListBox checkedListBoxIntersectionType;
    private Label label4;

    public FindNeighborsForm(MapViewerManager main)
    {
      InitializeComponent();
      // Runs after InitializeComponent because the controls it adjusts must already exist.
      GuiHelpers.FixDpiScalingIssues(this);
      this.main = main;
      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void button_Start_Click(object sender, EventArgs e)
    {
      // All three inputs are needed: a layer, an output path and at least one intersection kind.
      if (layer == null || string.IsNullOrEmpty(tbOutput.Text) || checkedListBoxIntersectionType.CheckedItems.Count == 0)
      {
        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_,
            Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }

      // figure out intersection search behaviour
      PolygonIntersectionType polygonTypes = 0;
      // Both masks start at zero and only the one matching the layer's dimension is filled, so
      // every HasFlag test on the other one is false.
      LineIntersectionType lineTypes = 0;
      // Used to decide whether a contact point counts as equal to a segment's start or end point.
      var prec = main.CoordinatePrecision;
      try
      {
        // get attributes
        var attributes = new List<DataColumn>();
        // The checked items are the column names that setLayer added, so each one resolves to a
        // column of the same table.
        foreach (string attribute in checkedListBox_Attributes.CheckedItems)
          attributes.Add(layer.FeatureTable.Columns[attribute]);

        // do intersection checks
        if (layer.ShapeType.ToDimension() == 2)
        {
          // The cast relies on setLayer having bound the enum of the same dimension as DataSource
          // for this layer.
          foreach (var item in checkedListBoxIntersectionType.CheckedItems.Cast<LocVal<PolygonIntersectionType>>())
            polygonTypes |= item.Value;
        }
        else
        {
          foreach (var item in checkedListBoxIntersectionType.CheckedItems.Cast<LocVal<LineIntersectionType>>())
            lineTypes |= item.Value;
        }

        // prepare output file
        FileHelpers.DeleteShapeFile(tbOutput.Text);
        var columns = new List<DataColumn>
				{
					DataTableHelpers.CreateColumn("Checked", typeof(string), null, true, 50),
					DataTableHelpers.CreateColumn("Features", typeof(string), null, true, 254),
					DataTableHelpers.CreateColumn("Type", typeof(string), null, true, 254)
				};
        // The output is a point table in the map's spatial reference; it stays in edit mode from
        // StartEditing until StopEditing below, while AddPoints attaches rows.
        var ft = FeatureTableLoader
            .CreateLoader(tbOutput.Text)
            .CreateNew(D_Geom.Point, false, columns, main.SpatialReference);
        ft.StartEditing();

        IEnumerable<FeatureRow> featuresToProcess;
        {
          // A FeatureLayer is itself enumerable as FeatureRow, so the whole layer can be used in
          // place of the selection.
          if (checkBox_selected.Checked)
            featuresToProcess = layer.SelectedFeatures;
          else
            featuresToProcess = layer;

          // EXAMPLE: adding progress reporting with process dialog
          using var p = ProcessInfo.Create(out var logger, Text, true);
          // A marquee style is used because no total count of work is worked out in advance.
          using (logger.Pbc?.Create(Text, ProgressStyle.Marquee))
          {
            // differentiate between lines and polygons for speed
            var polyFeatures = new Dictionary<string, List<FeatureRow>>();
            var lineFeatures = new Dictionary<string, List<FeatureRow>>();
            foreach (FeatureRow feature1 in featuresToProcess)
            {
              if (feature1.Geometry == null)
                continue;

              // mix attributes to generate group .
              string attKey = "";
              // Example: with columns A and B checked, A = "x" and B null give the key "x&&&&";
              // the separator is added even for null values. With no columns checked every key is
              // "", so all features share one group.
              foreach (DataColumn col in attributes)
              {
                if (!feature1.IsNull(col))
                  attKey += feature1[col];
                attKey += "&&";
              }

              var list = polyFeatures;
              // Polylines go to lineFeatures and every other geometry to polyFeatures, so the two
              // kinds are never compared with each other.
              if (feature1.Geometry is DPolyline)
                list = lineFeatures;
              if (!list.TryGetValue(attKey, out List<FeatureRow> ft1List))
              {
                ft1List = new List<FeatureRow>();
                list.Add(attKey, ft1List);
              }
              ft1List.Add(feature1);
            }

            // compare lines/polys in same group
            foreach (// polys
                var ft1Ft2List in polyFeatures.Values)
            {
              // Visits each unordered pair once: a group of 4 features gives 6 comparisons, and a
              // group of 1 gives none.
              for (int outer = 0; outer < ft1Ft2List.Count - 1; outer++)
                for (int inner = outer + 1; inner < ft1Ft2List.Count; inner++)
                {
                  var geom = GeometryOperator.ComputeIntersection(ft1Ft2List[outer].Geometry, ft1Ft2List[inner].Geometry);

                  // A null result means the two geometries have no contact.
                  if (geom == null)
                    continue;

                  if (polygonTypes.HasFlag(PolygonIntersectionType.Line))
                  {
                    var lines = DGeometry.GetLineComponents(geom);
                    if (lines != null)
                    {
                      lines = lines.ConnectLines(true);
                      // The Type text is read with the invariant culture, so the stored value does
                      // not depend on the UI language.
                      AddPoints(lines, ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("PolygonIntersectionType_Line", CultureInfo.InvariantCulture), ft);
                    }
                  }
                  if (polygonTypes.HasFlag(PolygonIntersectionType.Polygon))
                  {
                    var polys = DGeometry.GetPolygonComponents(geom);
                    if (polys != null)
                      AddPoints(polys, ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("PolygonIntersectionType_Polygon", CultureInfo.InvariantCulture), ft);
                  }
                  if (polygonTypes.HasFlag(PolygonIntersectionType.Point))
                  {
                    var points = DGeometry.GetPointComponents(geom);
                    if (points != null)
                      AddPoints(points, ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("PolygonIntersectionType_Point", CultureInfo.InvariantCulture), ft);
                  }
                }
            }

            // lines
            foreach (var ft1Ft2List in lineFeatures.Values)
            {
              for (int outer = 0; outer < ft1Ft2List.Count - 1; outer++)
                for (int inner = outer + 1; inner < ft1Ft2List.Count; inner++)
                {
                  // Pairs every line of the outer polyline with every line of the inner one;
                  // polylines with 3 and 2 lines give 6 segment intersections.
                  var i = ((DPolyline)ft1Ft2List[outer].Geometry).Lines.Select(f1 => ((DPolyline)ft1Ft2List[inner].Geometry).Lines.Select(f2 => (f1, f2)));
                  foreach (var item in i.SelectMany(f => f))
                  {
                    var geom = GeometryOperator.ComputeIntersection(item.f1, item.f2);

                    if (lineTypes.HasFlag(LineIntersectionType.Line))
                    {
                      var lines = DGeometry.GetLineComponents(geom);
                      if (lines != null)
                      {
                        lines = lines.ConnectLines(true);
                        AddPoints(lines, ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("LineIntersectionType_Line", CultureInfo.InvariantCulture), ft);
                      }
                    }

                    // Intersections
                    var points = DGeometry.GetPointComponents(geom);
                    if (points != null)
                      foreach (var toCheckPos in points.AllPoints)
                      {
                        // By the code, StartStart and StartEnd test f1's start and end, while
                        // EndStart and EndEnd test f2's start and end against the contact point.
                        bool StartStart = prec.PointsIdentical(item.f1.StartPoint, toCheckPos);
                        bool StartEnd = prec.PointsIdentical(item.f1.EndPoint, toCheckPos);
                        bool EndStart = prec.PointsIdentical(item.f2.StartPoint, toCheckPos);
                        bool EndEnd = prec.PointsIdentical(item.f2.EndPoint, toCheckPos);

                        // differentiate from normal intersections (e.g. + )
                        if ((StartStart && EndEnd) || (StartEnd && EndStart))
                        {
                          if (lineTypes.HasFlag(LineIntersectionType.EndToStart))
                            AddPoints(new DPoint(toCheckPos, item.f1.SpatRef), ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("LineIntersectionType_EndToStart", CultureInfo.InvariantCulture), ft);
                        }
                        // differentiate from real intersection double lines (==)
                        else if ((StartStart && EndStart) || (StartEnd && EndEnd))
                        {
                          if (lineTypes.HasFlag(LineIntersectionType.StartsOrEnds))
                            AddPoints(new DPoint(toCheckPos, item.f1.SpatRef), ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("LineIntersectionType_StartsOrEnds", CultureInfo.InvariantCulture), ft);
                        }
                        // normal intersection
                        else if (lineTypes.HasFlag(LineIntersectionType.Point))
                          AddPoints(new DPoint(toCheckPos, item.f1.SpatRef), ft1Ft2List[outer], ft1Ft2List[inner], ResLocalizedEnums.ResourceManager.GetString("LineIntersectionType_Point", CultureInfo.InvariantCulture), ft);
                      }
                  }
                }
            }
          }
        }
        // Commits the attached rows before their count is checked.
        ft.StopEditing(ProcessInfo.NoDialog, true);


        // An empty result table is disposed and not added to the map.
        if (ft.Rows.Count == 0)
        {
          ft.Dispose();
          MessageBoxEx.Show(ResLibViewerStrings.No_neighbors_found_,
              Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
        }
        else
          main.AddLayers(FeatureLayer.CreateFromTable(ft, main, ft.TableName));

        // On success the form closes only when the setting asks for it; otherwise it stays open
        // for another run.
        if (main.OtherSettings.CloseToolWindowsOnSuccess)
          Close();
      }
      catch (Exception ex)
      {
        // Errors are only logged, and the form stays open.
        GlobalLog.LogError(ex);
      }
    }

    /// <summary>
    /// Returns the point where line1 and line2 meet at their ends, always taken from line1, or
    /// null. End-to-start contacts are tested first unless onlyStartStartOrEndEnd is set, then
    /// start-start and end-end when allowStartStartOrEndEnd is set. Example: line1 ending at (5,0)
    /// and line2 starting at (5,0) returns (5,0).
    /// </summary>
    private static DVector2? IsConnectionPossible(DLine line1, DLine line2, bool onlyStartStartOrEndEnd = false, bool allowStartStartOrEndEnd = true)
    {
      var prec = line1.Precision;
      if (!onlyStartStartOrEndEnd)
      {// manual coordinate checks to allow all connections
        if (prec.PointsIdentical(line1.EndPoint, line2.StartPoint))
          return line1.EndPoint;
        if (prec.PointsIdentical(line1.StartPoint, line2.EndPoint))
          return line1.StartPoint;
      }

      if (allowStartStartOrEndEnd)
      {
        if (prec.PointsIdentical(line1.StartPoint, line2.StartPoint))
          return line1.StartPoint;
        if (prec.PointsIdentical(line1.EndPoint, line2.EndPoint))
          return line1.EndPoint;
      }
      return null;
    }

    /// <summary>
    /// Adds one point feature per label point of the intersection; Features holds both source keys
    /// joined by " and ", and Type holds the given kind text.
    /// </summary>
    private static void AddPoints(DGeometry intersection, FeatureRow feature1, FeatureRow feature2, string type, FeatureTable featureTable)
    {
      foreach (var p in intersection.LabelPoints)
      {
        var np = featureTable.CreateAndAttachNewFeature();
        np.Geometry = new DPoint(p, intersection.SpatRef);
        np["Features"] = feature1.GetFeatureKey() + " and " + feature2.GetFeatureKey();
        np["Type"] = type;
      }
    }

    private void button_SelectLayers_Click(object sender, EventArgs e)
    {
      // The tree only offers polygon and polyline feature layers; the current layer is passed as
      // the starting choice.
      RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(
          main.LayerGroup,
          new TypedFeatureLayerClassifier(
              new List<D_Geom>
              {
                D_Geom.Polygon,
                D_Geom.Polyline
              }
          ));
      var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, layer);
      if (dlg.ShowDialogEx() == DialogResult.OK)
        setLayer(dlg.SelectedObject as FeatureLayer);
    }

    private void setLayer(FeatureLayer layer)
    {
      // Controls are cleared first, so a null layer leaves an empty form.
      textBox_layers.Text = "";
      checkedListBox_Attributes.Items.Clear();
      this.layer = layer;
      if (this.layer != null)
      {
        var ignores = new UniqueList<string>();
        // load ignore texts
        string extPath = Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "NeighborCheck", "IgnoreFields.txt");
        if (File.Exists(extPath))
          ignores.AddRange(File.ReadAllLines(extPath).Select(f => f.Trim().ToLower()));

        textBox_layers.Text = this.layer.NameInTOC;
        foreach (DataColumn c in this.layer.FeatureTable.Columns)
        {
          // Primary key columns are never offered for grouping.
          if (this.layer.FeatureTable.IsPrimaryKey(c.Ordinal))
            continue;

          int item = checkedListBox_Attributes.Items.Add(c.ColumnName);
          // A column starts checked only if it can be edited by hand and is not named in the
          // ignore file.
          checkedListBox_Attributes.SetItemChecked(item,
              // should be fine to update the values
              this.layer.FeatureTable.AllowManualEditing(c.Ordinal)
              // remove those given in ignore file.
              && !ignores.Contains(c.ColumnName.ToLower()));
        }

        // Dimension 2 means polygons; the default checked kind is Line for polygons and EndToStart
        // for polylines.
        if (this.layer.ShapeType.ToDimension() == 2)
        {
          checkedListBoxIntersectionType.DataSource = LocalizedEnums.Default
               .GetEnumLocalization<PolygonIntersectionType>().GetLocVals();
          for (int i = 0; i < checkedListBoxIntersectionType.Items.Count; i++)
          {
            var tp = ((LocVal<PolygonIntersectionType>)checkedListBoxIntersectionType.Items[i]).Value;
            checkedListBoxIntersectionType.SetItemChecked(i, tp == PolygonIntersectionType.Line);
          }
        }
        else
        {
          checkedListBoxIntersectionType.DataSource = LocalizedEnums.Default
               .GetEnumLocalization<LineIntersectionType>().GetLocVals();
          for (int i = 0; i < checkedListBoxIntersectionType.Items.Count; i++)
          {
            var tp = ((LocVal<LineIntersectionType>)checkedListBoxIntersectionType.Items[i]).Value;
            checkedListBoxIntersectionType.SetItemChecked(i, tp == LineIntersectionType.EndToStart);
          }
        }
      }
    }

    private void btnBrowseOutput_Click(object sender, EventArgs e)
    {
      var output = BrowseHelpers.BrowseSaveVector(main, "VectorChecksOutput", "Neighbors", layer);
      // A cancelled browse leaves the previous path in place.
      if (!string.IsNullOrEmpty(output))
        tbOutput.Text = output;
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void button_all_Click(object sender, EventArgs e)
    {
      for (int i = 0; i < checkedListBox_Attributes.Items.Count; i++)
        checkedListBox_Attributes.SetItemChecked(i, true);
    }

    private void button_none_Click(object sender, EventArgs e)
    {
      for (int i = 0; i < checkedListBox_Attributes.Items.Count; i++)
        checkedListBox_Attributes.SetItemChecked(i, false);
    }

    private void button_inv_Click(object sender, EventArgs e)
    {
      // Flips each item's check state on its own, so checked and unchecked items swap.
      for (int i = 0; i < checkedListBox_Attributes.Items.Count; i++)
        checkedListBox_Attributes.SetItemChecked(i, !checkedListBox_Attributes.GetItemChecked(i));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and lays out the controls from the form's resources and wires the click handlers; the
    /// help button gets its handler from InitHelpButton in the constructor.
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(FindNeighborsForm));
      checkBox_selected = new CheckBox();
      textBox_layers = new TextBox();
      button_SelectLayers = new Button();
      checkedListBox_Attributes = new CheckedListBox();
      label3 = new Label();
      tbOutput = new TextBox();
      btnBrowseOutput = new Button();
      btnShowHelp = new Button();
      button_cancel = new Button();
      button_start = new Button();
      label1 = new Label();
      label2 = new Label();
      button_inv = new Button();
      button_none = new Button();
      button_all = new Button();
      checkedListBoxIntersectionType = new CheckedListBox();
      label4 = new Label();
      SuspendLayout();
      // 
      // checkBox_selected
      // 
      resources.ApplyResources(checkBox_selected, "checkBox_selected");
      checkBox_selected.Name = "checkBox_selected";
      checkBox_selected.UseVisualStyleBackColor = true;
      // 
      // textBox_layers
      // 
      textBox_layers.BackColor = Color.FromArgb(235, 240, 245);
      resources.ApplyResources(textBox_layers, "textBox_layers");
      textBox_layers.Name = "textBox_layers";
      textBox_layers.ReadOnly = true;
      // 
      // button_SelectLayers
      // 
      button_SelectLayers.Image = ResLibViewerImages.select_layer_small;
      resources.ApplyResources(button_SelectLayers, "button_SelectLayers");
      button_SelectLayers.Name = "button_SelectLayers";
      button_SelectLayers.UseVisualStyleBackColor = true;
      button_SelectLayers.Click += new EventHandler(button_SelectLayers_Click);
      // 
      // checkedListBox_Attributes
      // 
      checkedListBox_Attributes.CheckOnClick = true;
      checkedListBox_Attributes.FormattingEnabled = true;
      resources.ApplyResources(checkedListBox_Attributes, "checkedListBox_Attributes");
      checkedListBox_Attributes.Name = "checkedListBox_Attributes";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // tbOutput
      // 
      resources.ApplyResources(tbOutput, "tbOutput");
      tbOutput.Name = "tbOutput";
      // 
      // btnBrowseOutput
      // 
      resources.ApplyResources(btnBrowseOutput, "btnBrowseOutput");
      btnBrowseOutput.Name = "btnBrowseOutput";
      btnBrowseOutput.UseVisualStyleBackColor = true;
      btnBrowseOutput.Click += new EventHandler(btnBrowseOutput_Click);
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
      // button_cancel
      // 
      resources.ApplyResources(button_cancel, "button_cancel");
      button_cancel.Name = "button_cancel";
      button_cancel.UseVisualStyleBackColor = true;
      button_cancel.Click += new EventHandler(button_cancel_Click);
      // 
      // button_start
      // 
      resources.ApplyResources(button_start, "button_start");
      button_start.Name = "button_start";
      button_start.UseVisualStyleBackColor = true;
      button_start.Click += new EventHandler(button_Start_Click);
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // button_inv
      // 
      resources.ApplyResources(button_inv, "button_inv");
      button_inv.Image = ResLibViewerImages.Toggle_Checked;
      button_inv.Name = "button_inv";
      button_inv.UseVisualStyleBackColor = true;
      button_inv.Click += new EventHandler(button_inv_Click);
      // 
      // button_none
      // 
      resources.ApplyResources(button_none, "button_none");
      button_none.Image = ResLibViewerImages.Uncheck_All;
      button_none.Name = "button_none";
      button_none.UseVisualStyleBackColor = true;
      button_none.Click += new EventHandler(button_none_Click);
      // 
      // button_all
      // 
      resources.ApplyResources(button_all, "button_all");
      button_all.Image = ResLibViewerImages.Check_All;
      button_all.Name = "button_all";
      button_all.UseVisualStyleBackColor = true;
      button_all.Click += new EventHandler(button_all_Click);
      // 
      // checkedListBoxIntersectionType
      // 
      checkedListBoxIntersectionType.CheckOnClick = true;
      checkedListBoxIntersectionType.FormattingEnabled = true;
      resources.ApplyResources(checkedListBoxIntersectionType, "checkedListBoxIntersectionType");
      checkedListBoxIntersectionType.Name = "checkedListBoxIntersectionType";
      // 
      // label4
      // 
      resources.ApplyResources(label4, "label4");
      label4.Name = "label4";
      // 
      // FindNeighborsForm
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(label4);
      Controls.Add(checkedListBoxIntersectionType);
      Controls.Add(button_inv);
      Controls.Add(button_none);
      Controls.Add(button_all);
      Controls.Add(label2);
      Controls.Add(label1);
      Controls.Add(button_cancel);
      Controls.Add(button_start);
      Controls.Add(btnShowHelp);
      Controls.Add(tbOutput);
      Controls.Add(btnBrowseOutput);
      Controls.Add(label3);
      Controls.Add(checkedListBox_Attributes);
      Controls.Add(textBox_layers);
      Controls.Add(button_SelectLayers);
      Controls.Add(checkBox_selected);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "FindNeighborsForm";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
