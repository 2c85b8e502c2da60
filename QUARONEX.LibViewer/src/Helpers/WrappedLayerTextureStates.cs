/*
 * Wraps another check state provider and excludes raster layers that carry RpcParameters: such
 * layers report as neither checked nor fully checked, whatever the wrapped provider says. Other
 * layers, and all expansion queries, pass through unchanged.
 */
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.Helpers
{
    public class WrappedLayerTextureStates : ILayerCheckStateProvider
    {
        private readonly ILayerCheckStateProvider originalStates;

        public WrappedLayerTextureStates(ILayerCheckStateProvider originalStates)
        {
            this.originalStates = originalStates;
        }

        public bool IsChecked(BaseLayer layer)
        {
            bool result = originalStates.IsChecked(layer);
            if (result)
            {
                var rasterLayer = layer as RasterLayer;

                // A non-raster layer, or a raster without RpcParameters, keeps the wrapped true.
                // For example, a checked RasterLayer whose RasterInfo has RpcParameters gives
                // false.
                return (rasterLayer == null) || (rasterLayer.RasterInfo.RpcParameters == null);
            }

            return false;
        }

        public bool IsFullyChecked(BaseLayer layer)
        {
            bool result = originalStates.IsFullyChecked(layer);
            if (result)
            {
                var rasterLayer = layer as RasterLayer;

                return (rasterLayer == null) || (rasterLayer.RasterInfo.RpcParameters == null);
            }

            return false;
        }

        public bool IsExpanded(BaseLayer layer)
        {
            return originalStates.IsExpanded(layer);
        }
    }
}
