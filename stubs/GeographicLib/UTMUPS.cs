// Stand-in for GeographicLib's UTMUPS, written from its callers (MgrsConverter): WGS84 UTM (Krüger series) and UPS (polar stereographic).
namespace GeographicLib
{
    /// <summary>
    /// Converts latitude/longitude to UTM (zones 1-60) or UPS (zone 0) and back on WGS84.
    /// </summary>
    public static class UTMUPS
    {
        /// <summary>Zone returned for a NaN position.</summary>
        public const int INVALID = -4;

        private const double A = 6378137.0;
        private const double F = 1 / 298.257223563;
        private const double UtmK0 = 0.9996;
        private const double UpsK0 = 0.994;
        private const double UtmFalseEasting = 500000;
        private const double UtmFalseNorthingSouth = 10000000;
        private const double UpsFalseOrigin = 2000000;

        private static readonly double E = Math.Sqrt(F * (2 - F));
        private static readonly double N = F / (2 - F);
        // rectifying radius, series in n
        private static readonly double Rect = A / (1 + N) * (1 + N * N / 4 + N * N * N * N / 64);
        private static readonly double[] Alpha =
        {
            N / 2 - 2 * N * N / 3 + 5 * N * N * N / 16,
            13 * N * N / 48 - 3 * N * N * N / 5,
            61 * N * N * N / 240
        };
        private static readonly double[] Beta =
        {
            N / 2 - 2 * N * N / 3 + 37 * N * N * N / 96,
            N * N / 48 + N * N * N / 15,
            17 * N * N * N / 480
        };
        private static readonly double[] Delta =
        {
            2 * N - 2 * N * N / 3 - 2 * N * N * N,
            7 * N * N / 3 - 8 * N * N * N / 5,
            56 * N * N * N / 15
        };

        /// <summary>
        /// UTM for latitudes in [-80, 84), UPS (zone 0) beyond; x is easting, y northing in metres.
        /// A NaN position gives zone INVALID and NaN coordinates.
        /// </summary>
        public static (int zone, bool northp, double x, double y) Forward(double lat, double lon)
        {
            if (double.IsNaN(lat) || double.IsNaN(lon))
            {
                return (INVALID, false, double.NaN, double.NaN);
            }
            if (lat < -90 || lat > 90)
            {
                throw new ArgumentException($"Latitude {lat}d not in [-90d, 90d]");
            }
            if (lon < -540 || lon > 540)
            {
                throw new ArgumentException($"Longitude {lon}d not in [-540d, 540d]");
            }

            lon = NormalizeLon(lon);
            bool northp = lat >= 0;

            if (lat >= 84 || lat < -80)
            {
                (double ux, double uy) = UpsForward(northp, lat, lon);
                return (0, northp, ux, uy);
            }

            int zone = StandardZone(lat, lon);
            (double x, double y) = TmForward(CentralMeridian(zone), lat, lon);
            x += UtmFalseEasting;
            if (!northp)
            {
                y += UtmFalseNorthingSouth;
            }
            return (zone, northp, x, y);
        }

        public static (double lat, double lon) Reverse(int zone, bool northp, double x, double y)
        {
            if (zone == INVALID || double.IsNaN(x) || double.IsNaN(y))
            {
                return (double.NaN, double.NaN);
            }
            if (zone < 0 || zone > 60)
            {
                throw new ArgumentException($"Zone {zone} not in [0, 60]");
            }

            if (zone == 0)
            {
                return UpsReverse(northp, x - UpsFalseOrigin, y - UpsFalseOrigin);
            }

            return TmReverse(CentralMeridian(zone), x - UtmFalseEasting, northp ? y : y - UtmFalseNorthingSouth);
        }

        /// <summary>Northing (without false northing) of a latitude on a UTM central meridian.</summary>
        internal static double MeridianNorthing(double lat) => TmForward(0, lat, 0).y;

        private static double NormalizeLon(double lon)
        {
            lon = Math.IEEERemainder(lon, 360);
            return lon == -180 ? 180 : lon;
        }

        private static double CentralMeridian(int zone) => 6 * zone - 183;

