/*
 * Writes a colour as four invariant-culture numbers and parses that text back, so stored colours
 * read the same under any locale.
 */
using System.Drawing;
using System.Globalization;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Colour as text in the form "Alpha - Red - Green - Blue", e.g. "64 - 128 - 128 - 255".
/// </summary>
public static class ColorConverterHelper
{
	public static string ToString(Color color)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0} - {1} - {2} - {3}", color.A, color.R, color.G, color.B);
	}

	public static Color GetColor(string str)
	{
		// A negative number adds an extra part and is rejected here; values above 255 parse but
		// make Color.FromArgb throw.
		var parts = str.Split('-');
		if (parts.Length != 4)
			throw new FormatException($"'{str}' is not a colour of the form 'Alpha - Red - Green - Blue'.");
		return Color.FromArgb(
			int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
			int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture),
			int.Parse(parts[2].Trim(), CultureInfo.InvariantCulture),
			int.Parse(parts[3].Trim(), CultureInfo.InvariantCulture));
	}
}
