using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// Index, offset and useful functions for a pixel in a <see cref="RasterCalculator"/> process.
    /// </summary>
    public sealed class PixelIndex : RasterInformation
    {
        /// <summary>
        /// <see cref="ProcessInfo"/> from the <see cref="RasterCalculator"/>.
        /// </summary>
        public readonly ProcessInfo ProcessInfo;

        /// <summary>
        /// Pyramids level of the output raster.
        /// </summary>
        public readonly int Level;

        #region Pixelpositions

        /// <summary>
        /// Current column in output raster, is edited for the neighbourhood process.<br/>
        /// This leads to invalid pixel-offsets in <see cref="RasterCalculatorInput"/> but in other combination to other results.
        /// </summary>
        public int X;

        /// <summary>
        /// Current row in output raster, is edited for the neighbourhood process.<br/>
        /// This leads to invalid pixel-offsets in <see cref="RasterCalculatorInput"/> but in other combination to other results.
        /// </summary>
        public int Y;

        #endregion

        #region Index Offsets

        /// <summary>
        /// Real X-Coordinate of the current pixel.
        /// </summary>
        public double MapX => PixelToMapX(X);
        /// <summary>
        /// Real Y-Coordinate of the current pixel.
        /// </summary>
        public double MapY => PixelToMapY(Y);

        /// <summary>
        /// True, if the source-raster is projected with earth/global mercator or similar.
        /// </summary>
        public readonly bool IsGeographic;

        #endregion

        #region Offsets For Normalation

        /// <summary>
        /// Value to normalate slope, aspect and curvature-calculation.<br/>
        /// -8 * swcx * swcy
        /// </summary>
        public readonly double NZ;
        public readonly double NCX;
        public readonly double NCY;


        #endregion

        /// <summary>
        /// Creates <see cref="PixelIndex"/> with the output informations.
        /// </summary>
        public PixelIndex(RasterInformation info, ProcessInfo processInfo, int level = 0) : base(info)
        {
            this.Level = level;
            // A null spatial reference counts as not geographic, so cell sizes stay in map units.
            IsGeographic = info.SpatRef != null && info.SpatRef.IsGeographic();
            // Start from the cell size in map units, used as the X and Y step for slope and
            // curvature.
            NCX = info.CellSize.X;
            NCY = info.CellSize.Y;
            // This first NZ is replaced below once the geographic scaling is known.
            NZ = -8 * info.CellSize.X * info.CellSize.Y;

            if (IsGeographic)
            {
                // Degrees are scaled to metres at the extent's centre latitude, so one scale is
                // used for the whole raster.
                DVector2 gdmScale = SpatRefHelpers.GetMeterDegreeScale(info.Extent.Center.Y);
                NCX *= gdmScale.X;
                NCY *= gdmScale.Y;
            }

            // Example: cells of 10 by 10 give NZ = -8 * 10 * 10 = -800.
            NZ = -8 * NCX * NCY;

            ProcessInfo = processInfo;
        }
    }
}
