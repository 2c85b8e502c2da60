/*
 * Finds a label point by cutting a shape with vertical and horizontal lines through its extent
 * center, taking the middle of the widest span on each, then re-cutting through the wider span's
 * center to refine the other coordinate.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static partial class ComputeLabelPosition
    {
        [UnsafeMultiRef()]
        public static bool TryGetCenterOfWidestCut(List<double> cuts, ref double widestCutSize, ref double widestCutCenter)
        {
            // Fewer than two cuts form no span, so the refs are left untouched and false is
            // returned.
            if (cuts.Count > 1)
            {
                widestCutCenter = 0;
                widestCutSize = double.MinValue;

                cuts.Sort();

                // Cuts pair as (0,1), (2,3) and so on, and an odd last cut is ignored. Example:
                // {5,1,9,7} sorts to {1,5,7,9}, giving spans 4 (center 3) and 2 (center 8), so the
                // result is size 4, center 3.
                for (int i = 1; i < cuts.Count; i += 2)
                {
                    var cutSize = cuts[i] - cuts[i - 1];

                    if (cutSize >= widestCutSize)
                    {
                        widestCutSize = cutSize;
                        widestCutCenter = 0.5 * (cuts[i] + cuts[i - 1]);
                    }
                }

                return true;
            }
            else
                return false;
        }

        public static (DVector2 labelPosition, DVector2 cutSizes) GetLabelPosition(IComputeAxisAlignedLineCuts obj)
        {
            var mid = obj.Extent.Center;

            var cuts = new List<double>(2);

            obj.getCutsAtX(ref cuts, mid.X);

            // These defaults stand if the cut yields no span: size 0 and the extent center.
            double widestCutSize1 = 0;
            double widestCutCenter1 = mid.Y;

            TryGetCenterOfWidestCut(cuts, ref widestCutSize1, ref widestCutCenter1);

            cuts.Clear();

            obj.getCutsAtY(ref cuts, mid.Y);

            double widestCutSize2 = 0;
            double widestCutCenter2 = mid.X;

            TryGetCenterOfWidestCut(cuts, ref widestCutSize2, ref widestCutCenter2);

            cuts.Clear();

            // The wider first-pass span fixes one coordinate, and the other is recomputed on a
            // line through that span's center.
            if (widestCutSize2 >= widestCutSize1)
            {
                obj.getCutsAtX(ref cuts, widestCutCenter2);

                widestCutSize1 = 0;
                widestCutCenter1 = mid.Y;

                TryGetCenterOfWidestCut(cuts, ref widestCutSize1, ref widestCutCenter1);
            }
            else
            {
                obj.getCutsAtY(ref cuts, widestCutCenter1);

                widestCutSize2 = 0;
                widestCutCenter2 = mid.X;

                TryGetCenterOfWidestCut(cuts, ref widestCutSize2, ref widestCutCenter2);
            }

            return (new DVector2(widestCutCenter2, widestCutCenter1), new DVector2(widestCutSize2, widestCutSize1));
        }
    }
}
