// Stand-in for GeographicLib's Geocodes.MGRS, written from its callers (MgrsConverter): MGRS lettering (AA scheme, WGS84) over UTM/UPS.
using System.Globalization;

namespace GeographicLib.Geocodes
{
    /// <summary>
    /// Converts UTM/UPS coordinates to MGRS strings and back. Coordinates are truncated to the
    /// precision (number of digits per coordinate, 5 = 1 m, at most 11).
    /// </summary>
    public static class MGRS
    {
        private const double Tile = 100000;
        private const int MaxPrecision = 11;
        private const string UtmBands = "CDEFGHJKLMNPQRSTUVWX";
        private const string UtmRows = "ABCDEFGHJKLMNPQRSTUV";
        private static readonly string[] UtmCols = { "ABCDEFGH", "JKLMNPQR", "STUVWXYZ" };

        // UPS bands A, B (south) and Y, Z (north): column letters and the 100 km index of the first column
        private static readonly string[] UpsCols = { "JKLPQRSTUXYZ", "ABCFGHJKLPQR", "RSTUXYZ", "ABCFGHJ" };
        private static readonly int[] UpsColStart = { 8, 20, 13, 20 };
        private const string UpsRowsSouth = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string UpsRowsNorth = "ABCDEFGHJKLMNP";
        private const int UpsRowStartSouth = 8;
        private const int UpsRowStartNorth = 13;

        public static string Forward(int zone, bool northp, double x, double y, int prec)
        {
            if (zone == UTMUPS.INVALID)
            {
                return "INVALID";
            }
            if (prec < 0 || prec > MaxPrecision)
            {
                throw new ArgumentException($"MGRS precision {prec} not in [0, {MaxPrecision}]");
            }
            if (zone < 0 || zone > 60)
            {
                throw new ArgumentException($"Zone {zone} not in [0, 60]");
            }
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return "INVALID";
            }

            int ix = (int)Math.Floor(x / Tile);
            int iy = (int)Math.Floor(y / Tile);
            string gridzone;
            char col, row;

            if (zone == 0)
            {
                int set = (northp ? 2 : 0) + (x < 2000000 ? 0 : 1);
                gridzone = "ABYZ"[set].ToString();
                col = Letter(UpsCols[set], ix - UpsColStart[set], "easting", x);
                row = northp
                    ? Letter(UpsRowsNorth, iy - UpsRowStartNorth, "northing", y)
                    : Letter(UpsRowsSouth, iy - UpsRowStartSouth, "northing", y);
            }
            else
            {
                if (y < 0 || y >= 10000000)
                {
                    throw new ArgumentException($"Northing {y} not in [0, 10000000]");
                }
                (double lat, _) = UTMUPS.Reverse(zone, northp, x, y);
                if (lat < -81 || lat > 85)
                {
                    throw new ArgumentException($"Latitude {lat}d outside the UTM part of MGRS");
                }
                int band = Math.Clamp((int)Math.Floor((lat + 80) / 8), 0, UtmBands.Length - 1);
                gridzone = zone.ToString("00", CultureInfo.InvariantCulture) + UtmBands[band];
                col = Letter(UtmCols[(zone - 1) % 3], ix - 1, "easting", x);
                row = UtmRows[Mod(iy + (zone % 2 == 0 ? 5 : 0), UtmRows.Length)];
            }

            return gridzone + col + row + Digits(x - ix * Tile, prec) + Digits(y - iy * Tile, prec);
        }

