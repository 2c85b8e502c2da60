/*
 * Collects a single-band raster, a multi-band color raster, one intensity weight per color band
 * and an output path, then runs a pan-sharpening app and adds the written raster as a new layer.
 * The constructor preselects layers from the viewer; SetColorRaster rebuilds the property bag
 * shown in the grid, and button_start_Click reads the weights back from that bag under the same
 * band keys. The start handler checks the inputs, the spatial reference and the overlap before it
 * does any work, and it runs the job inside the viewer's lock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Numerics.PanSharpening;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Forms
{
  public partial class PanSharpeningForm : Form, IProperties
  {
    private readonly MapViewerManager main;
    private RasterLayer rasterLayer;
    private RasterLayer colorRasterLayer;

    private PropBag propBag;

    public PanSharpeningForm(MapViewerManager main)
    {
      this.InitializeComponent();
      GuiHelpers.FixDpiScalingIssues(this);
      this.main = main;
      // The null checks keep the first single-band layer and the first multi-band layer found, so
      // later layers never replace them.
      foreach (var layer in main.RasterLayers) {
        if (this.rasterLayer == null && layer.BandCount == 1)
          this.SetRaster(layer);
        if (this.colorRasterLayer == null && layer.BandCount > 1)
          this.SetColorRaster(layer);
      }
      HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    private void button_start_Click(object sender, EventArgs e)
    {
      // propBag needs no check of its own, since a non-null color layer always comes through
      // SetColorRaster, which builds the bag.
      if (this.rasterLayer == null || this.colorRasterLayer == null || string.IsNullOrEmpty(this.textBox_output.Text)) {
        MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
        return;
      }

      if (!SpatRefHelpers.IsEqual(this.rasterLayer.SpatialReference, this.colorRasterLayer.SpatialReference)) {
        MessageBoxEx.Show(ResLibViewerStrings.Both_rasters_must_have_the_same_spatial_reference_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }

      if (!Extent.Intersects(in this.rasterLayer.RasterInfo.Extent, in this.colorRasterLayer.RasterInfo.Extent)) {
        MessageBoxEx.Show(ResLibViewerStrings.No_overlaps_found_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
        return;
      }

      var path = this.textBox_output.Text;
      this.main.EnterLock();
      try {
        // Each key "Band"+(i+1) must match the one SetColorRaster created; the value is stored
        // boxed as a double, so it is unboxed as a double before it is narrowed to float.
        var nBands = this.colorRasterLayer.RasterLevels.FullRasterInfo.BandCount;
        var weights = new List<float>(nBands);
        for (var i = 0; i < nBands; i++) {
          var bandID = ResLibViewerStrings.Band + (i + 1);
          weights.Add((float)(double)this.propBag.PropSpecs[bandID].Value);
        }
        // Both full-resolution inputs are disposed when the outer try block ends, after the app
        // has finished with them.
        using var raster1 = new EventualRaster(this.colorRasterLayer.RasterLevels.GetFullRasterOffer());
        using var raster2 = new EventualRaster(this.rasterLayer.RasterLevels.GetFullRasterOffer());
        var app = new PanSharpeningApp {
          Options = new BtPanSharpeningOptions {
            AutoIntensityWeights = false,
            IntensityWeights = weights,
            UpScalingMode = UpScalingMode.Cubic,
            OutputFloat = false,
            DownScalingMode = DownScalingMode.Off,
            Equalize = false
          },
          InputMs = raster1,
          InputPan = raster2,
          Output = path
        };
        try {
          // The app's return value is disposed at once; the result is reopened from the file at
          // path, so the file must exist once Run returns.
          this.main.Run(this.Text, processInfo => {
            app.Run(processInfo).Dispose();
            return true;
          });
          var pSharpenedLayer = RasterLayer.CreateRasterLayer(path, main);
          this.main.AddLayers(pSharpenedLayer);
          if (this.main.OtherSettings.CloseToolWindowsOnSuccess)
            this.Close();
        }
        finally {
          // Disposes the app even when Run throws, before the outer handlers log the error or
          // ignore a cancellation.
          app?.Dispose();
        }
      }
      catch (OperationCanceledException) { }
      catch (Exception err) {
        GlobalLog.LogError(err);
      }
      finally {
        // Always pairs the EnterLock above, including after a cancellation or a logged error.
        this.main.ExitLock();
      }
    }

    private void button_SelectRaster_Click(object sender, EventArgs e)
    {
      // Only single-band rasters are offered, with the current layer preselected; a non-raster
      // selection becomes null through the as cast and clears the choice.
      var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new SingleBandRasterClassifier());
      var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.rasterLayer);
      if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
        this.SetRaster(frm.SelectedObject as RasterLayer);
    }

    private void SetRaster(RasterLayer rasterLayer)
    {
      this.rasterLayer = rasterLayer;
      // Clearing first leaves the box empty when the layer is null.
      this.textBox_Raster.Text = null;
      if (this.rasterLayer != null)
        this.textBox_Raster.Text = this.rasterLayer.NameInTOC;
    }

    private void button_BbrowseOutput_Click(object sender, EventArgs e)
    {
      // A cancelled dialog returns an empty path, so the previous output path is kept.
      var rasterPath = BrowseHelpers.BrowseSaveRaster(this.main, GuiHelpers.RasterOutputRestoreKey, "PanSharpened", this.colorRasterLayer);
      if (!string.IsNullOrEmpty(rasterPath))
        this.textBox_output.Text = rasterPath;
    }

    private void button_cancel_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    private void button_selectColorRaster_Click(object sender, EventArgs e)
    {
      var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(this.main.LayerGroup, new RasterLayerClassifier(null));
      var frm = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, this.colorRasterLayer);
      if (GuiHelpers.ShowDialogEx(frm) == DialogResult.OK)
        this.SetColorRaster(frm.SelectedObject as RasterLayer);
    }

    private void SetColorRaster(RasterLayer rasterLayer)
    {
      this.colorRasterLayer = rasterLayer;
      this.textBox_ColorRaster.Text = null;
      if (this.colorRasterLayer != null) {
        this.textBox_ColorRaster.Text = this.colorRasterLayer.NameInTOC;

        // A fresh bag drops any weights entered for a previously chosen color raster.
        this.propBag = new PropBag();
        var bandCount = this.colorRasterLayer.RasterLevels.FullRasterInfo.BandCount;
        for (var i = 0; i < bandCount; i++) {
          // A band gets 0.333 when any of BandMapping[0..2] points at it, and 0 otherwise; for
          // example, a 4-band raster mapped {2,1,0} gets weights 0.333, 0.333, 0.333 and 0 for
          // bands 1 to 4.
          var val = 0d;
          for (var j = 0; j < 3; j++)
            if (this.colorRasterLayer.BandMapping[j] == i) {
              val = 0.333;
            }
          var bandID = ResLibViewerStrings.Band + (i + 1);
          this.propBag.addProperty(this, bandID, null, null, typeof(double), val, false, false, null);
          this.propertyGrid1.SelectedObject = this.propBag;
          this.Refresh();
        }
      }
    }

    #region IProperties
    /// <summary>
    /// Edits stay in the bag untouched until the start handler reads them.
    /// </summary>
    public void PropValueEdited(PropBag.APropSpec propSpec) { }

    public void PropValueEditing(PropBag.APropSpec propSpec) { }
    #endregion
  }
}
