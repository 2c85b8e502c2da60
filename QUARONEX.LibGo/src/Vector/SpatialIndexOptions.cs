/*
 * Bundles the settings for building a spatial index: shape-usage flags and thresholds, a minimum
 * item count, and three ways to size the grid. GetDesiredCellCount turns an item count into a cell
 * count from these. Three presets cover the common cases.
 */
using System;

namespace QUARONEX.LibGo.Vector
{
    public readonly struct SpatialIndexOptions
    {
        public readonly bool AllowShapeUsage;
        public readonly double PolygonAreaThreshold;
        public readonly double LineLengthThreshold;
        public readonly double PointCountThreshold;
        public readonly int MinimumItemCount;
        public readonly int CellCountFactor;
        public readonly int CellCount;
        public readonly int MaximumCellCount;

        public SpatialIndexOptions(bool allowShapeUsage, double polygonAreaThreshold, double lineLengthThreshold, double pointCountThreshold,
            int minimumItemCount, int cellCountFactor, int cellCount, int maximumCellCount)
        {
            this.AllowShapeUsage = allowShapeUsage;
            this.PolygonAreaThreshold = polygonAreaThreshold;
            this.LineLengthThreshold = lineLengthThreshold;
            this.PointCountThreshold = pointCountThreshold;
            this.MinimumItemCount = minimumItemCount;
            this.CellCountFactor = cellCountFactor;
            this.CellCount = cellCount;
            this.MaximumCellCount = maximumCellCount;
        }


        /// <summary>
        /// A positive CellCountFactor wins and gives itemCount * factor. Otherwise a positive
        /// CellCount is used as is, and otherwise itemCount itself. The result is capped at
        /// MaximumCellCount, so Default with 100 items gives 400.
        /// </summary>
        public int GetDesiredCellCount(int itemCount)
        {
            if (itemCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(itemCount), "Item count must be greater than zero.");
            }
            var result = itemCount;
            if (CellCountFactor > 0)
            {
                result = itemCount * CellCountFactor;
            }
            else if (CellCount > 0)
            {
                result = CellCount;
            }
            result = Math.Min(MaximumCellCount, result);
            return result;
        }

        /// <summary>
        /// Default and NoShapeUsage differ only in the shape settings. Disabled also raises
        /// MinimumItemCount to int.MaxValue.
        /// </summary>
        public static readonly SpatialIndexOptions Default = new SpatialIndexOptions(true, 0.6, 0.3, 0.5, 20, 4, -1, 1024 * 1024);
        public static readonly SpatialIndexOptions NoShapeUsage = new SpatialIndexOptions(false, 0, 0, 0, 20, 4, -1, 1024 * 1024);
        public static readonly SpatialIndexOptions Disabled = new SpatialIndexOptions(false, 0, 0, 0, int.MaxValue, 4, -1, 1024 * 1024);
    }
}
