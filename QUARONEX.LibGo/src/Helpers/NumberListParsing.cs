using System;
using System.Globalization;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Reads lists of numbers written as text separated by white space (as in XML list values, e.g.
/// "1 2.5 -3"), in the invariant culture.
/// </summary>
public static class NumberListParsing
{
    private static readonly char[] separators = [' ', '\t', '\r', '\n'];

    public static float[] ParseFloats(this string text)
    {
        var parts = (text ?? string.Empty).Split(separators, StringSplitOptions.RemoveEmptyEntries);
        var result = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            result[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
        return result;
    }

    public static int[] ParseIntegers(this string text)
    {
        var parts = (text ?? string.Empty).Split(separators, StringSplitOptions.RemoveEmptyEntries);
        var result = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            result[i] = int.Parse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture);
        return result;
    }
}
