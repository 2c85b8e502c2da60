/*
 * Serves heights from a raster band. Local window indices are shifted by the window offset, and
 * the band's no-data value marks a missing sample. The pixel buffer obtained from the band is
 * released on Dispose.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.View3D.Helpers.HeightReading
{
    public sealed class HeightReaderSurfaceDrawable : HeightReaderSurface
    {
        private readonly IBandPixels rData;
        private readonly float noDataVal;

        public HeightReaderSurfaceDrawable(IBand _rData, IndexExtent indexExtent, float zMin, float zMax)
            : base(_rData.Info, indexExtent, zMin, zMax)
        {
            this.rData = _rData.GetPixels();
            // Without a declared no-data value, only samples equal to float.MinValue are treated
            // as missing.
            this.noDataVal = float.MinValue;
            if (this.rData.Info.HasNoDataVal)
            {
                noDataVal = (float)this.rData.Info.DoubleNoDataValue;
            }
        }

        public override bool getPixelHeight(int x, int y, out float height)
        {
            // x and y are relative to the window, so the window offset is added before reading the
            // band.
            height = this.rData.GetFloat(x + this.offsetX, y + this.offsetY);
            // Exact float equality is used; a NaN no-data value matches NaN samples.
            return !(height == noDataVal || (float.IsNaN(noDataVal) && float.IsNaN(height)));
        }

        public override void Dispose()
        {
            base.Dispose();
            this.rData.Dispose();
        }
    }
}
