/*
 * Lets the user drag an extent on the map and stores it as a new area-of-interest graphics layer
 * with the default polygon symbology, in the main spatial reference. Clicks that give no extent do
 * nothing. Delete goes to the layer selection's RemoveSelected instead of the base tool.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class GraphicsAoiRectangleTool : BaseExtentTool
    {
        public GraphicsAoiRectangleTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddAOI, ResLibViewerImages.GraphicsAOITool,
                arrangeable, _button, _menuItem, true, 5,
                SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology,
                null, false, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }


        #region BaseExtentTool methods

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                string defaultName = ResLibViewerStrings.AOI;
                // The suggested name may come back empty, and then no layer is created.
                defaultName = main.SuggestLayerName(defaultName, true);
                if (!string.IsNullOrEmpty(defaultName))
                {
                    // The extent is wrapped as an envelope in the main spatial reference.
                    var newLayer = new AoiLayer(main, defaultName, new DEnvelope(extent, main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create());
                    main.AddGraphicsLayers(newLayer);
                }
            }
            catch (Exception ex)
            {
                // Failures while building or adding the layer are logged rather than thrown to the
                // map control.
                GlobalLog.LogError(ex);
            }
        }


        /// <summary>
        /// A plain click without a dragged extent creates nothing.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY) { }


        #endregion BaseExtentTool methods

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                // Delete is consumed here and never reaches the base tool.
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

    }
}
