/*
 * Extension helpers for types, strings, number conversion, raster pixel type names and file
 * searches with wildcard paths. The file search splits a pattern at the path separators and
 * resolves it one token at a time, treating a token with an extension as a file pattern and any
 * other token as a directory pattern.
 */
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace QUARONEX.LibGo.Helpers
{
    public static class MixedHelpers
    {
        /// <summary>
        /// True only for List&lt;T&gt; itself, not for types derived from it or for other generic
        /// collections.
        /// </summary>
        public static bool IsGenericList(this Type type)
        {
            return type.IsGenericType && typeof(List<>) == type.GetGenericTypeDefinition();
        }

        /// <summary>
        /// A null or empty value gives the default, and a null default gives the empty string.
        /// </summary>
        public static string WithDefault(this string value, string defaultValue = null)
        {
            defaultValue = defaultValue ?? string.Empty;
            if (!string.IsNullOrEmpty(value))
                return value;
            else
                return defaultValue;
        }

        /// <summary>
        /// Decides by extension only, so a directory named "a.b" counts as a file.
        /// </summary>
        private static bool IsFile(this string path)
        {
            return !string.IsNullOrEmpty(Path.GetExtension(path));
        }

        private static IList<string> GetAccessibleFilesEx(string basePath, string[] tokens, bool first = true)
        {
            List<string> results = new List<string>();
            if (tokens.Length == 0)
                return results;

            string currentPath = tokens.First();
            if (Path.Combine(basePath, currentPath).IsFile())
            {
                results.AddRange(FileHelpers.GetAccessibleFiles(basePath, currentPath, SearchOption.TopDirectoryOnly));
            }
            else
            {
                EnumerationOptions options = new EnumerationOptions()
                {
                    IgnoreInaccessible = true,
                };
                List<string> directories = new List<string>();
                if (first)
                {
                    options.RecurseSubdirectories = true;
                    directories.Add(basePath);
                    directories.AddRange(Directory.EnumerateDirectories(basePath, currentPath, options));
                }
                else
                {
                    options.RecurseSubdirectories = false;
                    directories.AddRange(Directory.EnumerateDirectories(basePath, currentPath, options));
                }
                string[] rest = tokens.Skip(1).ToArray();
                foreach (string directory in directories)
                {
                    results.AddRange(GetAccessibleFilesEx(directory, rest, false));
                }
            }
            return results;
        }

        /// <summary>
        /// Splits on both separator characters. A pattern with no separator is searched through all
        /// subdirectories.
        /// </summary>
        public static IList<string> GetAccessibleFilesEx(DirectoryInfo basePath, string searchPattern)
        {
            string[] tokens = searchPattern.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            if (tokens.Length == 1)
                return FileHelpers.GetAccessibleFiles(basePath.FullName, tokens.First(), SearchOption.AllDirectories);
            return GetAccessibleFilesEx(basePath.FullName, tokens);
        }

        /// <summary>
        /// Escapes the pattern, then turns the escaped ? and * back into wildcards and anchors both
        /// ends. For example, "a*.t?t" becomes "^a.*\.t.t$".
        /// </summary>
        private static string ToRegex(this string value)
        {
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

        /// <summary>
        /// Matching ignores case.
        /// </summary>
        public static bool IsWildcardMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern.ToRegex(), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Type.GetTypeCode reports an enum's underlying type, so enums count as integers. Char and
        /// Boolean do not.
        /// </summary>
        public static bool IsInteger(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Decimal counts as floating point here.
        /// </summary>
        public static bool IsFloatingPoint(this Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsNumber(this Type type)
        {
            return type.IsInteger() || type.IsFloatingPoint();
        }

        public static bool IsNullable(this Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// A nullable target maps null or blank text to null, then converts to the underlying type.
        /// Numbers are converted with the invariant culture.
        /// </summary>
        public static object ChangeTypeEx(this object value, Type targetType)
        {
            if (targetType.IsNullable())
            {
                if (value == null || (value is string str && string.IsNullOrWhiteSpace(str)))
                    return null;

                targetType = Nullable.GetUnderlyingType(targetType);
            }

            if (targetType.IsNumber())
            {
                // Strips units and other text. For example, "12.7 m" becomes "12.7", and "-3 kg"
                // becomes "-3".
                string valStr = Convert.ToString(value, CultureInfo.InvariantCulture);
                // remove any unit or xtra strings from float value
                valStr = new string(valStr.Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());

                // Text with no digits left becomes an empty string, which decimal.Parse rejects
                // with a FormatException.
                if (targetType.IsInteger())
                {
                    // avoid InvalidCastException e.g. convert a float to an int
                    decimal tmpVal = decimal.Parse(valStr, NumberFormatInfo.InvariantInfo);
                    // Rounds half to even and converts straight to the target type. For example,
                    // 2.5 gives 2 and 3.5 gives 4. Values outside the target range overflow.
                    return Convert.ChangeType(Math.Round(tmpVal), targetType);
                }

                // For a floating-point target, text that parses as it stands is used unchanged.
                // For example, "1,234.5" is accepted with thousands separators. Text such as "3.5
                // kg" uses the stripped "3.5".
                if (value is string rawStr && !double.TryParse(rawStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
                    return Convert.ChangeType(valStr, targetType, CultureInfo.InvariantCulture);
            }

            // Floating-point targets receive the original value unless it is a string that does
            // not parse as is.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pixel types missing from the map get "Unknown".
        /// </summary>
        public static string ToInvariantString(this RasterPixelType pixelType)
        {
            if (pixelTypeMap.TryGetValue(pixelType, out string mapValue))
                return mapValue;
            else
                return "Unknown";  /* this should never occur */
        }

        public static double Square(this double value)
        {
            return value * value;
        }

        /// <summary>
        /// Both sides are upper-cased with the invariant culture, so no culture-specific casing
        /// applies.
        /// </summary>
        public static bool ContainsNoCase(this string str, string token)
        {
            return str.ToUpperInvariant().Contains(token.ToUpperInvariant());
        }

        /// <summary>
        /// The array as T[]; an array of another element type (e.g. object[] of boxed T) is copied.
        /// </summary>
        public static T[] GetTypedArray<T>(this Array arr)
        {
            // An array whose element type is already T is returned as it is, not copied.
            if (arr is T[] typed)
                return typed;
            var res = new T[arr.Length];
            Array.Copy(arr, res, arr.Length);
            return res;
        }

        /// <summary>
        /// The text from start on, without leading blanks, up to the next blank: "X=  1.5 m" from 2 gives "1.5".
        /// </summary>
        public static string GetTrimmedStringToFirstSpace(this string str, int start)
        {
            // A start past the end of the string throws.
            var rest = str.Substring(start).TrimStart();
            int end = rest.IndexOf(' ');
            return end < 0 ? rest.TrimEnd() : rest.Substring(0, end);
        }

        public static string RemoveWhitespace(this string str)
        {
            return new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Index of the first c outside quote pairs (-1 if none): '.' in "\"a.b\".c" gives 5.
        /// </summary>
        public static int GetFirstIndextOfNotWithin(this string str, char c, char quote)
        {
            // Each quote character flips the inside-quotes state, so an unmatched quote hides
            // everything after it.
            bool within = false;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == quote)
                    within = !within;
                else if (str[i] == c && !within)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Replaces oldValue only where it is not part of a longer word: "@p1" is not replaced in "@p10".
        /// </summary>
        public static string ReplaceWholeWord(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            static bool isWordChar(char ch) => char.IsLetterOrDigit(ch) || ch == '_';
            var sb = new System.Text.StringBuilder();
            int start = 0;
            int index;
            while ((index = str.IndexOf(oldValue, start, comparison)) >= 0)
            {
                int end = index + oldValue.Length;
                // An edge is checked only when oldValue's own character at that edge is a word
                // character. In "@p1+@p10", the first "@p1" is replaced because '+' follows it.
                // The second is kept because '0' follows it.
                bool wholeWord = (index == 0 || !isWordChar(oldValue[0]) || !isWordChar(str[index - 1]))
                                 && (end == str.Length || !isWordChar(oldValue[^1]) || !isWordChar(str[end]));
                sb.Append(str, start, index - start).Append(wholeWord ? newValue : oldValue);
                start = end;
            }
            return sb.Append(str, start, str.Length - start).ToString();
        }

        /// <summary>
        /// Upper-case hex digits, two per byte: { 1, 171 } gives "01AB".
        /// </summary>
        public static string BytesToHex(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        /// <summary>
        /// Interfaces are abstract, so they give false. A public parameterless constructor is
        /// required.
        /// </summary>
        public static bool CanBeConstructed(this Type type)
        {
            if (type.IsAbstract)
                return false;
            if (type.GetConstructor(Type.EmptyTypes) == null)
                return false;

            return true;
        }

        /// <summary>
        /// Display names used by ToInvariantString.
        /// </summary>
        private static readonly IDictionary<RasterPixelType, string> pixelTypeMap = new Dictionary<RasterPixelType, string>()
            {
                { RasterPixelType.PT_CHAR, "8 Bit Integer" },
                { RasterPixelType.PT_DOUBLE, "64 Bit Floating Point" },
                { RasterPixelType.PT_FLOAT, "32 Bit Floating Point" },
                { RasterPixelType.PT_Int64, "64 Bit Integer" },
                { RasterPixelType.PT_LONG, "32 Bit Integer" },
                { RasterPixelType.PT_SHORT, "16 Bit Integer" },
                { RasterPixelType.PT_U1, "1 Bit Unsigned" },
                { RasterPixelType.PT_U2, "2 Bit Unsigned" },
                { RasterPixelType.PT_U4, "4 Bit Unsigned" },
                { RasterPixelType.PT_UCHAR, "8 Bit Unsigned" },
                { RasterPixelType.PT_UInt64, "64 Bit Unsigned" },
                { RasterPixelType.PT_ULONG, "32 Bit Unsigned" },
                { RasterPixelType.PT_USHORT, "16 Bit Unsigned" },
                { RasterPixelType.PT_UNKNOWN, "Unknown" },
            };
    }
}
