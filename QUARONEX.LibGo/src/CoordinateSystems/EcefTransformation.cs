using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed class EcefTransformation
    {
        /// <summary>
        /// EcefTransformation WGS84.
        /// </summary>
        /// <remarks>
        /// WGS84 is an Earth-centered, Earth-fixed reference frame which is the standard operating reference frame for GPS users around the world.
        /// </remarks>
        /// <seealso href="http://en.wikipedia.org/wiki/World_Geodetic_System"/>
        public static readonly EcefTransformation Wgs84EcefTransformation = new(EllipsoidalMeasurements.SemiMajor, 298.257223563, SpatRefHelpers.GcsWgs84, SpatRefHelpers.Ecef);

        private readonly double semiMajor;
        private readonly double eccentricitySq;

        // ecef2lla variables
        private readonly double ecef2lla_b;
        private readonly double ecef2lla_ep;

        #region Constructors

        public EcefTransformation(double semiMajor, double invFattening, ISpatRef? ellipsoid = null, ISpatRef? ecef = null)
        {
            this.semiMajor = semiMajor;
            // Eccentricity squared from the inverse flattening: e² = 2f − f² with f =
            // 1/invFlattening. For WGS84 (invFlattening 298.257223563) this gives about
            // 0.00669438.
            eccentricitySq = 2.0 / invFattening - 1.0 / invFattening / invFattening; // e1^2 - un modo piu' preciso

            // ecef2lla constants
            ecef2lla_b = Math.Sqrt(this.semiMajor * this.semiMajor * (1 - eccentricitySq));
            // Second eccentricity e' = sqrt((a² − b²) / b²), which Bowring's closed-form latitude
            // formula in FromEcef needs.
            ecef2lla_ep = Math.Sqrt((this.semiMajor * this.semiMajor - ecef2lla_b * ecef2lla_b) / ecef2lla_b / ecef2lla_b);

            // The reference passed to each transform is set only when it is non-null, so a
            // transform built without one reports no target reference.
            FromEcefTransform = new EcefToEllipsoidTransform3D(this, ellipsoid != null, ellipsoid);
            ToEcefTransform = new EllipsoidToEcefTransform3D(this, ecef != null, ecef);
        }

        /// <summary>
        /// A datum transform from Ecef to <see cref="Ellipsoid"/> coordinate system.
        /// </summary>
        public readonly EcefToEllipsoidTransform3D FromEcefTransform;
        /// <summary>
        /// A datum transform from <see cref="Ellipsoid"/> to Ecef coordinate system.
        /// </summary>
        public readonly EllipsoidToEcefTransform3D ToEcefTransform;
        #endregion //Constructors

        /// <summary>
        /// Convert geodetic coordinate to cartesian.
        /// </summary>
        /// <param name="vec">Geodetic coordinate.</param>
        /// <returns>Cartesian coordinate.</returns>
        public DVector3 ToEcef(in DVector3 vec)
        {
            // The input is longitude in X, latitude in Y (both in degrees) and ellipsoidal height
            // in Z (in metres).
            double rlon = vec.X / 180.0 * Math.PI;
            double rlat = vec.Y / 180.0 * Math.PI;

            double slat = Math.Sin(rlat);
            double clat = Math.Cos(rlat);
            // Prime vertical radius of curvature N = a / sqrt(1 − e² sin²φ). At the equator N
            // equals the semi-major axis.
            double r_n = semiMajor / Math.Sqrt(1.0 - eccentricitySq * slat * slat);

            DVector3 vecOut;
            vecOut.X = (r_n + vec.Z) * clat * Math.Cos(rlon);
            vecOut.Y = (r_n + vec.Z) * clat * Math.Sin(rlon);
            vecOut.Z = ((1.0 - eccentricitySq) * r_n + vec.Z) * slat;
            return vecOut;
        }

        /// <summary>
        /// Convert cartesian to geodetic.
        /// </summary>
        /// <param name="vec">Cartesian coordinate.</param>
        /// <returns>Geodetic coordinate.</returns>
        public DVector3 FromEcef(in DVector3 vec)
        {
            DVector3 vecOut = new();

            double p = Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
            // Bowring's auxiliary angle. It gives the latitude in one step, without iterating.
            double th = Math.Atan2(semiMajor * vec.Z, ecef2lla_b * p);

            vecOut.X = Math.Atan2(vec.Y, vec.X);

            // temp variables
            double st = Math.Sin(th);
            double ct = Math.Cos(th);

            // latitude
            vecOut.Y = Math.Atan2(vec.Z + (ecef2lla_ep * ecef2lla_ep * ecef2lla_b * st * st * st), p - (eccentricitySq * semiMajor * ct * ct * ct));

            double slat = Math.Sin(vecOut.Y);
            double r_n = semiMajor / Math.Sqrt(1.0 - eccentricitySq * slat * slat);
            // Height is p / cos φ − N. It loses precision close to the poles, where cos φ tends to
            // zero.
            vecOut.Z = (p / Math.Cos(vecOut.Y)) - r_n;

            // convert to WGS84 decimal degrees
            vecOut.X = vecOut.X % (Math.PI * 2);
            vecOut.X *= 180.0 / Math.PI;
            vecOut.Y *= 180.0 / Math.PI;

            return vecOut;
        }
    }
}
