/*
 * Places an image on the map over a dragged rectangle. When the base extent tool reports a
 * finished extent, the user picks an image file. A graphics image layer named after that file is
 * then stretched over the extent in the viewer's spatial reference. A single click does nothing,
 * and Delete removes the selected layers.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Places image
    /// </summary>
    public class GraphicsImageTool : BaseExtentTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsImageTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddImage, ResLibViewerImages.ImageAdd, arrangeable, _button, _menuItem, true,
                  5, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology,
                  false, false, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                // The file filter comes from the default image loader. The folder starts at the
                // configured data directory.
                string filename = GuiHelpers.BrowseFile(ImageLoader.Default.SupportedFormatsFilter, 1, main.OtherSettings.DefaultDataDirectory, "Images");

                // A null file name leaves the map unchanged; any failure while building or adding
                // the layer is logged, not thrown.
                if (filename != null)
                {
                    {
                        // The layer takes the file name without its folder, e.g. C:\data\ortho.tif
                        // gives ortho.tif.
                        var layer = new GraphicsImageLayer(main, Path.GetFileName(filename), new DEnvelope(extent, main.SpatialReference), filename);
                        main.AddGraphicsLayers(layer);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Left empty: a click without a drag adds no image.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and removes the selected layers instead of reaching the
                // base tool.
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }
}
