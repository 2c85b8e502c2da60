/*
 * Converts positions between geodetic, Earth-centred rectangular and spherical forms using fixed
 * ellipsoid constants, and derives viewing angles and headings from them. The geodetic methods
 * take longitude (X) and latitude (Y) in radians with height in Z, unlike EcefTransformation,
 * which works in degrees. The latitude and azimuth–elevation variants start from
 * TransformFromRectangularToSphericalCoord and reshape its angles. The class holds no state, so
 * the methods can be called in any order.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public static class SatOrbPropTransformations
    {
        /// <summary>
        /// Expects longitude in X and latitude in Y in radians, with height in Z in metres, and
        /// returns Earth-centred X, Y, Z.
        /// </summary>
        public static DVector3 TransformFromGeodeticToRectangularCoord(DVector3 geodeticPosition)
        {
            double a = EllipsoidalMeasurements.SemiMajor; //semi-major axis of the ellipsoid.
            double b;                                     //semi-minor axis of the ellipsoid.
            double f = 0.0033528106647474805;             //flattening

            b = a * (1 - f);

            // e2 is the first eccentricity squared, which equals f(2 − f).
            double e2 = (a * a - b * b) / (a * a);
            double sinlat, coslat, sinlon, coslon;

            sinlat = Math.Sin(geodeticPosition.Y);
            coslat = Math.Cos(geodeticPosition.Y);
            sinlon = Math.Sin(geodeticPosition.X);
            coslon = Math.Cos(geodeticPosition.X);

            double tmp;//tmp is the denominator
            // tmp is the prime-vertical radius N. At latitude 0 it equals a, so longitude 0,
            // latitude 0 and height 0 give (6378137, 0, 0).
            tmp = a / (Math.Sqrt(1 - e2 * sinlat * sinlat));

            DVector3 vecOut;
            vecOut.X = (tmp + geodeticPosition.Z) * coslat * coslon;
            vecOut.Y = (tmp + geodeticPosition.Z) * coslat * sinlon;
            vecOut.Z = ((1 - e2) * tmp + geodeticPosition.Z) * sinlat;
            return vecOut;
        }

        public static DVector3 TransformFromRectangularToGeodeticCoord(DVector3 rectangularPosition)
        {
            double a;
            double b;
            double f;
            double tmp = 0;
            double old_tmp;
            double lat;
            double lon;
            double e2;
            double p;
            double sinlat;
            double n;


            lon = Math.Atan2(rectangularPosition.Y, rectangularPosition.X);
            a = EllipsoidalMeasurements.SemiMajor;//semi-major axis of the ellipsoid.
            f = 0.0033528106647474805;//flattening
            b = a * (1 - f);//semi-minor axis of the ellipsoid.
            e2 = (a * a - b * b) / (a * a);
            p = Math.Sqrt(rectangularPosition.X * rectangularPosition.X + rectangularPosition.Y * rectangularPosition.Y);
            old_tmp = 0;
            // The starting latitude is the geocentric angle, which ignores flattening; the loop
            // below refines it.
            lat = Math.Atan2(rectangularPosition.Z, p);

            // Each pass recomputes N for the current latitude, derives the height from it, and
            // corrects the latitude by the ellipsoid term. The loop runs at least once and stops
            // when two successive heights differ by no more than 0.0001.
            do
            {
                old_tmp = tmp;
                sinlat = Math.Sin(lat);
                n = a / (Math.Sqrt(1 - e2 * sinlat * sinlat));
                tmp = p / Math.Cos(lat) - n;
                lat = Math.Atan(rectangularPosition.Z / p / (1 - e2 * (n / (n + tmp))));
            } while (Math.Abs(tmp - old_tmp) > 0.0001);

            // The result keeps longitude and latitude in radians, with latitude within −π/2..π/2
            // because it comes from Math.Atan, and the height in Z.
            return new DVector3(lon, lat, tmp);
        }

        public static DVector3 TransformFromRectangularToSphericalCoord(DVector3 vecIn)
        {
            // Returns (radius, longitude in [0, 2π), polar angle measured from +Z). The last value
            // comes from Math.Acos and ranges from 0 to π.
            double value = vecIn.Length();
            double lon = Math.Atan2(vecIn.Y, vecIn.X);

            if (lon < 0)
            {
                lon += Math.PI * 2;
            }

            double lat = Math.Acos(vecIn.Z / value);
            return new DVector3(value, lon, lat);
        }

        public static DVector3 TransformFromRectangularToSphericalCoordWithLat(DVector3 vecIn)
        {
            var vecOut = TransformFromRectangularToSphericalCoord(vecIn);
            // Converts the polar angle to latitude, so a vector along +Z gives π/2.
            vecOut.Z = Math.PI / 2 - vecOut.Z;
            return vecOut;
        }

        public static DVector3 TransformFromRectangularCoordToAzimuthElevationRange(DVector3 vecIn)
        {
            // Elevation is π/2 minus the polar angle, and azimuth is π minus the planar angle,
            // wrapped into [0, 2π). A vector along +X gives π, +Y gives π/2, and −Y (stored as
            // 3π/2) gives π − 3π/2 + 2π = 3π/2.
            var vOut = TransformFromRectangularToSphericalCoord(vecIn);
            vOut.Z = Math.PI / 2 - vOut.Z;
            vOut.Y = Math.PI - vOut.Y;

            if (vOut.Y < 0)
            {
                vOut.Y += Math.PI * 2;
            }

            return vOut;
        }

        public static double GetSensorOffNadirFromTargetElevation(double el, double h)
        {
            double a = EllipsoidalMeasurements.SemiMajor;
            double alp = el;  /* in degrees */
            double hgt = h;
            // el is in degrees and the result is in radians: the sine of (90° − el) scaled by a/(a
            // + h). el = 90 gives 0, and el = 0 with h = a gives asin(0.5) ≈ 0.5236 rad (30°).
            return Math.Asin(Math.Sin((90 - alp) * Math.PI / 180) * a / (a + hgt));
        }


        /// <summary>
        /// This will compute the Heading from the 2 points using the arc tangent method
        /// </summary>
        /// <param name="lon1">first point longitude (dec deg)</param>
        /// <param name="lat1">first point latitude (dec deg)</param>
        /// <param name="lon2">second point longitude (dec deg)</param>
        /// <param name="lat2">second point latitude (dec deg)</param>
        /// <returns>The true direction from geodetic north in degrees</returns>
        public static double ComputeHeadingArcTanDeg(double lon1, double lat1, double lon2, double lat2)
        {
            lon1 *= Math.PI / 180.0;
            lat1 *= Math.PI / 180.0;
            lon2 *= Math.PI / 180.0;
            lat2 *= Math.PI / 180.0;

            // pSin and pCos are the east and north components of the great-circle bearing, and
            // their signs choose the quadrant below.
            double pSin = Math.Sin(lon2 - lon1) * Math.Cos(lat2);
            double pCos = (Math.Cos(lat1) * Math.Sin(lat2)) - (Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon2 - lon1));
            double pReturn = 0;

            // Example: from (0°, 0°) to (1°, 0°), pCos is exactly 0 and pSin is positive, so the
            // heading is 90, which is east.
            if (pSin > 0)
            {
                if (pCos > 0)
                {
                    pReturn = (Math.Atan(pSin / pCos)) * (180.0 / Math.PI);
                }

                if (pCos < 0)
                {
                    pReturn = 180 - (Math.Atan(-pSin / pCos) * (180.0 / Math.PI));
                }

                if (pCos == 0)
                {
                    pReturn = 90;
                }
            }

            if (pSin < 0)
            {
                if (pCos > 0)
                {
                    pReturn = -(180.0 / Math.PI) * (Math.Atan(-pSin / pCos));
                }

                if (pCos < 0)
                {
                    pReturn = ((180.0 / Math.PI) * (Math.Atan(pSin / pCos))) - 180;
                }

                if (pCos == 0)
                {
                    pReturn = 270;
                }
            }

            if (pSin == 0)
            {
                if (pCos > 0)
                {
                    pReturn = 0;
                }

                if (pCos < 0)
                {
                    pReturn = 180;
                }
            }

            // Adding 360 and then subtracting 360 once maps every branch into (0, 360]. Due north
            // and identical points start at 0 and therefore end at 360, not 0.
            pReturn += 360;

            if (pReturn > 360)
            {
                pReturn -= 360;
            }

            return pReturn;
        }
    }
}
