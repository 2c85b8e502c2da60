/*
 * Holds one downloaded quicklook (its file name, raw image bytes and georeference) and prepares
 * rectified copies of it. The legacy CreateRectifiedImage overload only forwards to the
 * ProcessInfo overload with a no-dialog process info. EnsureTransparency works on a four-band
 * raster. It first writes the alpha band from the cut polygon or the full extent, then clears
 * alpha for pixels whose colour matches the background value.
 */
using System;
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.SatelliteSceneSearch
{
    /// <summary>
    /// Quicklook image result.
    /// </summary>
    public partial class QuickLookImage
    {
        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; internal set; }

        /// <summary>
        /// Gets the image content.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public byte[] Image { get; internal set; }

        /// <summary>
        /// Gets the geo reference information.
        /// </summary>
        /// <value>
        /// The geo reference information.
        /// </value>
        public GeoRefInfo GeoRefInfo { get; internal set; }

        /// <summary>
        /// Creates the rectified image.
        /// </summary>
        /// <param name="targetSpatRef">The target spat reference.</param>
        /// <param name="cutPolygon"></param>
        /// <param name="backGround"></param>
        /// <param name="backBroundTolerance"></param>
        /// <param name="cutWithPolygon"></param>
        /// <param name="setBackground"></param>
        /// <param name="maxSize"></param>
        /// <returns></returns>
        [Obsolete("Use overload with ProcessInfo. Will be removed.")]
        public (byte[] Image, RasterInformation RasterInformation) CreateRectifiedImage(
            ISpatRef targetSpatRef,
            DMultiPolygon cutPolygon = null,
            int? backGround = null,
            int backBroundTolerance = 0,
            bool cutWithPolygon = true,
            bool setBackground = true,
            int maxSize = 5000
        )
        {
            // Arguments are passed through in the same order, so the default maxSize of 5000 and
            // the polygon and background switches behave as in the newer overload.
            return CreateRectifiedImage(ProcessInfo.NoDialog, targetSpatRef, cutPolygon, backGround, backBroundTolerance, cutWithPolygon, setBackground, maxSize);
        }

        /// <summary>
        /// Band index 3 is written as alpha, so the raster needs at least four bands; bands 0 to 2
        /// are the ones compared with the background value.
        /// </summary>
        private static void EnsureTransparency(DataRaster newRaster, bool cutWithPolygon = true, bool setBackground = true, DMultiPolygon cutPolygon = null, int? backGround = null, int backGroundTolerance = 0)
        {
            using (var pixels = newRaster.GetPixels())
            {
                // The polygon is reprojected to the raster's spatial reference before cutting.
                // Without a polygon, or with cutting switched off, every pixel gets alpha 255, so
                // nothing is hidden before the background pass.
                if (cutPolygon != null && cutWithPolygon)
                    pixels[3].CutWithPolygon(cutPolygon.To<DMultiPolygon>(newRaster.SpatRef), true, 255);
                else
                {
                    var tmp = newRaster.getFullIndexExtent();
                    pixels[3].SetRangeDoubleUnsafe(ref tmp, 255);
                }

                // A null or negative background skips this pass. A pixel becomes transparent only
                // when all three colour bands lie within the tolerance. With background 0 and
                // tolerance 10, the pixel (5, 3, 8) gets alpha 0, while (5, 12, 0) keeps its alpha
                // because 12 exceeds 10.
                if (setBackground && backGround.HasValue && backGround.Value > -1)
                {
                    for (int y = 0; y < newRaster.Height; y++)
                    {
                        for (int x = 0; x < newRaster.Width; x++)
                        {
                            bool isBackGround = true;
                            for (int iBand = 0; iBand < 3; iBand++)
                            {
                                var d = Math.Abs(pixels[iBand].GetDouble(x, y) - backGround.Value);
                                if (d > backGroundTolerance)
                                {
                                    isBackGround = false;
                                    break;
                                }
                            }
                            if (isBackGround)
                                pixels[3].SetDouble(x, y, 0);
                        }
                    }
                }
            }
        }
    }
}
