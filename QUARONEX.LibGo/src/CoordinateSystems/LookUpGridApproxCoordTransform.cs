/*
 * Approximates a costly transform by splitting an extent into a cells × cells grid and giving each
 * cell the fast approximation the full transform builds for that cell's corners. Transform finds
 * the cell through the grid's raster geometry and delegates to that cell's approximation. The grid
 * is built once in the constructor and never changes, so the copy methods return this instance.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public partial class LookUpGridApproxCoordTransform : ICoordTransform
    {
        /// <summary>
        /// The check runs before any grid work, so an unsuitable transform fails at once with a
        /// plain Exception.
        /// </summary>
        public static LookUpGridApproxCoordTransform Create(ICoordTransform fullTransform, Extent extent, int cells)
        {
            if (!fullTransform.CanCreateFasterApproxTransform)
                throw new Exception("Can not create faster approx transform");
            LookUpGridApproxCoordTransform tr = new LookUpGridApproxCoordTransform(fullTransform, extent, cells);
            return tr;
        }

        private readonly RasterInformation rasterInformation;
        /// <summary>
        /// Indexed [column][row], with row 0 at the top edge of the extent.
        /// </summary>
        private readonly ICoordTransform[][] coordTransforms;

        /// <summary>
        /// cells x cells grid over extent (row 0 at the top); each cell gets the fast approximation
        /// the full transform gives for the cell's four corners.
        /// </summary>
        private LookUpGridApproxCoordTransform(ICoordTransform fullTransform, Extent extent, int cells)
        {
            SetSpatRef = fullTransform.SetSpatRef;
            TargetSpatRef = fullTransform.TargetSpatRef;
            // Example: an extent from (0,0) to (100,100) with 4 cells gives cells of 25 × 25.
            var cellSize = new DVector2(extent.Width / cells, extent.Height / cells);
            // The raster's pixel type and band settings have no effect here; it is used only to
            // map coordinates to cell indices.
            rasterInformation = new RasterInformation(cells, cells, RasterPixelType.PT_UCHAR, null, 1, extent.Min, cellSize, null);
            coordTransforms = new ICoordTransform[cells][];
            for (int x = 0; x < cells; x++)
            {
                coordTransforms[x] = new ICoordTransform[cells];
                for (int y = 0; y < cells; y++)
                {
                    // Rows count down from extent.Max.Y. In the example above, x=1 and y=0 give a
                    // cell from (25,75) to (50,100).
                    var min = new DVector2(extent.Min.X + x * cellSize.X, extent.Max.Y - (y + 1) * cellSize.Y);
                    var cell = new Extent(min, min + cellSize);
                    // The corner outputs and the mustBeUsed flag are discarded; only the returned
                    // approximation is stored.
                    coordTransforms[x][y] = fullTransform.CreateFastApproxTransform(cell.getCorners(), out _, out _);
                }
            }
        }

        public DVector2 Transform(DVector2 vec)
        {
            rasterInformation.MapToPixel(vec.X, vec.Y, out int x, out int y);
            // The pixel index is clamped, so a point outside the extent uses the nearest edge cell
            // instead of throwing an index error.
            x = MiscHelpers.Clamp(x, 0, rasterInformation.Width - 1);
            y = MiscHelpers.Clamp(y, 0, rasterInformation.Height - 1);
            ICoordTransform tr = coordTransforms[x][y];
            return tr.Transform(vec);
        }

        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = Transform(inVec);
            return true;
        }

        public bool CanCreateFasterApproxTransform => false;

        public bool SetSpatRef { get; }

        public ISpatRef TargetSpatRef { get; }

        /// <summary>
        /// Returns this grid itself with mustBeUsed true, because the grid cannot build a faster
        /// approximation of itself.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = true;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateVersionForOtherThread()
        {
            return this;
        }

        public ICoordTransform CreateMatching(Extent extent, Indices.Index2 size, ISpatRef spatRef)
        {
            return this;
        }

        public void Dispose()
        {
        }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }
    }
}
