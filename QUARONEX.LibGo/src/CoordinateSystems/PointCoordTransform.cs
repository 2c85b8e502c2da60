/*
 * Fits polynomial transforms to matching point pairs and pairs them into forward and backward
 * directions. PointCoordTransformInfo keeps the point lists and builds both directions on first
 * use through CreateForwardAndBackward. That method fits the preferred direction with Create, then
 * takes the reverse from the fit, from CreateReversed, or from an IterativeCoordTransform around
 * an approximate reverse. GetTransformParameters sets up one linear system per output axis from
 * the monomials in PolynomialExponents, and SolveLinearEquation solves each one in place by
 * Gaussian elimination.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems {
    public class PointCoordTransformInfo
    {
        public readonly DVector2[] FromPoints;
        public readonly DVector2[] ToPoints;
        public readonly bool PreferForward;
        public readonly PointCoordTansformType PointCoordTansformType;

        /// <summary>
        /// Both are filled together by the first call to CreateForwardTransform or
        /// CreateBackwardTransform. A null fwTransform marks that nothing has been built yet.
        /// </summary>
        private ICoordTransform fwTransform;
        private ICoordTransform bwTransform;

        public ISpatRef SpatRef { get; }

        public PointCoordTransformInfo(DVector2[] fromPoints, DVector2[] toPoints, bool preferForward, ISpatRef spatRef, PointCoordTansformType pointCoordTansformType = PointCoordTansformType.Automatic)
        {
            FromPoints = fromPoints;
            ToPoints = toPoints;
            PreferForward = preferForward;
            SpatRef = spatRef;
            PointCoordTansformType = pointCoordTansformType;
        }

        private void checkTransformsCreated()
        {
            if (fwTransform == null) { PointCoordTransform.CreateForwardAndBackward(FromPoints, ToPoints, PreferForward, PointCoordTansformType, out fwTransform, out bwTransform); }
        }

        public ICoordTransform CreateForwardTransform()
        {
            checkTransformsCreated();
            return fwTransform;
        }

        public ICoordTransform CreateBackwardTransform()
        {
            checkTransformsCreated();
            return bwTransform;
        }

        /// <summary>
        /// Returns this object when newSpatRef is the same reference. Otherwise the ToPoints are
        /// reprojected into newSpatRef where that is possible; if reprojection is impossible or
        /// ToPoints is null, the points are kept and only relabelled. A new object starts without
        /// cached transforms.
        /// </summary>
        public virtual PointCoordTransformInfo CreateWithTransformedToPoints(ISpatRef newSpatRef)
        {
            if (this.SpatRef == newSpatRef) { return this; }
            else if (ToPoints != null && !SpatRefHelpers.IsEqualOrCannotTransform(this.SpatRef, newSpatRef))
            {
                IReprojectionTransform tr = SpatRefHelpers.GetReprojectionTransform(this.SpatRef, newSpatRef);
                DVector2[] newToPoints = new DVector2[this.ToPoints.Length];
                for (int i = 0; i < newToPoints.Length; i++) { newToPoints[i] = tr.Transform(this.ToPoints[i]); }
                tr.Dispose();
                return new PointCoordTransformInfo(FromPoints, newToPoints, PreferForward, newSpatRef, PointCoordTansformType);
            }
            else
            {
                return new PointCoordTransformInfo(FromPoints, ToPoints, PreferForward, newSpatRef, PointCoordTansformType);
            }
        }
    }

    public sealed partial class PointCoordTransform : ICoordTransform
    {
        /// <summary>
        /// When preferForward is false, the point lists are swapped first, so the direct fit always
        /// goes in the preferred direction. The final swap restores the meaning that fwTransform
        /// maps fromPoints toward toPoints.
        /// </summary>
        public static void CreateForwardAndBackward(DVector2[] fromPoints, DVector2[] toPoints, bool preferForward, PointCoordTansformType pointCoordTansformType, out ICoordTransform fwTransform, out ICoordTransform bwTransform)
        {
            // Forward
            if (!preferForward) { MiscHelpers.Swap(ref fromPoints, ref toPoints); }
            fwTransform = PointCoordTransform.Create(fromPoints, toPoints, pointCoordTansformType);
            // Backward
            if (fwTransform is IReversibleCoordTransform rev1) { bwTransform = rev1.CreateReverse(); }
            else
            {
                bwTransform = PointCoordTransform.CreateReversed(fromPoints, toPoints, pointCoordTansformType, out bool isApprox);
                // The approximate reverse is refined against the exact fit, with at most 10
                // iterations and the default point-identity tolerance. disposeBw is false because
                // fwTransform is also handed to the caller.
                if (isApprox) { bwTransform = new IterativeCoordTransform(bwTransform, fwTransform, false, 10, CoordinatePrecision.DefaultUnknownPrecision.PointsIdenticalTol); }
            }
            //
            if (!preferForward) { MiscHelpers.Swap(ref fwTransform, ref bwTransform); }
        }

        public static ICoordTransform Create(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType pointCoordTansformType = PointCoordTansformType.Automatic)
        {
            return CreateInternal(fromPoints, toPoints, pointCoordTansformType, false, out _);
        }

        /// <summary>
        /// Same fit as Create, but the reverse direction is requested, and isApprox reports whether
        /// the result is only approximate.
        /// </summary>
        public static ICoordTransform CreateReversed(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType pointCoordTansformType, out bool isApprox)
        {
            return CreateInternal(fromPoints, toPoints, pointCoordTansformType, true, out isApprox);
        }

        public bool SetSpatRef => false;

        public ISpatRef TargetSpatRef => null;

        /// <summary>
        /// The list starts with (0,0). Each order n then adds its mixed terms (n−1,1)…(1,n−1),
        /// followed by (n,0) and (0,n). This gives 1, x, y, xy, x², y², x²y, xy², x³, y³, …, with
        /// 136 entries up to order 15.
        /// </summary>
        public static readonly Index2[] PolynomialExponents = ComputePolynomialExponents(15);
        private DVector2 fromOffset, toOffset;
        private double[] xp, yp;

        /// <summary>
        /// There is one unknown per point: N pairs use the first N exponents, so 3 points give 1,
        /// x, y, and 6 points reach x² and y². Row i holds point i's monomials, with to.X or to.Y
        /// in the last column. More than 136 points run past PolynomialExponents.
        /// </summary>
        public static void GetTransformParameters(DVector2[] fromPoints, DVector2[] toPoints, out double[] xp, out double[] yp)
        {
            int count = fromPoints.Length;
            double[,] eqmatrix1 = new double[count, count + 1];
            double[,] eqmatrix2 = new double[count, count + 1];
            for (int i = 0; i < count; i++)
            {
                DVector2 from = fromPoints[i];
                DVector2 to = toPoints[i];
                // result
                for (int j = 0; j < count; j++)
                {
                    // equation row
                    Index2 e = PolynomialExponents[j];
                    eqmatrix1[i, j] = Math.Pow(from.X, e.X) * Math.Pow(from.Y, e.Y);
                    eqmatrix2[i, j] = eqmatrix1[i, j];
                }
                eqmatrix1[i, count] = to.X;
                eqmatrix2[i, count] = to.Y;
            }
            // solve the equations
            xp = SolveLinearEquation(eqmatrix1);
            yp = SolveLinearEquation(eqmatrix2);
        }

        private PointCoordTransform(DVector2 fromOffset, DVector2 toOffset, double[] xp, double[] yp)
        {
            this.fromOffset = fromOffset;
            this.toOffset = toOffset;
            this.xp = xp;
            this.yp = yp;
        }
        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = this.Transform(inVec);
            return true;
        }
        public void Dispose() { }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        /// <summary>
        /// Multiplies v into 1 exp times, so an exponent of zero or less yields 1.
        /// </summary>
        private static double PowInt(double v, int exp)
        {
            double r = 1;
            for (int i = 0; i < exp; i++) { r *= v; }
            return r;
        }

        public static Index2[] ComputePolynomialExponents(int maxorder)
        {
            List<Index2> ret = new List<Index2>();
            ret.Add(new Index2(0, 0));
            for (int oi = 1; oi <= maxorder; oi++)
            {
                for (int i = 1; i < oi; i++) { ret.Add(new Index2(oi - i, i)); }
                ret.Add(new Index2(oi, 0));
                ret.Add(new Index2(0, oi));
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Expects an N×(N+1) augmented matrix and overwrites it. Example: for rows [2,4|6] and
        /// [1,3|4], row 0 scales to [1,2|3] and row 1 becomes [0,1|1]. Back substitution then gives
        /// 3−2·1 = 1, so the result is [1,1].
        /// </summary>
        public static double[] SolveLinearEquation(double[,] equationMatrix)
        {
            if (equationMatrix.GetLength(0) + 1 != equationMatrix.GetLength(1)) { throw new Exception("These equation matrix can't be solved"); }
            int count = equationMatrix.GetLength(0);
            // normalize
            for (int i = 0; i < count; i++)
            {
                // A zero pivot is repaired by adding the first later row with a nonzero entry in
                // this column. Rows are never swapped, and if no later row qualifies, the method
                // throws.
                if (equationMatrix[i, i] == 0)
                {
                    int j = i + 1;
                    for (; j < count; j++)
                    {
                        if (equationMatrix[j, i] != 0)
                        {
                            for (int k = i; k < count + 1; k++) { equationMatrix[i, k] += equationMatrix[j, k]; }
                            break;
                        }
                    }
                    if (j == count) { throw new Exception("Same equation repeated. Can't solve it"); }
                }

                // Runs right to left so the pivot [i,i] is divided last and keeps its value as the
                // divisor for every other entry.
                for (int k = count; k >= i; k--) { equationMatrix[i, k] /= equationMatrix[i, i]; }

                for (int j = i + 1; j < count; j++)
                {
                    // Also runs right to left: [j,i] is the factor and must stay unchanged until
                    // its own column is updated.
                    for (int k = count; k >= i; k--)
                    {
                        equationMatrix[j, k] -= equationMatrix[i, k] * equationMatrix[j, i];
                    }
                }
            }

            // With unit diagonals in place, each row's solution is subtracted from the right-hand
            // side of every row above it, leaving the answers in the last column.
            for (int row = count - 1; row > 0; row--)
            {
                for (int nextrow = row - 1; nextrow >= 0; nextrow--)
                {
                    equationMatrix[nextrow, count] -= equationMatrix[nextrow, row] * equationMatrix[row, count];
                    equationMatrix[nextrow, row] = 0;
                }
            }

            double[] result = new double[count];
            for (int i = 0; i < count; i++) { result[i] = equationMatrix[i, count]; }

            return result;
        }

        public bool CanCreateFasterApproxTransform => false;

        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = true;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateVersionForOtherThread() { return this; }

        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            return this;
        }
    }
}
