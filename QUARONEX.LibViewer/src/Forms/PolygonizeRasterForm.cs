/*
 * Lets the user turn checked bands of a raster layer into polygon features written to a vector
 * file, which is then added to the map. The constructor picks the first raster layer that has no
 * skew and does not use RPC, and passes it through setRasterLayer. That method fills the band list
 * and sets up the extent control. The extent control calls back into ExtentChanged so that entered
 * extents snap to pixel boundaries. Start checks the layer, path, extent and bands, deletes any
 * existing shapefile, then runs PolygonizeRaster.CreateFeatureTable with drawing suspended and the
 * viewer locked, and adds the result as a unique-value layer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;

namespace QUARONEX.LibViewer.Forms {
  public partial class PolygonizeRasterForm : Form {
    private readonly MapViewerManager main;
    private RasterLayer rasterLayer;
    /// <summary>
    /// Only the extent constructor sets this; once it is set, every later layer selection uses it
    /// as the default extent instead of the raster's full extent.
    /// </summary>
    private DEnvelope initialExtent;

    /// <summary>
    /// extentControl1 must be initialized before setRasterLayer, which sets its spatial reference
    /// and extent. The layer filter mirrors setRasterLayer's rejection test, so the automatic pick
    /// never shows the skew message. If no layer matches, the fields stay empty.
    /// </summary>
    public PolygonizeRasterForm(MapViewerManager main) {
      InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.main = main;
      extentControl1.Initialize(this.main, this.main.SpatialReference, null, ExtentChanged);
      setRasterLayer(main.GetFirstLayer<RasterLayer>(layer => layer.RasterLevels.FullRasterInfo.Skew == null && !layer.UseRpc ));
      HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
    }

    /// <summary>
    /// this(main) has already run setRasterLayer before initialExtent is assigned, so the first
    /// layer got the raster's full extent; this line then overrides it with the given extent.
    /// </summary>
    public PolygonizeRasterForm(MapViewerManager main, Extent extent) : this(main) {
      initialExtent = new DEnvelope(extent, main.SpatialReference);
      extentControl1.SetSnappedExtentAndDefaultExtent(initialExtent.To<DEnvelope>(extentControl1.SpatialReference).Extent);
    }

    /// <summary>
    /// Converts the extent to a pixel index range and back, so the result lies on raster cell
    /// boundaries. With no layer selected, the extent passes through unchanged.
    /// </summary>
    private Extent ExtentChanged(Extent extent) {
      if (rasterLayer == null)
        return extent;
      return rasterLayer.RasterInfo.getExtent(rasterLayer.RasterInfo.getIndexExtent(extent));
    }

    /// <summary>
    /// A skewed or RPC layer is rejected with a message and returns early, leaving the previous
    /// layer and band list untouched. Null clears the selection. Only the first band starts
    /// checked: a 3-band raster lists Band1 to Band3 with Band1 checked. If the extent setup fails,
    /// the error is logged and the layer stays selected.
    /// </summary>
    private void setRasterLayer(RasterLayer layer) {
      if (layer != null) {
        if (layer.RasterLevels.FullRasterInfo.Skew != null || layer.UseRpc) {
          MessageBoxEx.Show(ResLibViewerStrings.The_raster_has_a_skew_and_can_t_be_used_in_this_function__Please_rectify_the_raster_by_using_the_export_function_first_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
          return;
        }
      }
      checkedListBox1.Items.Clear();
      rasterLayer = layer;
      if (rasterLayer != null) {
        textBox_SelectedLayer.Text = rasterLayer.NameInTOC;
        for (int i = 0; i < rasterLayer.RasterLevels.FullRasterInfo.BandCount; i++) {
          checkedListBox1.Items.Add(ResLibViewerStrings.Band + (i + 1).ToString(), i == 0);
        }
        try {
          extentControl1.SpatialReference = rasterLayer.SpatialReference;
          if (initialExtent == null) {
            extentControl1.DefaultExtent = rasterLayer.RasterInfo.Extent;
          } else {
            extentControl1.DefaultExtent = initialExtent.To<DEnvelope>(extentControl1.SpatialReference).Extent;
          }
          extentControl1.SetExtent(extentControl1.DefaultExtent);
        }
        catch (Exception e) {
          GlobalLog.LogError(e);
        }
      }
      else
        textBox_SelectedLayer.Text = null;
    }

    private void button_browse_Click(object sender, EventArgs e) {
      string fileName = BrowseHelpers.BrowseSaveVector(main, GuiHelpers.VectorOutputRestoreKey, "Polygons", rasterLayer);
      if (!string.IsNullOrEmpty(fileName))
        textBox_file.Text = fileName;
    }

    private void button_start_Click(object sender, EventArgs e) {
      if (rasterLayer == null) {
        MessageBoxEx.Show(ResLibViewerStrings.Select_layer_first, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }
      if (string.IsNullOrEmpty(textBox_file.Text)) {
        MessageBoxEx.Show(ResLibViewerStrings.No_file_path_specified, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }
      try {
        // The old shapefile is removed before writing. If the delete fails, for example because
        // the file is in use, the run stops here.
        FileHelpers.DeleteShapeFile(textBox_file.Text);
      }
      catch {
        MessageBoxEx.Show(string.Format(ResLibViewerStrings.Can_not_overwrite_0, textBox_file.Text), Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        return;
      }
      Extent extent;
      try {
        // GetExtent returns a nullable; .Value throws when it is null, and that case lands in the
        // same invalid-extent message as parse failures.
        extent = extentControl1.GetExtent().Value;
      } catch {
        MessageBoxEx.Show(ResLibViewerStrings.Invalid_Extent_entered, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }
      // These calls are paired with the finally block, so the early returns inside the try still
      // release the lock and resume drawing.
      main.SuspendDrawing();
      main.EnterLock();
      try {
        if (!Extent.Intersects(in extent, in rasterLayer.RasterLevels.FullRasterInfo.Extent)) {
          MessageBoxEx.Show(ResLibViewerStrings.Specified_extent_does_not_intersect_raster_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
          return;
        }
        IndexExtent pixelExtent = rasterLayer.RasterInfo.getRelevantPixelRange(extent);
        DataRaster t = rasterLayer.RasterLevels.GetFullRaster();
        System.Collections.Generic.List<IBand> bandsToProcess = new System.Collections.Generic.List<IBand>();
        System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
        // List positions match band indices because setRasterLayer adds one item per band in
        // order, so t[i] is the band for item i.
        for (int i = 0; i < checkedListBox1.Items.Count; i++) {
          if (checkedListBox1.GetItemCheckState(i) == CheckState.Checked) {
            bandsToProcess.Add(t[i]);
            names.Add(checkedListBox1.Items[i].ToString());
          }
        }
        if (bandsToProcess.Count == 0) {
          MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
          return;
        }
        string fileName = textBox_file.Text;
        using (ProcessInfo.Create(out var info, Text)) {
          try {
            // The last argument allows multipart polygons unless the checkbox is ticked. Field
            // names come from the item texts, and the first checked band drives the unique-value
            // renderer.
            FeatureLayer layer = FeatureLayer.CreateFromTable(
              PolygonizeRaster.CreateFeatureTable(info, bandsToProcess.ToArray(), pixelExtent,
                                                                   names.ToArray(), fileName, !checkBox_PreventMultiParts.Checked), main, null);
            layer.UniqueRendererFields = names[0];
            layer.RendererType = FeatureRendererType.UniqueValue;
            layer.UpdatePropertyVisibility();
            main.AddLayers(layer);
          }
          catch (Exception ex) {
            // Errors are logged to the progress info and the return skips Close, so the dialog
            // stays open.
            info.LogError(ex);
            return;
          }
        }
        if (main.OtherSettings.CloseToolWindowsOnSuccess) {
          Close();
        }
      }
      catch (OperationCanceledException) {
        // On cancellation the partially written shapefile is deleted.
        FileHelpers.DeleteShapeFile(textBox_file.Text);
      }
      catch (Exception e1) {
        GlobalLog.LogError(e1);
      }
      finally {
        main.ExitLock();
        main.ResumeDrawing();
      }
    }

    private void button_SelectLayer_Click(object sender, EventArgs e) {
      // The classifier limits the tree to raster layers, and the current layer is preselected. If
      // the chosen object is not a RasterLayer, the cast yields null and the selection is cleared.
      RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new RasterLayerClassifier());
      SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, rasterLayer);
      if (f.ShowDialogEx() == DialogResult.OK) {
        setRasterLayer(f.SelectedObject as RasterLayer);
      }
    }

    private void button_cancel_Click(object sender, EventArgs e) {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void button_all_Click(object sender, EventArgs e) {
      for (int i = 0; i < checkedListBox1.Items.Count; i++) {
        checkedListBox1.SetItemChecked(i, true);
      }
    }

    private void button_none_Click(object sender, EventArgs e) {
      for (int i = 0; i < checkedListBox1.Items.Count; i++) {
        checkedListBox1.SetItemChecked(i, false);
      }
    }

    /// <summary>
    /// Flips each item's check state separately.
    /// </summary>
    private void button_inv_Click(object sender, EventArgs e) {
      for (int i = 0; i < checkedListBox1.Items.Count; i++) {
        checkedListBox1.SetItemChecked(i, !checkedListBox1.GetItemChecked(i));
      }
    }
  }
}
