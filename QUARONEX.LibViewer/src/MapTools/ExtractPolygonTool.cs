/*
 * Runs polygon extraction through a separate form while the tool is active. Activation remembers
 * the edited feature layer and then opens a new ExtractPolygonForm on top of the main form. Each
 * mouse-up on the map passes the clicked map position to that form. Closing the form deactivates
 * the tool, and deactivating the tool closes the form. One StoredPolygonExtractionSettings
 * instance lives as long as the tool and goes to every form it opens, so whatever a form stores
 * there is available to the next one.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Besides its three fields, it can hold one object per Type as dictionary entries.
    /// </summary>
    public class StoredPolygonExtractionSettings : Dictionary<Type, object>
    {
        public RasterLayer RasterLayer;
        public bool UseFullRasterResolution;
        public Type ExtractorType;
    }

    public class ExtractPolygonTool : BaseTool
    {
        private FeatureLayer layer;
        private ExtractPolygonForm form;
        private readonly StoredPolygonExtractionSettings storedSettings = new StoredPolygonExtractionSettings();

        public ExtractPolygonTool(MapViewerManager _main, 
          bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
          : base(_main, ResLibViewerStrings.Raster_Seed_Grow_Tool, ResLibViewerImages.Extract_Polygon,
          arrangeable, _button, _menuItem, false, "SeedGrowTool")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }


        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseUp(mapControl, e);

            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

            // Nothing happens while no form is open.
            this.form?.StartExtractionAt(mapControl, pos);
        }

        protected override void ActivateInternal()
        {
            this.layer = this.main.EditedFeatureLayer;

            base.ActivateInternal();

            this.form = new ExtractPolygonForm(this.main, this.storedSettings);
            this.form.FormClosed += this.form_Closed;
            GuiHelpers.ShowOnTopOf(this.form, this.main.Form);
        }

        private void form_Closed(object sender, FormClosedEventArgs e)
        {
            if (this.form != null)
            {
                // Unhooking and dropping the form stops mouse-ups from reaching a closed form and
                // makes the next activation build a new one.
                this.form.FormClosed -= this.form_Closed;
                this.form = null;
            }

            this.Deactivate();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            this.form?.Close();
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // A single FeatureLayer might have been selected, but we use the layer selected in EditTools, the target of the splits
            if (e.KeyCode == Keys.Delete && this.layer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;

                if (this.layer.AllowDeleteFeatures)
                {
                    this.layer.AskAndDeleteFeatures(this.layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // The layer is fixed at activation, so the tool switches itself off once that layer
            // stops editing or another layer becomes the edited one.
            if ((this.layer == null) || !this.layer.Editing ||
              this.main.EditedFeatureLayer != this.layer)
            {
                this.Deactivate();
            }

            // Enabled only for an editing, non-Z-aware layer that allows new features and is
            // either a polygon layer or a work layer.
            enabled = enabled && (this.main.EditedFeatureLayer != null) &&
              this.main.EditedFeatureLayer.Editing &&
              this.main.EditedFeatureLayer.AllowCreateFeatures && !this.main.EditedFeatureLayer.ZAware &&
              (this.main.EditedFeatureLayer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polygon || this.main.EditedFeatureLayer.IsWorkLayer);
        }
    }
}
