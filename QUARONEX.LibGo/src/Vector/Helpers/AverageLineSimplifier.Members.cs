using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class AverageLineSimplifier
    {
        /// <summary>
        /// Keeps the first and last point; each run of inner points that lie within the tolerance of the run's first
        /// point becomes one point, their mean (heights averaged alike).
        /// </summary>
        public void Simplify(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
                                bool isRing, CoordinatePrecision precision,
                                out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
        {
            SimplifyRuns(points, pointHeights, distanceTolerance, precision, false, out newPoints, out newHeights);
        }

        /// <summary>
        /// nearest: a run becomes the run's point nearest to its mean instead of the mean. Unchanged input is returned
        /// as it is; a result of two duplicate points as default arrays (as DouglasPeuckerLineSimplifier does).
        /// </summary>
        internal static void SimplifyRuns(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, double distanceTolerance,
                                CoordinatePrecision precision, bool nearest,
                                out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
        {
            bool hasHeights = pointHeights.IsNotDefault();
            var pnts = new List<DVector2>(points.Length);
            var hghts = new List<double>(points.Length);
            for (int i = 0; i < points.Length; )
            {
                int end = i + 1;
                if (i > 0)
                {
                    while (end < points.Length - 1 && (points[end] - points[i]).Length() <= distanceTolerance)
                        end++;
                }
                DVector2 mean = DVector2.Zero;
                double meanHeight = 0;
                for (int k = i; k < end; k++)
                {
                    mean += points[k];
                    meanHeight += hasHeights ? pointHeights[k] : 0;
                }
                mean = mean * (1.0 / (end - i));
                meanHeight /= end - i;
                if (nearest)
                {
                    int best = i;
                    for (int k = i + 1; k < end; k++)
                    {
                        if ((points[k] - mean).LengthSq() < (points[best] - mean).LengthSq())
                            best = k;
                    }
                    mean = points[best];
                    meanHeight = hasHeights ? pointHeights[best] : 0;
                }
                pnts.Add(mean);
                hghts.Add(meanHeight);
                i = end;
            }
            if (pnts.Count == points.Length)
            {
                newPoints = points;
                newHeights = pointHeights;
            }
            else if (pnts.Count == 2 && precision.PointsDuplicate(pnts[0], pnts[1]))
            {
                newPoints = default(ImmutableArray<DVector2>);
                newHeights = default(ImmutableArray<double>);
            }
            else
            {
                newPoints = pnts.ToImmutableArray();
                newHeights = hasHeights ? hghts.ToImmutableArray() : default(ImmutableArray<double>);
            }
        }
    }
}