        private static int StandardZone(double lat, double lon)
        {
            int zone = ((int)Math.Floor((lon + 180) / 6)) % 60 + 1;

            // south-west Norway
            if (lat >= 56 && lat < 64 && lon >= 3 && lon < 12)
            {
                return 32;
            }
            // Svalbard
            if (lat >= 72 && lon >= 0 && lon < 42)
            {
                return lon < 9 ? 31 : lon < 21 ? 33 : lon < 33 ? 35 : 37;
            }
            return zone;
        }

        // transverse Mercator after Krüger: easting/northing relative to the central meridian and the equator
        private static (double x, double y) TmForward(double lon0, double lat, double lon)
        {
            double phi = lat * Math.PI / 180;
            double dl = Math.IEEERemainder(lon - lon0, 360) * Math.PI / 180;
            double c = 2 * Math.Sqrt(N) / (1 + N);
            double sinPhi = Math.Sin(phi);
            double t = Math.Sinh(Math.Atanh(sinPhi) - c * Math.Atanh(c * sinPhi));
            double xi1 = Math.Atan2(t, Math.Cos(dl));
            double eta1 = Math.Atanh(Math.Sin(dl) / Math.Sqrt(1 + t * t));

            double xi = xi1, eta = eta1;
            for (int j = 1; j <= 3; j++)
            {
                xi += Alpha[j - 1] * Math.Sin(2 * j * xi1) * Math.Cosh(2 * j * eta1);
                eta += Alpha[j - 1] * Math.Cos(2 * j * xi1) * Math.Sinh(2 * j * eta1);
            }
            return (UtmK0 * Rect * eta, UtmK0 * Rect * xi);
        }

        private static (double lat, double lon) TmReverse(double lon0, double x, double y)
        {
            double xi = y / (UtmK0 * Rect);
            double eta = x / (UtmK0 * Rect);

            double xi1 = xi, eta1 = eta;
            for (int j = 1; j <= 3; j++)
            {
                xi1 -= Beta[j - 1] * Math.Sin(2 * j * xi) * Math.Cosh(2 * j * eta);
                eta1 -= Beta[j - 1] * Math.Cos(2 * j * xi) * Math.Sinh(2 * j * eta);
            }

            double chi = Math.Asin(Math.Sin(xi1) / Math.Cosh(eta1));
            double phi = chi;
            for (int j = 1; j <= 3; j++)
            {
                phi += Delta[j - 1] * Math.Sin(2 * j * chi);
            }
            double dl = Math.Atan2(Math.Sinh(eta1), Math.Cos(xi1));

            return (phi * 180 / Math.PI, NormalizeLon(lon0 + dl * 180 / Math.PI));
        }

        // polar stereographic (Snyder, Map Projections: A Working Manual, 21-33 and 21-34)
        private static double PolarScale => 2 * A * UpsK0 / Math.Sqrt(Math.Pow(1 + E, 1 + E) * Math.Pow(1 - E, 1 - E));

        private static (double x, double y) UpsForward(bool northp, double lat, double lon)
        {
            double phi = (northp ? lat : -lat) * Math.PI / 180;
            double lambda = lon * Math.PI / 180;
            double es = E * Math.Sin(phi);
            double t = Math.Tan(Math.PI / 4 - phi / 2) / Math.Pow((1 - es) / (1 + es), E / 2);
            double rho = PolarScale * t;

            double x = UpsFalseOrigin + rho * Math.Sin(lambda);
            double y = northp ? UpsFalseOrigin - rho * Math.Cos(lambda) : UpsFalseOrigin + rho * Math.Cos(lambda);
            return (x, y);
        }

        private static (double lat, double lon) UpsReverse(bool northp, double dx, double dy)
        {
            double rho = Math.Sqrt(dx * dx + dy * dy);
            double t = rho / PolarScale;

            double phi = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 20; i++)
            {
                double es = E * Math.Sin(phi);
                double next = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - es) / (1 + es), E / 2));
                if (Math.Abs(next - phi) < 1e-15)
                {
                    phi = next;
                    break;
                }
                phi = next;
            }

            double lambda = northp ? Math.Atan2(dx, -dy) : Math.Atan2(dx, dy);
            double lat = phi * 180 / Math.PI;
            return (northp ? lat : -lat, lambda * 180 / Math.PI);
        }
    }
}
