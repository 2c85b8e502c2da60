using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibViewer.Layer
{
    /// <summary>
    /// The band statistics of a raster layer's full-resolution raster. The raster is looked up
    /// on each call, so the provider follows the layer when its data is reloaded.
    /// </summary>
    public sealed class RasterLayerStatsProvider : IRasterStatsProvider
    {
        private readonly RasterLayer layer;

        public RasterLayerStatsProvider(RasterLayer layer)
        {
            this.layer = layer;
        }

        public int BandCount => layer.BandCount;

        public IBandStatsProvider GetBandStatsProvider(int band) => new BandStatsProvider(layer.RasterLevels.GetFullRaster()[band], null);
    }
}
