/*
 * Computes the geodesic distance between two longitude/latitude points by iteration: both
 * latitudes are turned into reduced latitudes, the longitude difference on the auxiliary sphere
 * (lambda) is refined until it stops changing, and a series correction then turns the angular
 * distance sigma into metres on the ellipsoid. The loop and the final series share sinSigma,
 * cosSigma, sigma, cosSqAlpha and cos2SigmaM, so the series always uses the values from the last
 * pass of the loop.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public static partial class EllipsoidalMeasurements
    {
        /// <summary>
        /// Geodesic distance in metres between two WGS 84 longitude/latitude points in degrees
        /// (Vincenty's inverse formula; nearly antipodal points that do not converge use the last iterate).
        /// </summary>
        public static double ComputeDistance(DVector2 from, DVector2 to)
        {
            const double a = SemiMajor, b = SemiMinor, f = Flattening;
            const double toRad = Math.PI / 180.0;
            // X is taken as longitude and Y as latitude, both in degrees; l is the longitude
            // difference in radians.
            double l = (to.X - from.X) * toRad;
            // Reduced latitude: atan((1 - f) * tan(latitude)).
            double u1 = Math.Atan((1 - f) * Math.Tan(from.Y * toRad));
            double u2 = Math.Atan((1 - f) * Math.Tan(to.Y * toRad));
            double sinU1 = Math.Sin(u1), cosU1 = Math.Cos(u1), sinU2 = Math.Sin(u2), cosU2 = Math.Cos(u2);

            // The first pass treats the longitude difference on the auxiliary sphere as equal to
            // l.
            double lambda = l, sinSigma, cosSigma, sigma, cosSqAlpha, cos2SigmaM;
            int iterations = 0;
            while (true)
            {
                double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
                double t1 = cosU2 * sinLambda, t2 = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(t1 * t1 + t2 * t2);
                // Coincident points give sinSigma 0; returning here also avoids dividing by
                // sinSigma two lines below.
                if (sinSigma == 0)
                    return 0;
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                // cosSqAlpha is 0 for a line along the equator, so cos2SigmaM is set to 0 instead
                // of dividing by zero.
                cos2SigmaM = cosSqAlpha != 0 ? cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha : 0;
                double c = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
                double lambdaPrev = lambda;
                lambda = l + (1 - c) * f * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
                // Because of short-circuit evaluation, iterations is only counted on passes that
                // have not yet converged.
                if (Math.Abs(lambda - lambdaPrev) < 1e-12 || ++iterations >= 200)
                    break;
            }
            // uSq is cos²(alpha) times the second eccentricity squared, (a² - b²) / b².
            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double bigA = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double bigB = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = bigB * sinSigma * (cos2SigmaM + bigB / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - bigB / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            // Metres, because b is in metres and sigma - deltaSigma is in radians.
            return b * bigA * (sigma - deltaSigma);
        }
    }
}