        /// <summary>
        /// Gives the centre of the square the string names, and its precision.
        /// </summary>
        public static (int zone, bool northp, double x, double y, int prec) Reverse(string mgrs)
        {
            (string gridzone, string quadrant, string easting, string northing) = Decode(mgrs);

            int prec = easting.Length;
            double cell = Tile / Math.Pow(10, prec);
            double ex = prec == 0 ? 0 : long.Parse(easting, CultureInfo.InvariantCulture) * cell;
            double ny = prec == 0 ? 0 : long.Parse(northing, CultureInfo.InvariantCulture) * cell;
            char band = gridzone[^1];
            char colLetter = quadrant[0];
            char rowLetter = quadrant[1];

            if (gridzone.Length == 1)
            {
                int set = "ABYZ".IndexOf(band);
                bool north = set >= 2;
                int col = Index(UpsCols[set], colLetter, mgrs);
                int row = Index(north ? UpsRowsNorth : UpsRowsSouth, rowLetter, mgrs);
                double ux = (UpsColStart[set] + col) * Tile + ex + cell / 2;
                double uy = ((north ? UpsRowStartNorth : UpsRowStartSouth) + row) * Tile + ny + cell / 2;
                return (0, north, ux, uy, prec);
            }

            int zone = int.Parse(gridzone[..^1], CultureInfo.InvariantCulture);
            int bandIndex = UtmBands.IndexOf(band);
            bool northp = bandIndex >= 10;
            int colIndex = Index(UtmCols[(zone - 1) % 3], colLetter, mgrs);
            int rowIndex = Mod(Index(UtmRows, rowLetter, mgrs) - (zone % 2 == 0 ? 5 : 0), UtmRows.Length);

            // The row letters repeat every 2000 km; the band picks the repetition. The band's
            // southern edge on the central meridian is its lowest northing within a few km.
            double bandBase = UTMUPS.MeridianNorthing(-80 + 8 * bandIndex) + (northp ? 0 : 10000000);
            double rowNorthing = rowIndex * Tile;
            double cycle = UtmRows.Length * Tile;
            rowNorthing += Math.Ceiling((bandBase - 500000 - rowNorthing) / cycle) * cycle;

            double x = (colIndex + 1) * Tile + ex + cell / 2;
            double y = rowNorthing + ny + cell / 2;
            return (zone, northp, x, y, prec);
        }

        /// <summary>
        /// Splits an MGRS string into grid zone (zone digits and band letter, or the UPS band
        /// letter alone), the 100 km square letters and the easting and northing digits.
        /// </summary>
        public static (string gridzone, string quadrant, string easting, string northing) Decode(string mgrs)
        {
            if (string.IsNullOrEmpty(mgrs))
            {
                throw new ArgumentException("MGRS string is empty");
            }
            string s = mgrs.ToUpperInvariant();

            int p = 0;
            while (p < s.Length && p < 3 && char.IsAsciiDigit(s[p]))
            {
                p++;
            }
            if (p > 2 || p >= s.Length)
            {
                throw new ArgumentException($"MGRS string {mgrs} has no valid grid zone");
            }
            if (p > 0)
            {
                int zone = int.Parse(s[..p], CultureInfo.InvariantCulture);
                if (zone < 1 || zone > 60 || UtmBands.IndexOf(s[p]) < 0)
                {
                    throw new ArgumentException($"MGRS string {mgrs} has no valid grid zone");
                }
            }
            else if ("ABYZ".IndexOf(s[p]) < 0)
            {
                throw new ArgumentException($"MGRS string {mgrs} has no valid grid zone");
            }
            string gridzone = s[..(p + 1)];
            p++;

            if (p + 2 > s.Length || !IsGridLetter(s[p]) || !IsGridLetter(s[p + 1]))
            {
                throw new ArgumentException($"MGRS string {mgrs} has no valid 100 km square");
            }
            string quadrant = s.Substring(p, 2);
            p += 2;

            string digits = s[p..];
            if (digits.Length % 2 != 0 || digits.Length > 2 * MaxPrecision || !digits.All(char.IsAsciiDigit))
            {
                throw new ArgumentException($"MGRS string {mgrs} needs an even number of digits, at most {2 * MaxPrecision}");
            }
            int half = digits.Length / 2;
            return (gridzone, quadrant, digits[..half], digits[half..]);
        }

        private static bool IsGridLetter(char c) => c >= 'A' && c <= 'Z' && c != 'I' && c != 'O';

        private static int Mod(int a, int m) => ((a % m) + m) % m;

        private static char Letter(string letters, int index, string what, double value)
        {
            if (index < 0 || index >= letters.Length)
            {
                throw new ArgumentException($"The {what} {value} is outside the MGRS grid");
            }
            return letters[index];
        }

        private static int Index(string letters, char letter, string mgrs)
        {
            int index = letters.IndexOf(letter);
            if (index < 0)
            {
                throw new ArgumentException($"Letter {letter} of MGRS string {mgrs} is not valid in its grid zone");
            }
            return index;
        }

        private static string Digits(double metres, int prec)
        {
            if (prec == 0)
            {
                return string.Empty;
            }
            long value = (long)Math.Floor(metres * Math.Pow(10, prec - 5));
            return value.ToString(new string('0', prec), CultureInfo.InvariantCulture);
        }
    }
}
