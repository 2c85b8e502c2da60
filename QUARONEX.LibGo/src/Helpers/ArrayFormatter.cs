using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Turns arrays into nested brace text such as {{1, 2}, {3, 4}} and parses that text back.
    /// </summary>
    public static class ArrayFormatter
    {
        /// <summary>
        /// Formats an array into a STYLE representation string.
        /// This method can handle both single-dimension (int[]) and multi-dimensional (int[,]) arrays.
        /// </summary>
        /// <param name="array">The array to format. Can be null.</param>
        /// <returns>A string representation in the STYLE format, or an empty STYLE if the array is null.</returns>
        public static string ToFormattedString(this Array array)
        {
            return ToFormattedString(array, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A null array gives "", but parsing "" returns null, so null round-trips. Numbers use the
        /// provider, so text written with one culture must be parsed with the same one.
        /// </summary>
        public static string ToFormattedString(this Array array, IFormatProvider formatProvider)
        {
            if (array == null)
            {
                return "";
            }

            var sb = new StringBuilder();

            // Check if it's a jagged array (array of arrays)
            if (array.GetType().GetElementType().IsArray)
            {
                AppendJaggedDimension(sb, array, formatProvider);
            }
            else // It's a standard array (single or multi-dimensional)
            {
                var indices = new int[array.Rank];
                AppendMultiDim(sb, array, 0, indices, formatProvider);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses an array from its STYLE string representation.
        /// </summary>
        /// <param name="str">The string to parse.</param>
        /// <param name="elementType">The non-array element type of the resulting array (e.g., typeof(int)).</param>
        /// <returns>The created array, or null if the input string is "null".</returns>
        public static Array ParseArrayFromString(this string str, Type elementType)
        {
            return ParseArrayFromString(str, elementType, CultureInfo.CurrentCulture);
        }

        public static Array ParseArrayFromString(this string str, Type elementType, IFormatProvider formatProvider)
        {
            // Handle "null" literal case
            if (string.IsNullOrWhiteSpace(str) || str == "null")
            {
                return null;
            }

            int position = 0;
            // Start the recursive parsing by first parsing the entire string into a nested list structure
            var parsedStructure = ParseValueRecursive(str, ref position) as List<object>;

            // Input whose top level is not a brace group gives a single value, not a list, and is
            // rejected.
            if (parsedStructure != null)
            {
                return ConvertListToMultiDimArray(parsedStructure, elementType, formatProvider);
            }

            throw new FormatException("Input string is not a valid array format. It must start with '{'.");
        }


        #region Serialization Helpers

        /// <summary>
        /// Fills indices one dimension at a time and reads values only at the last one. A 2x2 array
        /// becomes {{a, b}, {c, d}}.
        /// </summary>
        private static void AppendMultiDim(StringBuilder sb, Array array, int dimension, int[] indices, IFormatProvider formatProvider)
        {
            sb.Append('{');
            int length = array.GetLength(dimension);
            for (int i = 0; i < length; i++)
            {
                indices[dimension] = i;
                if (dimension < array.Rank - 1)
                {
                    AppendMultiDim(sb, array, dimension + 1, indices, formatProvider);
                }
                else
                {
                    object value = array.GetValue(indices);
                    AppendValue(sb, value, formatProvider);
                }

                if (i < length - 1)
                {
                    sb.Append(", ");
                }
            }
            sb.Append('}');
        }

        private static void AppendJaggedDimension(StringBuilder sb, Array array, IFormatProvider formatProvider)
        {
            sb.Append('{');
            for (int i = 0; i < array.Length; i++)
            {
                AppendValue(sb, array.GetValue(i), formatProvider);
                if (i < array.Length - 1)
                {
                    sb.Append(", ");
                }
            }
            sb.Append('}');
        }

        private static void AppendValue(StringBuilder sb, object value, IFormatProvider formatProvider)
        {
            if (value == null)
            {
                sb.Append("null");
                return;
            }

            // Quotes and backslashes are escaped so that ParseSingleValue can read them back.
            if (value is char c)
            {
                sb.Append('\'');
                switch (c)
                {
                    case '\'': sb.Append("\\'"); break;
                    case '\\': sb.Append("\\\\"); break;
                    default: sb.Append(c); break;
                }
                sb.Append('\'');
            }
            else if (value is string s)
            {
                s = s.Replace("\\", "\\\\").Replace("\"", "\\\"");
                sb.Append('"').Append(s).Append('"');
            }
            else if (value is Array nestedArray)
            {
                sb.Append(nestedArray.ToFormattedString(formatProvider)); // Recursive call for jagged arrays
            }
            else
            {
                // Any other value goes through Convert with the provider. Text that contains a
                // ',' or '}' (such as "1,5" under a culture that uses a comma) is written quoted
                // so that it is read back as one element and converted with the same provider.
                string text = Convert.ToString(value, formatProvider);
                if (text.IndexOf(',') >= 0 || text.IndexOf('}') >= 0)
                {
                    text = "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                }
                sb.Append(text);
            }
        }

        #endregion

        #region Deserialization Helpers (Revised Recursive Logic)

        /// <summary>
        /// Recursively parses a value from the string. This can be a string, char, or a nested array.
        /// It returns a List<object> to represent the nested structure.
        /// </summary>
        private static object ParseValueRecursive(string str, ref int position)
        {
            // A string that ends after whitespace makes the indexing here throw
            // IndexOutOfRangeException, not FormatException.
            SkipWhitespace(str, ref position);

            if (str[position] == '{')
            {
                position++; // Consume '{'
                var list = new List<object>();

                SkipWhitespace(str, ref position);

                // Check for empty array
                if (str[position] == '}')
                {
                    position++; // Consume '}'
                    return list;
                }

                // Parse all elements in the (potentially jagged) array
                while (position < str.Length)
                {
                    list.Add(ParseValueRecursive(str, ref position));

                    SkipWhitespace(str, ref position);
                    if (position < str.Length && str[position] == ',')
                    {
                        position++; // Consume ',' and continue to next element
                    }
                    else if (str[position] == '}')
                    {
                        position++; // Consume '}'
                        return list;
                    }
                    else
                    {
                        throw new FormatException($"Unexpected character '{str[position]}' at position {position}. Expected ',' or '}}'.");
                    }
                }
                throw new FormatException("Unexpected end of string. Missing '}'.");
            }
            else
            {
                // This is the base case: it's a single value (string, char, null, number)
                return ParseSingleValue(str, ref position);
            }
        }

        /// <summary>
        /// Parses a single, non-array value from the string.
        /// </summary>
        private static object ParseSingleValue(string str, ref int position)
        {
            SkipWhitespace(str, ref position);

            // Parse a quoted string
            if (str[position] == '"')
            {
                position++; // Consume '"'
                var sb = new StringBuilder();
                while (position < str.Length)
                {
                    char c = str[position++];
                    if (c == '"') return sb.ToString();
                    if (c == '\\' && position < str.Length)
                    {
                        sb.Append(str[position++]); // Handle escaped chars
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                throw new FormatException("Unterminated string literal.");
            }
                // Parse a quoted char
            else if (str[position] == '\'')
            {
                position++; // Consume '''
                char charValue;
                // Escapes are read without bounds checks, so a cut-off literal such as "'" throws
                // IndexOutOfRangeException.
                if (str[position] == '\\')
                {
                    position++; // Consume '\'
                    charValue = str[position++]; // Get escaped char
                }
                else
                {
                    charValue = str[position++];
                }

                if (position >= str.Length || str[position] != '\'')
                    throw new FormatException("Unterminated char literal.");
                position++; // Consume '''
                return charValue;
            }
                // Parse unquoted values (numbers, booleans, null)
            else
            {
                // Unquoted tokens run to the next ',' or '}' and are kept as trimmed text, to be
                // converted to the element type later. An empty token stays "" and fails
                // conversion.
                int start = position;
                while (position < str.Length && str[position] != ',' && str[position] != '}')
                {
                    position++;
                }

                string value = str.Substring(start, position - start).Trim();
                return value == "null" ? null : value; // Return raw string to be converted later
            }
        }

        /// <summary>
        /// Converts the intermediate List<object> structure into the final typed, multi-dimensional array.
        /// </summary>
        private static Array ConvertListToMultiDimArray(List<object> list, Type elementType, IFormatProvider formatProvider)
        {
            // The result is always rectangular. Jagged text with equal lengths becomes a
            // multidimensional array, and unequal lengths are rejected.
            var dimensions = new List<int>();
            DetermineDimensions(list, dimensions, 0);

            // This branch is never taken, because the top list always adds one dimension. "{}"
            // gives a zero-length one-dimensional array through the normal path.
            if (dimensions.Count == 0)
            {
                return Array.CreateInstance(elementType, 0);
            }

            var arrayDimensions = dimensions.ToArray();
            var resultArray = Array.CreateInstance(elementType, arrayDimensions);
            PopulateMultiDimArray(resultArray, elementType, list, new int[arrayDimensions.Length], 0, formatProvider);

            return resultArray;
        }

        private static void DetermineDimensions(List<object> list, List<int> dimensions, int level)
        {
            if (level >= dimensions.Count)
            {
                dimensions.Add(list.Count);
            }
            else if (dimensions[level] != list.Count)
            {
                throw new FormatException("Inconsistent array dimensions. Sub-arrays at the same level must have the same length to form a multi-dimensional array.");
            }

            // Only the first element decides whether a level holds lists. Mixing values and lists
            // throws.
            if (list.Count > 0 && list[0] is List<object>)
            {
                foreach (var item in list)
                {
                    if (!(item is List<object> subList))
                    {
                        throw new FormatException("Inconsistent array structure: all elements at a given level must be either values or lists.");
                    }
                    DetermineDimensions(subList, dimensions, level + 1);
                }
            }
        }

        private static void PopulateMultiDimArray(Array targetArray, Type elementType, List<object> list, int[] indices, int dimension, IFormatProvider formatProvider)
        {
            if (list.Count == 0) return; // Handle empty dimensions

            for (int i = 0; i < list.Count; i++)
            {
                indices[dimension] = i;
                if (dimension < targetArray.Rank - 1)
                {
                    PopulateMultiDimArray(targetArray, elementType, (List<object>)list[i], indices, dimension + 1, formatProvider);
                }
                else
                {
                    object rawValue = list[i];
                    // A null element is skipped, so the slot keeps the default of elementType,
                    // such as 0 for int. A quoted string or char is also passed through
                    // ChangeType.
                    if (rawValue != null)
                    {
                        object convertedValue = Convert.ChangeType(rawValue, elementType, formatProvider);
                        targetArray.SetValue(convertedValue, indices);
                    }
                }
            }
        }

        #region Tokenizer Helpers

        private static void SkipWhitespace(string str, ref int position)
        {
            while (position < str.Length && char.IsWhiteSpace(str[position]))
            {
                position++;
            }
        }

        #endregion

        #endregion
    }
}
