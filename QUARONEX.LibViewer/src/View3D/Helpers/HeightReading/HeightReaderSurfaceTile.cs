/*
 * Serves heights from an unmanaged float buffer laid out in rows of 256 values, with local index
 * (x, y) stored 8 rows and 8 columns in, plus an optional bit mask marking which samples hold
 * data. The pointer is only read and never freed here, so its memory must outlive the reader.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.View3D.Mathematics;
using System.Collections;
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.HeightReading
{
    public sealed unsafe class HeightReaderSurfaceTile : HeightReaderSurface
    {
        private readonly float* rData;
        private readonly BitArray dataMask;

        public HeightReaderSurfaceTile(RasterInformation rasterInfo, IndexExtent indexExtent, float* _rData, BitArray dataMask, float zMin, float zMax)
            : base(rasterInfo, indexExtent, zMin, zMax)
        {
            this.rData = _rData;
            this.dataMask = dataMask;
        }

        #region Override

        public override bool getPixelHeight(int x, int y, out float height)
        {
            // Example: (0, 0) reads element 2056 and (1, 2) reads element 2569. The height is read
            // before the mask test, so it is set even when false is returned.
            height = this.rData[x + 8 + 256 * (y + 8)];
            // The mask is indexed row-major with width mWidth, unlike the buffer; a null mask
            // makes every sample valid.
            if (this.dataMask == null || this.dataMask[x + y * this.mWidth] == true)
                return true;
            return false;
        }

        #endregion

        #region Public Functions

        public System.Numerics.Vector3 getPixelVector(int i)
        {
            // The linear index is split into rows of 241; for example, i = 250 gives x = 9 and y =
            // 1. The height is returned without consulting the mask.
            var x = i % 241;
            var y = i / 241;

            return new System.Numerics.Vector3(x, y, this.rData[x + 8 + 256 * (y + 8)]);
        }

        #endregion
    }
}
