/*
 * Lets the user choose a raster layer, an extent, a set of bands and CSV separators, then writes
 * one CSV row for each pixel in that extent. Choosing a layer fills the band list and resets the
 * extent control to the layer's full extent. The export later reads the checked list positions
 * back as band indices into the raster's pixels. A pixel is written only when at least one checked
 * band holds a valid value there. The export runs under the manager's lock inside a progress
 * scope, and a cancelled run deletes the file it was writing.
 */
namespace QUARONEX.LibViewer.Forms
{
   using System;
   using System.Globalization;
   using System.IO;
   using System.Linq;
   using System.Windows.Forms;
   using QUARONEX.LibGo.CoordinateSystems;
   using QUARONEX.LibGo.Data.Raster;
   using QUARONEX.LibGo.Helpers;
   using QUARONEX.LibGo.Indices;
   using QUARONEX.LibGo.WinForms;
   using QUARONEX.LibGo.WinForms.Helpers;
   using QUARONEX.LibGo.WinForms.TreeViewAdv;
   using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
   using QUARONEX.LibViewer.Controls;
   using QUARONEX.LibViewer.Helpers;
   using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
   using QUARONEX.LibViewer.Layer;

   /// <summary>
   /// Dialog that writes the chosen bands of a raster layer to CSV as X, Y and one column per band.
   /// </summary>
   public class ExportRasterToCsvForm : Form
   {
      /// <summary>
      /// Set only through setRasterLayer. The band list is filled only while this is non-null, so
      /// the empty-selection check in button_Export_Click also stops an export when no layer has
      /// been chosen.
      /// </summary>
      private RasterLayer rasterLayer;

      /// <summary>
      /// Supplies the layer group, the map context for the extent control, the default data
      /// directory, the export lock and the close-on-success setting.
      /// </summary>
      private MapViewerManager main;

      private System.ComponentModel.IContainer components;
      private Button button_SelectLayer;
      private TextBox textBox_SelectedLayer;
      private Button button_browse;
      private Label label2;
      private TextBox textBox_file;
      private Label label1;
      private ExtentControl extentControl1;
      private Button button_none;
      private Button button_all;
      private CheckedListBox checkedListBox_bands;
      private Button button_Export;
      private ComboBox comboBox_numberSeparator;
      private ComboBox comboBox_columnSeparator;
      private Label label9;
      private Label label8;
      private Button button_inv;
      private Button btnShowHelp;

      /// <summary>
      /// The manager is stored before the extent control is initialised with it. Setting both
      /// separator indices here means the properties below start from a chosen entry.
      /// </summary>
      public ExportRasterToCsvForm(MapViewerManager main)
      {
         this.InitializeComponent();
         this.FixDpiScalingIssues();
         this.main = main;

         // Only the manager is passed here; setRasterLayer later sets the spatial reference and
         // default extent from the chosen layer.
         this.extentControl1.Initialize(this.main, null, null, null);

         // For German culture the defaults are ";" columns and "," decimals, which is index 1 in
         // both properties.
         if (CultureInfo.CurrentCulture.Name == "de-DE")
         {
            this.comboBox_columnSeparator.SelectedIndex = 1;
            this.comboBox_numberSeparator.SelectedIndex = 1;
         }
         else
         {
            this.comboBox_columnSeparator.SelectedIndex = 0;
            this.comboBox_numberSeparator.SelectedIndex = 0;
         }

         HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
      }

      /// <summary>
      /// Index 1 gives ";", index 2 gives a tab, and any other index, including none selected,
      /// gives ",".
      /// </summary>
      private string columnSeparator
      {
         get
         {
            if (this.comboBox_columnSeparator.SelectedIndex == 1)
            {
               return ";";
            }
            else if (this.comboBox_columnSeparator.SelectedIndex == 2)
            {
               return "\t";
            }
            else
            {
               return ",";
            }
         }
      }

      /// <summary>
      /// Only index 1 gives ","; every other index gives ".".
      /// </summary>
      private string numberSeparator
      {
         get
         {
            if (this.comboBox_numberSeparator.SelectedIndex == 1)
            {
               return ",";
            }
            else
            {
               return ".";
            }
         }
      }

