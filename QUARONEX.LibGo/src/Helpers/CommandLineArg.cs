using System.Globalization;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// One keyword of a split command line with the values that followed it; Keyword is null for the
/// values given before any keyword (e.g. the files to open).
/// </summary>
public class CommandLineArg
{
	public string Keyword { get; }
	public List<string> Values { get; } = new();

	public CommandLineArg(string keyword)
	{
		Keyword = keyword;
	}

	public string GetValue(int index, string defaultValue = null)
	{
		return index < Values.Count ? Values[index] : defaultValue;
	}

	/// <summary>
	/// Values are read with the invariant culture; a value that is not a number throws.
	/// </summary>
	public double? GetDouble(int index, double? defaultValue)
	{
		return index < Values.Count ? double.Parse(Values[index], NumberStyles.Float, CultureInfo.InvariantCulture) : defaultValue;
	}
}
