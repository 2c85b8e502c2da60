/*
 * Moves geodetic positions from one datum to another by passing through Earth-centred cartesian
 * coordinates. The source ellipsoid turns longitude, latitude and height into a cartesian point. A
 * seven-parameter similarity (translation, small rotations, scale) then moves that point, and the
 * target ellipsoid turns it back into geodetic degrees. One side of the pair is always the WGS84
 * ellipsoid, and the constructor's reverse flag decides whether it is the source or the target.
 * All parameters are fixed in the constructor, and the factory-style members return this same
 * instance.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems
{
    /// <summary>
    /// Helmert transforms geodetic positions using 3D Cartesian vectors. Refer to Ordnance Survey OSTN02_NTv2.pdf Appendix B
    /// </summary>
    public sealed class HelmertDatumTransform : IReprojectionTransform, ICoordTransform3D
    {
        private readonly double cx;
        private readonly double cy;
        private readonly double cz;
        private readonly double s1;
        private readonly double rx;
        private readonly double ry;
        private readonly double rz;

        private readonly EcefTransformation sourceEcef;
        private readonly EcefTransformation targetEcef;

        #region Constructors

        /// <summary>
        /// toWgs84 holds seven values: indices 0–2 are translations in metres, 3–5 are rotations in
        /// arc-seconds, and 6 is a scale change in parts per million.
        /// </summary>
        public HelmertDatumTransform(double[] toWgs84, EcefTransformation other, bool reverse)
        {
            if (reverse)
            {
                // Reversing negates each of the seven parameters and swaps the ellipsoids, so
                // positions go from WGS84 to the other datum.
                cx = -1.0 * toWgs84[0];
                cy = -1.0 * toWgs84[1];
                cz = -1.0 * toWgs84[2];
                s1 = -1.0 * toWgs84[6] * 1.0e-6 + 1.0;
                rx = -1.0 * GeometryHelpers.DegreeToRadian(toWgs84[3] / 3600.0);
                ry = -1.0 * GeometryHelpers.DegreeToRadian(toWgs84[4] / 3600.0);
                rz = -1.0 * GeometryHelpers.DegreeToRadian(toWgs84[5] / 3600.0);
                sourceEcef = EcefTransformation.Wgs84EcefTransformation;
                targetEcef = other;
            }
            else
            {
                cx = toWgs84[0];
                cy = toWgs84[1];
                cz = toWgs84[2];
                // The scale becomes a factor near one: 2 ppm gives s1 = 1.000002, or 0.999998 when
                // reversed.
                s1 = toWgs84[6] * 1.0e-6 + 1.0;
                // Arc-seconds divided by 3600 give degrees, which are then converted to radians; 1
                // arc-second is about 4.848e-6 rad.
                rx = GeometryHelpers.DegreeToRadian(toWgs84[3] / 3600.0);
                ry = GeometryHelpers.DegreeToRadian(toWgs84[4] / 3600.0);
                rz = GeometryHelpers.DegreeToRadian(toWgs84[5] / 3600.0);
                sourceEcef = other;
                targetEcef = EcefTransformation.Wgs84EcefTransformation;
            }
        }

        #endregion //Constructors

        public bool CanCreateFasterApproxTransform => false;

        public bool SetSpatRef => false;
        public ISpatRef? TargetSpatRef => null;

        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[]? toPoints, out bool mustBeUsed)
        {
            // No faster approximation is offered, so the exact transform itself is returned, no
            // precomputed points come back, and the caller is told to use it.
            mustBeUsed = true;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            return this;
        }

        /// <summary>
        /// Only readonly fields are held, so the same instance is handed out instead of a new one.
        /// </summary>
        public ICoordTransform CreateVersionForOtherThread()
        {
            return this;
        }

        public void Dispose()
        {
            //do nothing
        }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public DVector2 Transform(DVector2 ddPos)
        {
            // The 2D path assumes a height of zero and drops the resulting height, keeping only
            // longitude and latitude.
            return Transform3D(new DVector3(in ddPos, 0.0)).getVec2();
        }

        public DVector3 Transform3D(DVector3 ddPos)
        {
            var result = sourceEcef.ToEcef(ddPos);
            // This is the small-angle rotation matrix (sin r ≈ r, cos r ≈ 1). It is applied first,
            // then scaled by s1, and then the translation is added.
            result = new DVector3
            {
                X = cx + s1 * (result.X - rz * result.Y + ry * result.Z),
                Y = cy + s1 * (rz * result.X + result.Y - rx * result.Z),
                Z = cz + s1 * (-ry * result.X + rx * result.Y + result.Z)
            };

            return targetEcef.FromEcef(result);
        }

        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = Transform(inVec);
            return true;
        }

        public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
        {
            outVec = Transform3D(inVec);
            return true;
        }
    }
}
