/*
 * Maps world coordinates onto a uniform grid of cells covering an extent. The constructor widens
 * the extent by Tolerance and derives near-square cells from the requested cell count. It can also
 * add one ring of sentinel cells around the grid. GetIndexX/GetIndexY truncate the offset from
 * Extent.Min divided by the cell size, and nothing clamps the result. The Safe variants intersect
 * the result with the inclusive grid bounds. The generic subclass always adds sentinels and keeps
 * one list slot per cell in row-major order.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Vector
{
    public abstract class BaseSpatialIndex
    {
        public readonly double Tolerance;

        public readonly Extent Extent;

        protected readonly IndexExtent cellsIndexExtent;

        public readonly int CellCountX;

        public readonly int CellCountY;

        public readonly double CellSizeX;

        public readonly double CellSizeY;

        public readonly double CellSizeMax;

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public Index2 GetIndex(in DVector2 pos)
        {
            Index2 index;
            index.X = GetIndexX(pos.X);
            index.Y = GetIndexY(pos.Y);
            return index;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public int GetIndexX(double posX)
        {
            // The cast truncates toward zero. With Min.X=0 and CellSizeX=10, posX=25 gives 2, and
            // posX=-5 also gives 0. Positions further left or right give indices outside
            // 0..CellCountX-1.
            return (int)((posX - this.Extent.Min.X) / CellSizeX);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public int GetIndexY(double posY)
        {
            return (int)((posY - this.Extent.Min.Y) / CellSizeY);
        }

        /// <summary>
        /// The result covers only the cells that lie both in indexExtent and in the grid
        /// 0..CellCount-1.
        /// </summary>
        public IndexExtent GetClampIndexExtent(in IndexExtent indexExtent)
        {
            return IndexExtent.Intersect(indexExtent, cellsIndexExtent);
        }

        public IndexExtent GetIndexExtent(in Extent extent)
        {
            IndexExtent indexExtent;
            // The start and end indices come from the extent corners, so both ends are inclusive
            // cell indices and may lie outside the grid.
            indexExtent.Start = GetIndex(extent.Min);
            indexExtent.End = GetIndex(extent.Max);
            return indexExtent;
        }

        public IndexExtent GetIndexExtentSafe(in Extent extent)
        {
            var indexExtent = GetIndexExtent(extent);
            return GetClampIndexExtent(indexExtent);
        }

        public IndexExtent GetIndexExtentWithTolerance(Extent extent)
        {
            // Widening by Tolerance makes cells reached only within Tolerance of the extent part
            // of the result.
            extent.Expand(Tolerance);
            return GetIndexExtent(extent);
        }

        public IndexExtent GetIndexExtentSafeWithTolerance(Extent extent)
        {
            extent.Expand(Tolerance);
            return GetIndexExtentSafe(extent);
        }

        protected BaseSpatialIndex(Extent extent, int cellCount, double tolerance, bool addSentinels)
        {
            if (extent.isEmpty)
            {
                throw new ArgumentException("extent can't be empty.");
            }
            this.Tolerance = tolerance;
            extent.Expand(Tolerance);
            // Taking sqrt(area / cellCount) gives a square side that yields about cellCount cells,
            // and the side never drops below 5 * Tolerance. For example, a 100 x 50 extent with
            // cellCount 200 gives side 5, so CellCountX is 20 and CellCountY is 10.
            var cellSide = Math.Max(Math.Sqrt(extent.Width * extent.Height / cellCount), 5 * Tolerance);
            this.CellCountX = (int)Math.Ceiling(extent.Width / cellSide);
            this.CellCountY = (int)Math.Ceiling(extent.Height / cellSide);
            // The sizes are recomputed so the rounded-up counts exactly span the extent, which can
            // make cells non-square. For example, a width of 101 with side 5 gives 21 columns of
            // about 4.81 each.
            this.CellSizeX = extent.Width / this.CellCountX;
            this.CellSizeY = extent.Height / this.CellCountY;
            this.CellSizeMax = Math.Max(this.CellSizeX, this.CellSizeY);

            if (addSentinels)
            {
                // The grid gains one extra column and row on each side. Extent is then widened
                // using the cell sizes, so the original area maps to the inner cells.
                this.CellCountX += 2;
                this.CellCountY += 2;
                extent.Expand(CellSizeX, CellSizeY, false);
            }
            this.Extent = extent;
            // These are the inclusive grid bounds that GetClampIndexExtent intersects with.
            this.cellsIndexExtent = new IndexExtent(0, 0, CellCountX - 1, CellCountY - 1);
        }

        /// <summary>
        /// Copies the full grid layout, so a cell index means the same cell in both indices.
        /// </summary>
        protected BaseSpatialIndex(BaseSpatialIndex otherIndex)
        {
            Tolerance = otherIndex.Tolerance;
            CellCountX = otherIndex.CellCountX;
            CellCountY = otherIndex.CellCountY;
            CellSizeX = otherIndex.CellSizeX;
            CellSizeY = otherIndex.CellSizeY;
            CellSizeMax = otherIndex.CellSizeMax;
            Extent = otherIndex.Extent;
            cellsIndexExtent = otherIndex.cellsIndexExtent;
        }
    }

    public abstract class BaseSpatialIndex<T> : BaseSpatialIndex
    {
        /// <summary>
        /// One slot per cell in row-major order. Slots start out null until a subclass fills them.
        /// </summary>
        protected readonly List<T>[] cells;

        public List<T> GetCell(Index2 index2)
        {
            // The row-major slot is Y * CellCountX + X. An X outside the grid silently lands in a
            // neighbouring row, and the result can be null for an unfilled cell.
            return cells[index2.Y * CellCountX + index2.X];
        }

        protected BaseSpatialIndex(Extent extent, int cellCount, double tolerance)
            : base(extent, cellCount, tolerance, true)
        {
            // The base is called with addSentinels true, so the array includes the sentinel
            // border.
            cells = new List<T>[this.CellCountX * this.CellCountY];
        }

        protected BaseSpatialIndex(BaseSpatialIndex otherIndex) : base(otherIndex)
        {
            cells = new List<T>[this.CellCountX * this.CellCountY];
        }
    }
}
