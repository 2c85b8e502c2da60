/*
 * Inverts a four-coefficient bilinear mapping. CreateInverseBilinearTransformation derives the
 * quadratic terms A, C1 and B1 from the forward coefficients and picks which sign of the
 * quadratic-formula root to use. The private constructor stores these values for Transform, which
 * TryTransform wraps and always reports as successful. The stored values never change, so the
 * factory members return this instance.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using M=System.Math;

namespace QUARONEX.LibGo.CoordinateSystems {
    public sealed partial class InverseFourPointCoordTransform : ICoordTransform
    {
        private DVector2 fromOffset;
        private DVector2 toOffset;
        private double[] xp;
        private double[] yp;
        /// <summary>
        /// A, C1 and B1 are cross products of the forward coefficients that serve as the
        /// quadratic's terms; Fac1 and Fac2 hold only +1 or −1 and select a branch.
        /// </summary>
        private double A,
        C1,
        B1,
        Fac1,
        Fac2;

        private InverseFourPointCoordTransform(DVector2 fromOffset, DVector2 toOffset, double[] xp, double[] yp, double A, double C1, double B1, double Fac1, double Fac2)
        {
            this.fromOffset = fromOffset;
            this.toOffset = toOffset;
            this.xp = xp;
            this.yp = yp;
            this.A = A;
            this.C1 = C1;
            this.B1 = B1;
            this.Fac1 = Fac1;
            this.Fac2 = Fac2;
        }
        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = Transform(inVec);
            return true;
        }
        public bool SetSpatRef => false;
        public ISpatRef TargetSpatRef => null;

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public void Dispose() { }

        public static InverseFourPointCoordTransform CreateInverseBilinearTransformation(double[] xp, double[] yp, DVector2 fromOffset, DVector2 toOffset)
        {
            // P1 is (xp[0], yp[0]). Because of this, F1 works out to C1 + yp1·xp0 − xp1·yp0, which
            // cancels C1, so F1 is zero up to rounding. The square root then equals |F2|, and one
            // root is 0 while the other is −F2/A.
            DVector2 P1 = new DVector2(xp[0], yp[0]);
            double A = (yp[2] * xp[3]) - (yp[3] * xp[2]);
            double C1 = (yp[0] * xp[1]) - (yp[1] * xp[0]);
            double B1 = (yp[0] * xp[3]) - (yp[3] * xp[0]) + (yp[2] * xp[1]) - (yp[1] * xp[2]);
            double F1 = C1 + (((yp[1] * P1.X) - (xp[1] * P1.Y)));
            double F2 = B1 + (((yp[3] * P1.X) - (xp[3] * P1.Y)));

            double Root1 = (-F2 + M.Sqrt(F2 * F2 - 4d * A * F1)) / (2d * A);
            double Root2 = (-F2 - M.Sqrt(F2 * F2 - 4d * A * F1)) / (2d * A);

            double Num3 = (P1.X - xp[0] - (xp[2] * Root1)) / (xp[1] + (xp[3] * Root1));
            double Num4 = (P1.X - xp[0] - (xp[2] * Root2)) / (xp[1] + (xp[3] * Root2));

            double pos;
            double pos2;
            // +1 means the + branch gave the smaller root. Example: A=1 and F2=2 give Root1 0 and
            // Root2 −2, so pos is 1. Equal magnitudes, and any NaN root, fall through to −1.
            if (M.Abs(Root1) < M.Abs(Root2))
            {
                pos = 1d;
            }
            else
            {
                pos = -1d;
            }
            // pos2 picks its branch the same way, comparing Num3 and Num4, the other coordinate
            // solved from each root.
            if (M.Abs(Num3) < M.Abs(Num4))
            {
                pos2 = 1d;
            }
            else
            {
                pos2 = -1d;
            }

            // The offsets are passed in swapped order, so this instance's fromOffset is the
            // forward toOffset. xp and yp are kept by reference, not copied.
            return new InverseFourPointCoordTransform(toOffset, fromOffset, xp, yp, A, C1, B1, pos, pos2);
        }

        public bool CanCreateFasterApproxTransform => false;

        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = false;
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
