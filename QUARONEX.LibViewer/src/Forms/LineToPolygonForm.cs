/*
 * Converts the polyline features of a chosen layer into polygons, writes them to a new vector file
 * and adds that file to the map as a layer. The user picks the source layer through a tree dialog,
 * which calls setFeatureLayer, and picks an output path. The start button then runs one of three
 * modes: connect all lines into polygons that carry only a Name column, or convert each line on
 * its own and copy its attributes, either using only lines that are already closed or closing open
 * lines. Cancelling deletes the partly written output, and errors from single features are
 * collected and shown together at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;


namespace QUARONEX.LibViewer.Forms
{
   public class LineToPolygonForm : Form
   {
      /// <summary>
      /// Supplies the spatial reference, the layer group, drawing suspension and the settings that
      /// the conversion uses.
      /// </summary>
      private readonly MapViewerManager main;
      /// <summary>
      /// Source layer; it stays null until the user picks one, and the start button refuses to run
      /// while it is null.
      /// </summary>
      private FeatureLayer featLayer;
      private Button button_start;
      private Label label1;
      private Button btnShowHelp;
      private Button button_browse;
      private Label label2;
      private TextBox textBox_file;
      private CheckBox checkBox_selected;
      private Button button_SelectLayer;
      private TextBox textBox_SelectedLayer;
      private Button button_cancel;
      private RadioButton radioButton_closeLines;
      private RadioButton radioButton_onlyClosed;
      private RadioButton radioButton_connectLines;
      private IContainer components;

      public LineToPolygonForm(MapViewerManager main)
      {
         InitializeComponent();
         this.FixDpiScalingIssues();
         this.main = main;
         // Binds the help button to the help topic for this form's type.
         QUARONEX.LibGo.WinForms.Helpers.HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
      }

      #region Unterstützung

      /// <summary>
      /// Stores the picked layer and shows its name. A Z-aware layer triggers a notice that the
      /// output loses Z, and the user can suppress that notice through its saved response.
      /// </summary>
      private void setFeatureLayer(FeatureLayer layer)
      {
         featLayer = layer;
         if (layer != null)
         {
            textBox_SelectedLayer.Text = layer.NameInTOC;
            if (featLayer.ZAware)
            {
               WinFormsMessageBox wmb = WinFormsMessageBoxManager.CreateMessageBox(ResLibViewerStrings.The_result_will_not_be_z_aware_);
               wmb.AllowSaveResponse = true;
               wmb.UseSavedResponse = true;
               wmb.Text = ResLibViewerStrings.The_result_will_not_be_z_aware_;
               wmb.Icon = MessageBoxExIcon.Information;
               wmb.Caption = this.Text;
               wmb.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
               wmb.ShowDialog();
            }
         }
         else
         {
            // A null layer, for example from a cancelled or non-feature pick, clears the name box.
            textBox_SelectedLayer.Text = null;
         }
      }

      #endregion Unterstützung

      #region Buttonmeldungen

      private void button_browse_Click(object sender, EventArgs e)
      {
         // Proposes "Polygons" as the file name. An empty result means the dialog was dismissed,
         // so the previous path is kept.
         string fileName = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Polygons", featLayer);
         if (!string.IsNullOrEmpty(fileName))
         {
            textBox_file.Text = fileName;
         }
      }

      private void button_start_Click(object sender, EventArgs e)
      {
         // Stops when no layer is set, or when "selected only" is ticked but nothing is selected.
         if (featLayer == null || (checkBox_selected.Checked && featLayer.SelectedFeaturesCount == 0))
         {
            MessageBoxEx.Show(ResLibViewerStrings.Select_features_first, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            return;
         }
         // Stops when the layer has no features or no output path was given.
         if (featLayer.FeatureCount == 0 || string.IsNullOrEmpty(textBox_file.Text))
         {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
            return;
         }
         try
         {
            // Removes any existing output first. If the removal throws, the run stops before
            // anything is written.
            FileHelpers.DeleteShapeFile(textBox_file.Text);
         }
         catch
         {
            MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
            return;
         }
         string mes = "";
         Cursor = Cursors.WaitCursor;
         main.SuspendDrawing();
         try
         {
            // Ending this using block, including through the cancel returns inside it, still runs
            // the finally block that resumes drawing and resets the cursor.
            using (ProcessInfo.Create(out var pi, Text, true)) 
            {
               using (pi.Pbc?.Create(Text, ProgressStyle.Marquee))
               {
                  var columnCollections = new List<DataColumn>();
                  // Per-line modes copy every attribute column except the geometry and temporary
                  // FID columns. Connect mode instead gets a single Name text column.
                  if (!radioButton_connectLines.Checked)
                  {
                     foreach (DataColumn column in featLayer.FeatureTable.Columns)
                     {
                        if (!featLayer.FeatureTable.IsGeometryColumn(column.Ordinal) && !featLayer.FeatureTable.IsTempFidColumn(column.Ordinal))
                        {
                           columnCollections.Add(column.CreateColumnCopy());
                        }
                     }
                  }
                  else
                  {
                     columnCollections.Add(DataTableHelpers.CreateColumn("Name", typeof(string), null, true, 254));
                  }
                  FeatureTable newTable = FeatureTableLoader.CreateLoader(textBox_file.Text).CreateNew(GeometryType.Polygon, false, columnCollections, main.SpatialReference, null, out var fieldMapping);
                  // Pairs each source column (A) with its target column (B) so that attributes can
                  // be copied per row further down.
                  var columnMapping = FeatureTableHelpers.CreateColumnMapping(featLayer.FeatureTable, newTable, fieldMapping);
                  newTable.StartEditing();
                  IEnumerable<FeatureRow> enFeat;
                  // The checkbox decides whether only the selected features or every feature of
                  // the layer is read.
                  if (checkBox_selected.Checked)
                     enFeat = featLayer.SelectedFeatures;
                  else
                     enFeat = featLayer;

                  if (radioButton_connectLines.Checked)
                  {
                     var lines = new List<DPolyline>();
                     foreach (var feature in enFeat)
                     {
                        // Only polyline geometries are collected, and any other geometry is
                        // skipped without a message.
                        if (feature.Geometry is DPolyline)
                        {
                           lines.Add((DPolyline)feature.Geometry.CreateAdjusted(feature.Geometry.SpatRef, false));
                        }
                     }
                     // All collected lines are handed over in one call, so the polygons come from
                     // the lines together and no longer map to single source features.
                     List<DMultiPolygon> connectedPolygons = LinesToPolygonsHelpers.GetConnectedPolygons(pi, lines, true);
                     // On cancel, editing stops without saving, the table is disposed and the
                     // partial file is deleted, so no output layer remains.
                     if (pi.Canceled)
                     {
                        newTable.StopEditing(ProcessInfo.NoDialog, false);
                        newTable.Dispose();
                        FileHelpers.DeleteShapeFile(textBox_file.Text);
                        return;
                     }
                     foreach (var newpolygon in connectedPolygons)
                     {
                        // Rows in this mode get only a geometry, and their Name column is left
                        // unset.
                        newTable.CreateAndAttachNewFeature().Geometry = newpolygon;
                     }
                  }
                  else
                  {
                     foreach (var feature in enFeat)
                     {
                        try
                        {
                           // Each part of a multi-part polyline is handled separately, so one
                           // source feature can yield several output rows that carry the same
                           // attributes.
                           if (feature.Geometry is DPolyline polyline)
                           {
                              foreach (var line in polyline.Lines)
                              {
                                 // With "close lines" checked every part is used. Otherwise only
                                 // parts whose first and last points coincide within the line's
                                 // precision are used, and the rest are skipped without error.
                                 if (line.Precision.PointsDuplicate(line.Points[0], line.Points[line.PointCount - 1]) || radioButton_closeLines.Checked)
                                 {
                                    // The first point is appended again. A two-point line
                                    // therefore becomes three points and fails the size check
                                    // below.
                                    List<DVector2> newPoints = new List<DVector2>(line.AllPoints);
                                    newPoints.Add(newPoints[0]);
                                    if (newPoints.Count > 3)
                                    {
                                       List<DPolyline> lineList = new List<DPolyline>()
                                       {
                                          new DPolyline(new DLine(newPoints.ToImmutableArray(), line.SpatRef))
                                       };

                                       // The single ring is run through the connecting helper, and
                                       // the largest resulting polygon is kept.
                                       List<DMultiPolygon> pl = LinesToPolygonsHelpers.GetConnectedPolygons(pi, lineList, true);
                                       var biggestPolygon = pl.Count > 0 ? pl.MaxBy(p => p.Area) : null;
                                       // A missing or zero-area result is treated as a failure for
                                       // this feature.
                                       if (biggestPolygon != null && biggestPolygon.Area > 0)
                                       {
                                          FeatureRow newRow = newTable.CreateAndAttachNewFeature();
                                          newRow.BeginEdit();
                                          foreach (var mapping in columnMapping)
                                          {
                                             // Copies each attribute from the source column A to
                                             // the target column B.
                                             newRow[mapping.B] = feature[mapping.A];
                                          }
                                          newRow.EndEdit();
                                          newRow.Geometry = biggestPolygon;
                                       }
                                       else
                                       {
                                          throw new Exception("Could not determine polygon geometry");
                                       }
                                    }
                                    else
                                    {
                                       throw new Exception("Could not determine polygon geometry");
                                    }
                                 }
                              }
                           }
                        }
                        catch (Exception ex)
                        {
                           // Failures are recorded with the feature's text and the loop moves on,
                           // so one bad feature does not abort the run.
                           mes += $"{feature}: {ex.Message}{Environment.NewLine}";
                        }
                        // Cancellation is checked after each feature, and the cleanup matches the
                        // connect mode.
                        if (pi.Canceled)
                        {
                           newTable.StopEditing(ProcessInfo.NoDialog, false);
                           newTable.Dispose();
                           FileHelpers.DeleteShapeFile(textBox_file.Text);
                           return;
                        }
                     }
                  }
                  // Saves the edits and then wraps the finished table in a new layer on the map.
                  newTable.StopEditing(ProcessInfo.NoDialog, true);
                  FeatureLayer fll = FeatureLayer.CreateFromTable(newTable, main, null);
                  main.AddLayers(fll);
                  // The form closes only when the setting asks for it. Collected messages are
                  // still shown afterwards.
                  if (main.OtherSettings.CloseToolWindowsOnSuccess)
                     this.Close();
               }
            }
         }
         catch (Exception ex)
         {
            // Unexpected errors are logged instead of shown. The cursor and drawing are restored
            // either way.
            GlobalLog.LogError(ex);
         }
         finally
         {
            main.ResumeDrawing();
            Cursor = Cursors.Default;
         }
         // Collected per-feature failures appear in one message after the run. Cancel paths return
         // before reaching this point.
         if (!string.IsNullOrWhiteSpace(mes))
         {
            MessageBoxEx.Show(mes, ResLibViewerStrings.An_error_occured_, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
         }
      }

      private void button_SelectLayer_Click(object sender, EventArgs e)
      {
         // The classifier limits the layer tree to polyline feature layers. The current layer is
         // also passed to the dialog.
         var lr = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PolylineFeatureLayerClassifier(), null);
         SelectFromTreeForm frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, lr, featLayer);
         if (frm.ShowDialogEx() == DialogResult.OK)
         {
            // The `as` cast yields null for a non-feature pick, which clears the selection.
            setFeatureLayer(frm.SelectedObject as FeatureLayer);
         }
      }

      private void button_cancel_Click(object sender, EventArgs e)
      {
         // Setting the result before closing lets a modal caller read Cancel.
         this.DialogResult = DialogResult.Cancel;
         this.Close();
      }

      #endregion Buttonmeldungen

      #region Vom Designer generierter Code

      /// <summary>
      /// Releases the designer components when disposing is true, then lets the base form release
      /// its own resources.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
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
         var resources = new System.ComponentModel.ComponentResourceManager(typeof(LineToPolygonForm));
         this.button_start = new System.Windows.Forms.Button();
         this.label1 = new System.Windows.Forms.Label();
         this.btnShowHelp = new System.Windows.Forms.Button();
         this.button_browse = new System.Windows.Forms.Button();
         this.label2 = new System.Windows.Forms.Label();
         this.textBox_file = new System.Windows.Forms.TextBox();
         this.checkBox_selected = new System.Windows.Forms.CheckBox();
         this.button_SelectLayer = new System.Windows.Forms.Button();
         this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
         this.button_cancel = new System.Windows.Forms.Button();
         this.radioButton_closeLines = new System.Windows.Forms.RadioButton();
         this.radioButton_onlyClosed = new System.Windows.Forms.RadioButton();
         this.radioButton_connectLines = new System.Windows.Forms.RadioButton();
         this.SuspendLayout();
         // 
         // button_start
         // 
         resources.ApplyResources(this.button_start, "button_start");
         this.button_start.Name = "button_start";
         this.button_start.UseVisualStyleBackColor = true;
         this.button_start.Click += new System.EventHandler(this.button_start_Click);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // btnShowHelp
         // 
         resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
         this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
         this.btnShowHelp.FlatAppearance.BorderSize = 0;
         this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
         this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
         this.btnShowHelp.Image = QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
         this.btnShowHelp.Name = "btnShowHelp";
         this.btnShowHelp.TabStop = false;
         this.btnShowHelp.UseVisualStyleBackColor = false;
         // 
         // button_browse
         // 
         resources.ApplyResources(this.button_browse, "button_browse");
         this.button_browse.Name = "button_browse";
         this.button_browse.UseVisualStyleBackColor = true;
         this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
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
         // checkBox_selected
         // 
         resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
         this.checkBox_selected.Name = "checkBox_selected";
         this.checkBox_selected.UseVisualStyleBackColor = true;
         // 
         // button_SelectLayer
         // 
         this.button_SelectLayer.Image = QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
         resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
         this.button_SelectLayer.Name = "button_SelectLayer";
         this.button_SelectLayer.UseVisualStyleBackColor = true;
         this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
         // 
         // textBox_SelectedLayer
         // 
         this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
         resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
         this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
         this.textBox_SelectedLayer.ReadOnly = true;
         // 
         // button_cancel
         // 
         resources.ApplyResources(this.button_cancel, "button_cancel");
         this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.button_cancel.Name = "button_cancel";
         this.button_cancel.UseVisualStyleBackColor = true;
         this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
         // 
         // radioButton_closeLines
         // 
         resources.ApplyResources(this.radioButton_closeLines, "radioButton_closeLines");
         this.radioButton_closeLines.Name = "radioButton_closeLines";
         this.radioButton_closeLines.UseVisualStyleBackColor = true;
         // 
         // radioButton_onlyClosed
         // 
         resources.ApplyResources(this.radioButton_onlyClosed, "radioButton_onlyClosed");
         this.radioButton_onlyClosed.Name = "radioButton_onlyClosed";
         this.radioButton_onlyClosed.UseVisualStyleBackColor = true;
         // 
         // radioButton_connectLines
         // 
         resources.ApplyResources(this.radioButton_connectLines, "radioButton_connectLines");
         this.radioButton_connectLines.Checked = true;
         this.radioButton_connectLines.Name = "radioButton_connectLines";
         this.radioButton_connectLines.TabStop = true;
         this.radioButton_connectLines.UseVisualStyleBackColor = true;
         // 
         // LineToPolygonForm
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.button_cancel;
         this.Controls.Add(this.radioButton_connectLines);
         this.Controls.Add(this.radioButton_onlyClosed);
         this.Controls.Add(this.radioButton_closeLines);
         this.Controls.Add(this.button_cancel);
         this.Controls.Add(this.textBox_SelectedLayer);
         this.Controls.Add(this.button_SelectLayer);
         this.Controls.Add(this.checkBox_selected);
         this.Controls.Add(this.button_browse);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.textBox_file);
         this.Controls.Add(this.btnShowHelp);
         this.Controls.Add(this.button_start);
         this.Controls.Add(this.label1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "LineToPolygonForm";
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion Vom Designer generierter Code
   }
}
