/*
 * Places a legend layer over a dragged extent. When the extent is finished, the layers to list
 * come from LegendLayer.SelectLayers, a unique name is suggested, and a LegendLayer covering that
 * extent is added to the viewer. Single clicks do nothing, and Delete acts on the layer selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class AddLegendLayerTool : BaseExtentTool
    {
        public AddLegendLayerTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions) :
            base(_main, ResLibViewerStrings.AddLegend, ResLibViewerImages.legend_add, arrangeable, _button, _menuItem, true, 5,
                 SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology, null, false, requiredExtensions: requiredExtensions)
        {
        }

        /// <summary>
        /// A null layer list or an empty suggested name stops without adding a layer; exceptions
        /// are logged, and the maps are refreshed in every case.
        /// </summary>
        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                List<BaseLayer> layers = LegendLayer.SelectLayers(main.ParentManager);
                if (layers != null)
                {
                    string name = ResLibViewerStrings.Legend;
                    name = main.SuggestLayerName(name);
                    if (!string.IsNullOrEmpty(name))
                    {
                        LegendLayer l = new LegendLayer(main, name, new DEnvelope(extent, null), layers);
                        main.AddLayers(l);
                    }
                }
            }
            catch (Exception exp)
            {
                GlobalLog.LogError(exp);
            }

            main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground | MapRefresh.Background);
        }

        /// <summary>
        /// Empty on purpose: only a finished extent adds a legend.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete is consumed here and removes selected layers through main.LayerSelection, not
            // selected features.
            if (e.KeyCode == Keys.Delete)
            {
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
