/*
 * Describes the geometry of a sector raster, either as an extent with a cell size or as four
 * corners for an untransformed correlation, and serves as an equality and hashing key.
 */
using System;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelSectorRasterInfo : IEquatable<CorrelSectorRasterInfo>
    {
        public DVector2[] corners;
        public Extent  extent;
        public int width;
        public int height;
        public bool untransformedCorrelation;
        public double cellsize;
        public bool adapt1ACellsize;

        /// <summary>
        /// Extent-based description. Corners stays null, and GetHashCode relies on that to fall
        /// back to the extent.
        /// </summary>
        public CorrelSectorRasterInfo(Extent extent, // this, can be used if slave is not allowed to be transformed 
                                      int width, int height, bool untransformedCorrelation, double cellsize)
        {
            this.extent  = extent;
            this.width   = width;
            this.height  = height;
            this.untransformedCorrelation = untransformedCorrelation;
            this.cellsize = cellsize;
            this.adapt1ACellsize = false ;
        }

        /// <summary>
        /// Corner-based description. It always marks the correlation as untransformed and sets
        /// adapt1ACellsize, while extent and cellsize keep their default values.
        /// </summary>
        public CorrelSectorRasterInfo(DVector2[] corners, int width, int height)
        {
            this.corners = corners;
            this.width   = width;
            this.height  = height;
            untransformedCorrelation = true;
            this.adapt1ACellsize = true;    // for horizon, adapt co corr cellsize, or for optical 2K
        }

        /// <summary>
        /// Inequality negates the == operator, which both Equals overloads also delegate to, so all
        /// comparisons agree.
        /// </summary>
        public static bool operator != (CorrelSectorRasterInfo left, CorrelSectorRasterInfo right)
        {
            return !(left == right);
        }
        
        public override bool Equals(object obj)
        {
            var xRaster = obj as CorrelSectorRasterInfo;  // same as with rasterpool as key, CorrelSectorRasterInfo is limited chosen as key !!!!
            return xRaster is not null && this == xRaster;
        }

        public bool Equals(CorrelSectorRasterInfo other)
        {
            return this == other;
        }
        
        public override int GetHashCode()
        {
            // Hashes only the first corner, or the extent's Min when there are no corners. Infos
            // that compare equal must share that value, and corners must hold at least one element
            // when set.
            return corners != null ? corners[0].GetHashCode() : extent.Min.GetHashCode();
        }
    } //  CorrelSectorRasterInfo




}
