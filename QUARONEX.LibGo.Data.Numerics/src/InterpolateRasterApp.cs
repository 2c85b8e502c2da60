/*
 * Command-line options and per-cell work for interpolating a point layer into a raster, with
 * CheckInput validating the numeric options. Points are held in a grid of InterpolationGroup
 * cells, and each cell covers a block of pixels. InterpolateForGroup takes one cell and gathers
 * neighbour cells quadrant by quadrant until each quadrant has enough points or runs off the grid.
 * It then builds an IDW or thin-plate spline interpolator from all the gathered points and writes
 * the cell's pixels. The caller must build the groups array and the output pixels before calling
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using CommandLine;
using CommandLine.Text;

namespace QUARONEX.LibGo.Data.Numerics
{
    [AllowCancel]
    public partial class InterpolateRasterApp : RasterCreationApp<RasterAppResult>
    {
        [PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput", true)]
        [Option("output", Required = true, HelpText = "The path for the output raster file.")]
        public string OutputRasterPath { get; set; }


        [PathProp(PathType.FileOpen, "<VECTOR>", null, true)]
        [Option("points", Required = true, HelpText = "The path to the point layer.")]
        public EventualFeatures Points { get; set; }

        [Option("column", Required = false, HelpText = "If not specified, Point.Z will be used.")]
        [TableColumn(nameof(Points))]
        public string HeightColumn { get; set; }

        [Option("cellsize", Required = true)]
        public double CellSize { get; set; }

        [Option("extent", Required = false)]
        public AppExtent Extent { get; set; }

        [Option("method", Required = true)]
        public InterpolationMethod InterpolationMethod { get; set; }

        [Option("cleaningtolerance", Required = false, HelpText = "For TPS, points that are within this horizontal distance of another point, will be discarded.")]
        public double CleaningTolerance { get; set; }

        [Option("pixeltype")]
        RasterPixelType RasterPixelType { get; set; } = RasterPixelType.PT_FLOAT;

        [Option("grouppoints", Required = false, HelpText = "The number of points per group. At least the eight neighbor groups will be also used.")]
        public int GroupPointCount { get; set; } = 20;

        [Option("minquadrantpoints", Required = false,
            HelpText = "The number of points per qudrant. Groups will be added until the number of points per quadrant is reached.")]
        public int MinQuadrantPointCount { get; set; } = 20;

        [Option("exponent", Required = false)]
        public double IDWExponent { get; set; } = 2;

        /// <summary>
        /// The base result is kept and returned only when both numeric checks pass. The first
        /// failing check adds one error and returns false at once, so a non-positive CellSize hides
        /// a bad GroupPointCount.
        /// </summary>
        public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
        {
            var columnFound = base.CheckInput(problems, checkRequired);

            if (CellSize <= 0)
            {
                var error = new InvalidInputError($"{nameof(CellSize)} must be larger than 0.");
                problems.Add(error);
                return false;
            }

            if (GroupPointCount <= 0)
            {
                var error = new InvalidInputError("GroupSize must be larger than 0.");
                problems.Add(error);
                return false;
            }

            return columnFound;
        }

        /// <summary>
        /// One grid cell: IndexExtent is the inclusive pixel block it fills, GroupIndex is its grid
        /// position, and points are the samples it feeds to interpolators.
        /// </summary>
        public class InterpolationGroup : IEnumerable<DVector3>
        {
            public readonly IndexExtent IndexExtent;
            public readonly Index2 GroupIndex;
            public int PointCount => points.Count;
            public readonly List<DVector3> points = new List<DVector3>();

            public InterpolationGroup(Index2 groupIndex, IndexExtent indexExtent)
            {
                GroupIndex = groupIndex;
                IndexExtent = indexExtent;
            }

            public void AddPoint(DVector3 point)
            {
                points.Add(point);
            }

            public IEnumerator<DVector3> GetEnumerator() => points.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return points.GetEnumerator();
            }
        }

        /// <summary>
        /// When (i, j) lies inside the grid, this adds the cell to usedGroups, sets added and
        /// returns the cell's point count. Outside the grid it returns 0 and leaves added
        /// unchanged, which is what stops a quadrant's ring growth at the grid edge.
        /// </summary>
        private static int AddGroup(int i, int j,
            InterpolationGroup[,] groups, UniqueList<InterpolationGroup> usedGroups, ref bool added)
        {
            if (i >= 0 && i < groups.GetLength(0) &&
                j >= 0 && j < groups.GetLength(1))
            {
                InterpolationGroup group = groups[i, j];
                usedGroups.Add(group);
                added = true;

                return group.PointCount;
            }

            return 0;
        }

        public void InterpolateForGroup(ProcessInfo processInfo, int i, int j, IBandPixels pixels, InterpolationGroup[,] groups)
        {
            var entry = groups[i, j];
            // The centre cell always takes part, but its points do not count toward any quadrant's
            // minimum.
            var usedGroups = new UniqueList<InterpolationGroup>(9);
            usedGroups.Add(entry);

            foreach (var use_quadrant in new[]
            {
                new Index2(1, 1),
                new Index2(-1, 1),
                new Index2(-1, -1),
                new Index2(1, -1)
            })
            {
                // Quadrants with X*Y <= 0 shift the first loop by one and the others shift the
                // second, so level 1 visits all eight neighbours exactly once: (1,1) takes (i,
                // j+1) and (i+1, j+1); (-1,1) takes (i-1, j+1) and (i-1, j); (-1,-1) takes (i,
                // j-1) and (i-1, j-1); (1,-1) takes (i+1, j-1) and (i+1, j).
                var use_first_0 = use_quadrant.X * use_quadrant.Y <= 0 ? 1 : 0;
                var use_second_0 = 1 - use_first_0;

                bool added = false;
                int level = 0;
                int pointCount = 0;

                // Each level adds this quadrant's share of the next ring; for (1,1) at level 2
                // that is (i, j+2), (i+1, j+2), (i+2, j+1) and (i+2, j+2). Growth stops once the
                // quadrant's count reaches MinQuadrantPointCount, or when a whole level fell
                // outside the grid.
                do
                {
                    added = false;
                    level++;

                    for (int h = 0; h < level; h++)
                    {
                        pointCount += AddGroup(i + use_quadrant.X * (h + use_first_0), j + use_quadrant.Y * level, groups, usedGroups, ref added);
                    }

                    for (int h = 0; h < level; h++)
                    {
                        pointCount += AddGroup(i + use_quadrant.X * level, j + use_quadrant.Y * (h + use_second_0), groups, usedGroups, ref added);
                    }
                }
                while (pointCount < MinQuadrantPointCount & added);
            }

            IInterpolator interpolator;
            // Any method other than IDW falls through to the thin-plate spline. Both interpolators
            // receive the points of all used cells flattened into one array.
            if (InterpolationMethod == InterpolationMethod.IDW)
            {
                interpolator = InvDistInterpolator.Create(usedGroups.SelectMany(p => p).ToArray(), IDWExponent);
            }
            else
            {
                interpolator = ThinPlateSplineHelpers.CreateThinPlateInterpolation(usedGroups.SelectMany(p => p).ToArray());
            }

            var rasterInfo = pixels.Info;
            // Rows run over Y and columns over X of the inclusive extent, and each pixel is
            // evaluated at its map coordinate. The value is written whatever TryGetInterpolated
            // returns.
            for (int i2 = entry.IndexExtent.Start.Y; i2 <= entry.IndexExtent.End.Y; i2++)
            {
                for (int j2 = entry.IndexExtent.Start.X; j2 <= entry.IndexExtent.End.X; j2++)
                {
                    var ccoord = rasterInfo.PixelToMap(j2, i2);
                    double interpolated;
                    interpolator.TryGetInterpolated(ccoord.X, ccoord.Y, out interpolated);
                    pixels.SetDouble(j2, i2, interpolated);
                }

                // Cancellation is checked once per row, so a cancelled run leaves the remaining
                // rows of the block unwritten.
                if (processInfo.Canceled)
                {
                    break;
                }
            }
        }
    }
}
