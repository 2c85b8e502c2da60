using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Helpers
{
    public static partial class MiscHelpers
    {
        /// <summary>
        /// The folder of the running program, ending with a directory separator.
        /// </summary>
        public static string ProgramFolder => AppContext.BaseDirectory;

        /// <summary>
        /// Closes a WGS-84 ring piece that ends at the antimeridian around a pole: along the
        /// antimeridian to the pole, across to the other side, so that the piece starting there
        /// can be appended.
        /// </summary>
        public static void WrapAroundPole(List<Vector.DVector2> ring, bool northPole)
        {
            Vector.DVector2 last = ring[^1];
            double lon = last.X < 0 ? -180.0 : 180.0;
            double lat = northPole ? 90.0 : -90.0;
            ring.Add(new Vector.DVector2(lon, last.Y));
            ring.Add(new Vector.DVector2(lon, lat));
            ring.Add(new Vector.DVector2(-lon, lat));
        }

        /// <summary>
        /// The folder the QUARONEX libraries (and their extension assemblies and configuration
        /// files) are loaded from.
        /// </summary>
        public static string QuaronexLibraryFolder
        {
            get
            {
                string location = typeof(MiscHelpers).Assembly.Location;
                return string.IsNullOrEmpty(location) ? ProgramFolder : Path.GetDirectoryName(location)!;
            }
        }

        /// <summary>
        /// The "ThirdParty" folder of the program, where external tools are installed.
        /// </summary>
        public static string ThirdPartyLibraryFolder => Path.Combine(ProgramFolder, "ThirdParty");

        private const string languageFileName = "Language.txt";

        /// <summary>
        /// The culture name (e.g. "de-DE") chosen for the next start, stored in folder; null if
        /// none is stored.
        /// </summary>
        public static string ReadLanguageFile(string folder)
        {
            string file = Path.Combine(folder, languageFileName);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        public static void WriteLanguageFile(string folder, string culture)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, languageFileName), culture);
        }

        /// <summary>
        /// Disposes obj, if any, and sets the reference to null; returns null.
        /// </summary>
        public static T Dispose<T>(ref T obj) where T : class, IDisposable
        {
            var o = obj;
            obj = null;
            o?.Dispose();
            return null;
        }

        public static T? Dispose<T>(ref T? obj) where T : struct, IDisposable
        {
            var o = obj;
            obj = null;
            o?.Dispose();
            return null;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            (a, b) = (b, a);
        }

        /// <summary>
        /// Swaps a and b if a is greater, so that a &lt;= b afterwards.
        /// </summary>
        public static void SwapIfNec<T>(this ref T a, ref T b) where T : struct, IComparable<T>
        {
            if (a.CompareTo(b) > 0)
                (a, b) = (b, a);
        }

        /// <summary>
        /// Columns (X) and rows (Y) of a grid of at least count tiles over the extent, the tiles about as wide as high.
        /// </summary>
        public static QUARONEX.LibGo.Indices.Index2 GetRowsCols(QUARONEX.LibGo.Vector.Extent extent, int count)
        {
            int cols = Math.Clamp((int)Math.Round(Math.Sqrt(count * extent.Width / extent.Height)), 1, count);
            return new QUARONEX.LibGo.Indices.Index2(cols, (int)Math.Ceiling((double)count / cols));
        }

        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        public static T ClampZeroOne<T>(T value) where T : INumber<T> => Clamp(value, T.Zero, T.One);

        public static void UpdateMinMax<T>(ref T min, ref T max, T value) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                min = value;
            if (value.CompareTo(max) > 0)
                max = value;
        }

        public static T Square<T>(T value) where T : INumber<T> => value * value;

        public static T Lerp<T>(T a, T b, T t) where T : INumber<T> => a + (b - a) * t;

        /// <summary>
        /// The square root, 0 for a negative value (a variance computed as mean of squares minus
        /// squared mean may come out slightly negative).
        /// </summary>
        public static double SqrtSafe(this double value) => value > 0 ? Math.Sqrt(value) : 0;

        /// <summary>
        /// Whether the value is 1 within float rounding (1e-6), e.g. a unit vector's component
        /// when the vector lies on that axis.
        /// </summary>
        public static bool IsNearOne(this float value) => Math.Abs(value - 1f) < 1e-6f;

        /// <summary>
        /// Acos of value clamped to [-1, 1], so rounding errors of a dot product give no NaN.
        /// </summary>
        public static T AcosSafe<T>(this T value) where T : IFloatingPointIeee754<T> => T.Acos(T.Clamp(value, -T.One, T.One));

        public static T AsinSafe<T>(T value) where T : IFloatingPointIeee754<T> => T.Asin(T.Clamp(value, -T.One, T.One));

        /// <summary>
        /// a / b rounded up, for positive numbers: how many blocks of size b hold a items.
        /// </summary>
        public static T DivRoundUp<T>(T a, T b) where T : IBinaryInteger<T> => (a + b - T.One) / b;

        public static Indices.Index2 DivRoundUp(Indices.Index2 a, Indices.Index2 b) => a.DivRoundUp(b);

        public static bool IsPowerOfTwo(ulong value) => BitOperations.IsPow2(value);

        /// <summary>
        /// The smallest power of two that is at least value, e.g. 1000 gives 1024 and 1024 gives 1024.
        /// </summary>
        public static T GetNextBiggerOrEqualPowerOfTwo<T>(this T value) where T : IBinaryInteger<T>
        {
            T p = T.One;
            while (p < value) p <<= 1;
            return p;
        }

        /// <summary>
        /// The integer base-2 logarithm, e.g. 32 gives 5 and 33 gives 5.
        /// </summary>
        public static int Log2(this int value) => BitOperations.Log2((uint)value);

        /// <summary>
        /// The number of pairs of n items, n(n-1)/2.
        /// </summary>
        public static long GetCombinationCount(int n) => (long)n * (n - 1) / 2;

        /// <summary>
        /// value rounded to digits significant digits, e.g. 1234.5 with 2 gives 1200 and 0.012345
        /// with 3 gives 0.0123.
        /// </summary>
        public static double GetNiceNumber(this double value, int digits = 1)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return value;
            double step = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) - digits + 1);
            return Math.Round(value / step, MidpointRounding.AwayFromZero) * step;
        }

        /// <summary>
        /// Like GetNiceNumber, but the last significant digit is 0 or 5, e.g. 1234 with 2 gives
        /// 1000 and 1280 with 2 gives 1500.
        /// </summary>
        public static double GetNicerNumber(double value, int digits = 1)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return value;
            double step = 5 * Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) - digits);
            return Math.Round(value / step, MidpointRounding.AwayFromZero) * step;
        }

        public static Random CreateNewRandom() => new Random();

        /// <summary>
        /// The next name of a numbered series: "name" gives "name_" + start, "name_3" gives
        /// "name_4".
        /// </summary>
        public static void nextName(ref string name, int start = 1)
        {
            int pos = name.LastIndexOf('_');
            if (pos >= 0 && pos < name.Length - 1 && int.TryParse(name.AsSpan(pos + 1), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int n))
                name = name.Substring(0, pos + 1) + (n + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
                name = name + "_" + start.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A timestamp usable in file names, e.g. "20240131_235959".
        /// </summary>
        public static string getDateTimeString(DateTime time) => time.ToString("yyyyMMdd_HHmmss", System.Globalization.CultureInfo.InvariantCulture);

        public static string GetListString<T>(IEnumerable<T> items, string separator = ", ") => string.Join(separator, items);

        /// <summary>
        /// The text from startIndex up to the first c (or the end), trimmed: "a = 1.5;" from
        /// index 3 up to ';' gives "1.5".
        /// </summary>
        public static string GetTrimmedStringToFirstOccurance(string text, char c, int startIndex)
        {
            int end = text.IndexOf(c, startIndex);
            return (end < 0 ? text.Substring(startIndex) : text.Substring(startIndex, end - startIndex)).Trim();
        }

        public static string ReplaceString(this string text, string oldValue, string newValue, StringComparison comparison)
            => ReplaceString(text, oldValue, newValue, comparison, out _);

        /// <summary>
        /// Replaces every oldValue in text by newValue, comparing as told; count says how many.
        /// </summary>
        public static string ReplaceString(string text, string oldValue, string newValue, StringComparison comparison, out int count)
        {
            count = 0;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
                return text;

            var sb = new StringBuilder(text.Length);
            int pos = 0;
            int found;
            while ((found = text.IndexOf(oldValue, pos, comparison)) >= 0)
            {
                sb.Append(text, pos, found - pos).Append(newValue);
                pos = found + oldValue.Length;
                count++;
            }
            return count == 0 ? text : sb.Append(text, pos, text.Length - pos).ToString();
        }

        /// <summary>
        /// The search patterns of a list separated by ';' or '|' ("*.tif; *.img"), trimmed and
        /// without empty ones; null for null.
        /// </summary>
        public static string[] ParseSearchPatterns(string patterns)
            => patterns?.Split(new[] { ';', '|' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary>
        /// A regex matching the whole text against a wildcard pattern ('*' any run, '?' one
        /// character, '/' either path separator: FS.GetEntriesEx matches "*/" + pattern against
        /// full paths, which are Windows paths on Windows).
        /// </summary>
        public static Regex WildCardToRegex(string pattern, RegexOptions options)
            => new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".").Replace("/", @"[\\/]") + "$", options);

        /// <summary>
        /// Splits a command line into arguments as Windows does: blanks separate, double quotes
        /// group ("a b" c gives [a b] and [c]), \" is a quote.
        /// </summary>
        public static string[] SplitCommandlineArguments(string commandLine)
        {
            var args = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false, hasArg = false;
            for (int i = 0; i < commandLine.Length; i++)
            {
                char c = commandLine[i];
                if (c == '\\' && i + 1 < commandLine.Length && commandLine[i + 1] == '"')
                {
                    current.Append('"');
                    hasArg = true;
                    i++;
                }
                else if (c == '"')
                {
                    inQuotes = !inQuotes;
                    hasArg = true;
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (hasArg)
                        args.Add(current.ToString());
                    current.Clear();
                    hasArg = false;
                }
                else
                {
                    current.Append(c);
                    hasArg = true;
                }
            }
            if (hasArg)
                args.Add(current.ToString());
            return args.ToArray();
        }

        /// <summary>
        /// The type's name as written in C#, e.g. "Dictionary&lt;String, Int32&gt;".
        /// </summary>
        public static string GetFriendlyName(Type type)
        {
            if (!type.IsGenericType)
                return type.Name;
            string name = type.Name;
            int tick = name.IndexOf('`');
            if (tick > 0)
                name = name.Substring(0, tick);
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetFriendlyName)) + ">";
        }

        /// <summary>
        /// The value of the property or field memberName of item; item itself for an empty
        /// name, null for a null item or an unknown member.
        /// </summary>
        public static object GetMemberValue(object item, string memberName)
        {
            if (item == null || string.IsNullOrEmpty(memberName))
                return item;
            var type = item.GetType();
            var prop = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
            if (prop != null)
                return prop.GetValue(item);
            return type.GetField(memberName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
        }

        /// <summary>
        /// Makes array at least minLength long: a null or shorter array is replaced by a new one
        /// (old content is not kept).
        /// </summary>
        public static void CheckCapacity<T>(ref T[] array, int minLength)
        {
            if (array == null || array.Length < minLength)
                array = new T[minLength];
        }
    }
}
