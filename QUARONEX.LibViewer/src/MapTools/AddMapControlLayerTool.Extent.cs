using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public partial class AddMapControlLayerTool
    {
        /// <summary>
        /// Places a map frame of the parent's active (or first) map viewer over the dragged
        /// rectangle, in its own graphics group with the frame's scale bar and text layers, as a new
        /// layout page gets it. Nothing is added when there is no map viewer.
        /// </summary>
        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                var sourceMapControl = main.ParentManager?.GetActiveOrFirstMapControl();
                if (sourceMapControl != null)
                {
                    GraphicsGroupLayer graphicsLayerGroup = new(main, $"{ResLibViewerStrings.Map} {sourceMapControl.MapControlIndex}");
                    MapControlLayer mapControlLayer = new(main, sourceMapControl.MapViewerName, new DEnvelope(extent, null), sourceMapControl.MapControlIndex);
                    graphicsLayerGroup.SubNodes.Insert(0, mapControlLayer);
                    main.AddLayers(graphicsLayerGroup);
                    mapControlLayer.AddScaleBarAndTextLayers(graphicsLayerGroup);
                }
            }
            catch (Exception exp)
            {
                GlobalLog.LogError(exp);
            }

            // The maps refresh even after a failure, to clear the sketch.
            main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground | MapRefresh.Background);
        }
    }
}
