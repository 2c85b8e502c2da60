using System.Globalization;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Compares strings the way people read them: runs of digits compare by their number, so "Set 2"
/// sorts before "Set 10"; other characters compare ignoring case.
/// </summary>
public static class StringLogicalComparer
{
	public static int Compare(string? x, string? y)
	{
		if (ReferenceEquals(x, y))
			return 0;
		if (x == null)
			return -1;
		if (y == null)
			return 1;

		int ix = 0, iy = 0;
		while (ix < x.Length && iy < y.Length)
		{
			if (char.IsDigit(x[ix]) && char.IsDigit(y[iy]))
			{
				int sx = ix, sy = iy;
				while (ix < x.Length && char.IsDigit(x[ix])) ix++;
				while (iy < y.Length && char.IsDigit(y[iy])) iy++;
				var nx = x.AsSpan(sx, ix - sx).TrimStart('0');
				var ny = y.AsSpan(sy, iy - sy).TrimStart('0');
				if (nx.Length != ny.Length)
					return nx.Length.CompareTo(ny.Length);
				int c = nx.SequenceCompareTo(ny);
				if (c != 0)
					return c;
			}
			else
			{
				int c = char.ToUpperInvariant(x[ix]).CompareTo(char.ToUpperInvariant(y[iy]));
				if (c != 0)
					return c;
				ix++;
				iy++;
			}
		}
		return (x.Length - ix).CompareTo(y.Length - iy);
	}

	/// <summary>
	/// Two strings that both parse as invariant numbers compare by value, others logically.
	/// </summary>
	public static int CompareCheckNumInvariant(string? x, string? y)
	{
		if (double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
			&& double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out var dy))
			return dx.CompareTo(dy);
		return Compare(x, y);
	}

	/// <summary>
	/// Version strings ("1.4.10" after "1.4.9") compare part by part by number.
	/// </summary>
	public static int CompareVersionStrings(string? x, string? y)
	{
		return Compare(x, y);
	}
}