      /// <summary>
      /// Cancelling the dialog keeps the current layer. A selection that is not a RasterLayer
      /// becomes null through the as cast, and setRasterLayer then clears the layer box and the
      /// band list.
      /// </summary>
      private void button_SelectLayer_Click(object sender, EventArgs e)
      {
         var rootWrappedNode = BaseNodeWrapper<LibViewer.Layer.BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new RasterLayerClassifier());
         var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootWrappedNode, this.rasterLayer);
         if (form.ShowDialogEx() == DialogResult.OK)
         {
            this.setRasterLayer(form.SelectedObject as LibViewer.Layer.RasterLayer);
         }
      }

      /// <summary>
      /// This is the only place the band list is filled. Its item positions have to match the band
      /// indices that button_Export_Click reads from pixels.
      /// </summary>
      private void setRasterLayer(RasterLayer layer)
      {
         // The old bands are cleared first, so choosing another layer never keeps stale entries,
         // and a null layer leaves the list empty.
         this.checkedListBox_bands.Items.Clear();
         this.rasterLayer = layer;

         if (this.rasterLayer != null)
         {
            this.textBox_SelectedLayer.Text = this.rasterLayer.NameInTOC;
            this.extentControl1.SpatialReference = this.rasterLayer.SpatialReference;
            this.extentControl1.DefaultExtent = this.rasterLayer.RasterInfo.Extent;
            // Each newly selected layer starts with its full extent.
            this.extentControl1.SetExtent(this.extentControl1.DefaultExtent);

            // The keys become the list labels, formatted with the "s" pattern under the invariant
            // culture.
            var dict = this.rasterLayer.GetBandTimes();
            // Timestamp labels are used only when every band can get one: always for Band
            // timestamps, and for Source timestamps only when the dictionary has exactly BandCount
            // entries.
            if ((this.rasterLayer.TimeStampType == RasterTimeStampType.Band) ||
                ((this.rasterLayer.TimeStampType == RasterTimeStampType.Source) &&
                 (dict.Count == this.rasterLayer.BandCount)))
            {
               // A dictionary enumerates Keys and Values in matching order, so index i of both
               // arrays belongs to the same entry until the sort below reorders them together.
               var values = dict.Values.ToArray();
               var keys = dict.Keys.ToArray();
               // Sorts the timestamp keys by their dictionary values, so the list order follows
               // those values. The export uses a list position directly as the index into pixels,
               // so this order has to match the band order.
               Array.Sort(values, keys);

               foreach (var key in keys)
               {
                  this.checkedListBox_bands.Items.Add(key.ToString("s", CultureInfo.InvariantCulture), CheckState.Checked);
               }
            }
            else
            {
               for (int i = 1; i <= this.rasterLayer.BandCount; i++)
               {
                  // Labels count from 1, but the item added for i sits at list position i - 1,
                  // which is the band index the export reads.
                  this.checkedListBox_bands.Items.Add(ResLibViewerStrings.Band + i.ToString(), CheckState.Checked);
               }
            }
         }
         else
         {
            this.textBox_SelectedLayer.Text = null;
         }
      }

      /// <summary>
      /// The suggested name is the cleaned layer name with its extension replaced by .csv. For
      /// example, a layer named dem.tif gives dem.csv when CleanFileName leaves it unchanged. A
      /// null result from the dialog keeps the path already in the box.
      /// </summary>
      private void button_browse_Click(object sender, EventArgs e)
      {
         string defaultFile = null;

         if (this.rasterLayer != null)
         {
            defaultFile = Path.GetFileNameWithoutExtension(this.rasterLayer.Name.CleanFileName(true)) + ".csv";
         }

         var file = GuiHelpers.BrowseSaveFile("CSV|*.csv", "csv", this.main.OtherSettings.DefaultDataDirectory, "CSVExport", defaultFile, overWritePrompt: true);
         if (file != null)
         {
            this.textBox_file.Text = file;
         }
      }

      /// <summary>
      /// Input is checked before the lock is taken. After that, exceptions are logged, and the
      /// finally block always releases the lock.
      /// </summary>
      private void button_Export_Click(object sender, EventArgs e)
      {
         // GetExtent can return null. The band check also covers the case with no layer, because
         // the list is empty then.
         if ((this.extentControl1.GetExtent() == null) || (string.IsNullOrWhiteSpace(this.textBox_file.Text)) || (this.checkedListBox_bands.CheckedIndices.Count == 0))
         {
            MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            return;
         }

         var extent = this.extentControl1.GetExtent().Value;
         var raster = this.rasterLayer.RasterLevels.GetFullRaster();
         // range is the block of pixel rows and columns that covers the extent; the loops below
         // treat both of its bounds as inclusive.
         var range = raster.getRelevantPixelRange(extent);
         // Stops before the file is opened, so an extent outside the raster creates no file.
         if (range.isEmpty)
         {
            MessageBoxEx.Show(ResLibViewerStrings.Specified_extent_does_not_intersect_raster_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            return;
         }

         this.main.EnterLock();
         try
         {
            // pi carries the cancel flag. pi.Pbc may be null, so pb may be null and progress
            // reporting is optional.
            using (ProcessInfo.Create(out var pi, this.Text, true))
            {
               using (var pb = pi.Pbc?.Create(this.Text))
               {
                  // append is false, so an existing file at this path is replaced.
                  var sw = new StreamWriter(this.textBox_file.Text, false);

                  // Both separators are read once here, so every row uses the same settings and
                  // the combo boxes are not queried inside the pixel loop.
                  var columnSep = this.columnSeparator;
                  var numberSep = this.numberSeparator;

                  // These are list positions, not labels. Each one is used as the band index into
                  // pixels, so item n must stand for band n.
                  var bandsInd = this.checkedListBox_bands.CheckedIndices.Cast<int>().ToArray();

                  sw.Write("X" + columnSep + "Y");
                  // CheckedItems and CheckedIndices share the same order, so the header columns
                  // line up with the value columns written per row.
                  foreach (var item in this.checkedListBox_bands.CheckedItems)
                  {
                     sw.Write(columnSep + item);
                  }

                  sw.Write(sw.NewLine);

                  // It stays null for an unskewed raster, so points from PixelToMap are then
                  // written as they are.
                  var slideTransform = (ICoordTransform)null;

                  // For a skewed raster, each point from PixelToMap is passed through the second
                  // transform. The first one is discarded.
                  if (raster.Skew != null)
                  {
                     raster.GetSkewTransforms(out var _, out slideTransform);
                  }

                  // pixels is indexed by band, then read at (x, y). It is disposed when the loop
                  // ends or breaks.
                  using (var pixels = raster.GetPixels())
                  {
                     // Both bounds are inclusive, so End.Y and End.X are exported too.
                     for (int y = range.Start.Y; y <= range.End.Y; y++)
                     {
                        for (int x = range.Start.X; x <= range.End.X; x++)
                        {
                           // The row is written as soon as one selected band is valid. Invalid
                           // bands in that row still get whatever GetDouble returns.
                           bool allInvalid = true;
                           foreach (var bandInd in bandsInd)
                           {
                              if (pixels[bandInd].IsValidValue(x, y))
                              {
                                 allInvalid = false;
                                 break;
                              }
                           }

                           if (!allInvalid)
                           {
                              // This conversion runs only for rows that will be written.
                              var point = raster.PixelToMap(x, y);
                              if (slideTransform != null)
                              {
                                 point = slideTransform.Transform(point);
                              }

                              // The number is formatted with the invariant culture, then its
                              // decimal point is swapped for the chosen separator. For example,
                              // 1234.5 with "," becomes "1234,5".
                              sw.Write(string.Format("{0}{1}{2}", point.X.ToString(CultureInfo.InvariantCulture).Replace(".", numberSep), columnSep, point.Y.ToString(CultureInfo.InvariantCulture).Replace(".", numberSep)));

                              foreach (var bandInd in bandsInd)
                              {
                                 // Each checked band adds one column, in the same order as the
                                 // header. For example, with bands 0 and 2 checked and "," as
                                 // column separator, the row reads X,Y,value0,value2.
                                 sw.Write(columnSep + pixels[bandInd].GetDouble(x, y).ToString(CultureInfo.InvariantCulture).Replace(".", numberSep));
                              }

                              sw.Write(sw.NewLine);
                           }
                        }

                        // Cancellation is only checked here, so without a progress bar the loop
                        // runs to the end.
                        if (pb != null)
                        {
                           // Each finished row adds 1 / range.Height, so a full run adds up to
                           // one.
                           pb.IncrementProgress(1.0 / range.Height);

                           if (pi.Canceled)
                           {
                              break;
                           }
                        }
                     }

                     // The writer must be closed before the file can be deleted on cancel.
                     sw.Close();
                     sw.Dispose();

                     // On success the form closes only when the setting asks for it; otherwise it
                     // stays open with its inputs for another export.
                     if (!pi.Canceled)
                     {
                        if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
                        {
                           this.Close();
                        }
                     }
                     else
                     {
                        // A cancelled export leaves no partial file behind.
                        File.Delete(this.textBox_file.Text);
                     }
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Errors are logged rather than shown in a message box.
            GlobalLog.LogError(ex);
         }
         finally
         {
            // The lock taken above is released even when the export throws.
            this.main.ExitLock();
         }
      }

      /// <summary>
      /// Checks every band. The None and Invert handlers below loop over the items the same way,
      /// and with no layer the list is empty and nothing changes.
      /// </summary>
      private void button_all_Click(object sender, EventArgs e)
      {
         for (int i = 0; i < this.checkedListBox_bands.Items.Count; i++)
         {
            this.checkedListBox_bands.SetItemChecked(i, true);
         }
      }

      private void button_none_Click(object sender, EventArgs e)
      {
         for (int i = 0; i < this.checkedListBox_bands.Items.Count; i++)
         {
            this.checkedListBox_bands.SetItemChecked(i, false);
         }
      }

      /// <summary>
      /// Each item is flipped on its own, so checked bands become unchecked and the others become
      /// checked.
      /// </summary>
      private void button_inv_Click(object sender, EventArgs e)
      {
         for (int i = 0; i < this.checkedListBox_bands.Items.Count; i++)
         {
            this.checkedListBox_bands.SetItemChecked(i, !this.checkedListBox_bands.GetItemChecked(i));
         }
      }

      /// <summary>
      /// components holds the designer components; base.Dispose releases the form and its child
      /// controls.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (this.components != null))
         {
            this.components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Layout and text come from the localized resources. The combo items are added in the order
      /// the separator properties index them: three column entries at 0 to 2 and two number entries
      /// at 0 and 1.
      /// </summary>
      private void InitializeComponent()
      {
         var resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportRasterToCsvForm));
         this.button_SelectLayer = new Button();
         this.textBox_SelectedLayer = new TextBox();
         this.button_browse = new Button();
         this.label2 = new Label();
         this.textBox_file = new TextBox();
         this.label1 = new Label();
         this.button_none = new Button();
         this.button_all = new Button();
         this.checkedListBox_bands = new CheckedListBox();
         this.button_Export = new Button();
         this.comboBox_numberSeparator = new ComboBox();
         this.comboBox_columnSeparator = new ComboBox();
         this.label9 = new Label();
         this.label8 = new Label();
         this.extentControl1 = new ExtentControl();
         this.button_inv = new Button();
         this.btnShowHelp = new Button();
         this.SuspendLayout();
         // 
         // button_SelectLayer
         // 
         resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
         this.button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
         this.button_SelectLayer.Name = "button_SelectLayer";
         this.button_SelectLayer.UseVisualStyleBackColor = true;
         this.button_SelectLayer.Click += new EventHandler(this.button_SelectLayer_Click);
         // 
         // textBox_SelectedLayer
         // 
         resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
         this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
         this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
         this.textBox_SelectedLayer.ReadOnly = true;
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
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // button_none
         // 
         resources.ApplyResources(this.button_none, "button_none");
         this.button_none.Image = ResLibViewerImages.Uncheck_All;
         this.button_none.Name = "button_none";
         this.button_none.UseVisualStyleBackColor = true;
         this.button_none.Click += new EventHandler(this.button_none_Click);
         // 
         // button_all
         // 
         resources.ApplyResources(this.button_all, "button_all");
         this.button_all.Image = ResLibViewerImages.Check_All;
         this.button_all.Name = "button_all";
         this.button_all.UseVisualStyleBackColor = true;
         this.button_all.Click += new EventHandler(this.button_all_Click);
         // 
         // checkedListBox_bands
         // 
         resources.ApplyResources(this.checkedListBox_bands, "checkedListBox_bands");
         this.checkedListBox_bands.CheckOnClick = true;
         this.checkedListBox_bands.FormattingEnabled = true;
         this.checkedListBox_bands.Name = "checkedListBox_bands";
         // 
         // button_Export
         // 
         resources.ApplyResources(this.button_Export, "button_Export");
         this.button_Export.Name = "button_Export";
         this.button_Export.UseVisualStyleBackColor = true;
         this.button_Export.Click += new EventHandler(this.button_Export_Click);
         // 
         // comboBox_numberSeparator
         // 
         this.comboBox_numberSeparator.DropDownStyle = ComboBoxStyle.DropDownList;
         this.comboBox_numberSeparator.FormattingEnabled = true;
         this.comboBox_numberSeparator.Items.AddRange(new object[]
         {
            resources.GetString("comboBox_numberSeparator.Items"),
            resources.GetString("comboBox_numberSeparator.Items1"),
         });
         resources.ApplyResources(this.comboBox_numberSeparator, "comboBox_numberSeparator");
         this.comboBox_numberSeparator.Name = "comboBox_numberSeparator";
         // 
         // comboBox_columnSeparator
         // 
         this.comboBox_columnSeparator.DropDownStyle = ComboBoxStyle.DropDownList;
         this.comboBox_columnSeparator.FormattingEnabled = true;
         this.comboBox_columnSeparator.Items.AddRange(new object[]
         {
            resources.GetString("comboBox_columnSeparator.Items"),
            resources.GetString("comboBox_columnSeparator.Items1"),
            resources.GetString("comboBox_columnSeparator.Items2"),
         });
         resources.ApplyResources(this.comboBox_columnSeparator, "comboBox_columnSeparator");
         this.comboBox_columnSeparator.Name = "comboBox_columnSeparator";
         // 
         // label9
         // 
         resources.ApplyResources(this.label9, "label9");
         this.label9.Name = "label9";
         // 
         // label8
         // 
         resources.ApplyResources(this.label8, "label8");
         this.label8.Name = "label8";
         // 
         // extentControl1
         // 
         this.extentControl1.BorderStyle = BorderStyle.FixedSingle;
         this.extentControl1.DefaultExtent = null;
         resources.ApplyResources(this.extentControl1, "extentControl1");
         this.extentControl1.Name = "extentControl1";
         // 
         // button_inv
         // 
         resources.ApplyResources(this.button_inv, "button_inv");
         this.button_inv.Image = ResLibViewerImages.Toggle_Checked;
         this.button_inv.Name = "button_inv";
         this.button_inv.UseVisualStyleBackColor = true;
         this.button_inv.Click += new EventHandler(this.button_inv_Click);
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
         // ExportRasterToCsvForm
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Dpi;
         this.Controls.Add(this.btnShowHelp);
         this.Controls.Add(this.button_inv);
         this.Controls.Add(this.comboBox_numberSeparator);
         this.Controls.Add(this.comboBox_columnSeparator);
         this.Controls.Add(this.label9);
         this.Controls.Add(this.label8);
         this.Controls.Add(this.button_Export);
         this.Controls.Add(this.button_none);
         this.Controls.Add(this.button_all);
         this.Controls.Add(this.checkedListBox_bands);
         this.Controls.Add(this.extentControl1);
         this.Controls.Add(this.button_SelectLayer);
         this.Controls.Add(this.textBox_SelectedLayer);
         this.Controls.Add(this.button_browse);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.textBox_file);
         this.Controls.Add(this.label1);
         this.FormBorderStyle = FormBorderStyle.FixedSingle;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ExportRasterToCsvForm";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
