using System.Text;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Splits command line arguments by the registered keywords: each keyword takes the values up to
/// the next keyword. Only registered keywords count, so values such as "-5" stay values.
/// </summary>
public class CommandLineArgsSplitter
{
	private readonly List<string> keywords = new();

	public void AddArg(string keyword)
	{
		keywords.Add(keyword);
	}

	/// <summary>
	/// Keywords match case-insensitively and are returned as registered. Values before the first
	/// keyword form an entry with a null keyword.
	/// </summary>
	public List<CommandLineArg> Split(string[] args)
	{
		var result = new List<CommandLineArg>();
		CommandLineArg current = null;
		foreach (string arg in args)
		{
			string keyword = keywords.FirstOrDefault(k => string.Equals(k, arg, StringComparison.OrdinalIgnoreCase));
			if (keyword != null)
			{
				current = new CommandLineArg(keyword);
				result.Add(current);
			}
			else
			{
				if (current == null)
				{
					current = new CommandLineArg(null);
					result.Add(current);
				}
				current.Values.Add(arg);
			}
		}
		return result;
	}

	/// <summary>
	/// Splits a command line the way Windows programs do: blanks separate arguments except inside
	/// quotes, \" is a literal quote and backslashes count only before a quote.
	/// </summary>
	public static List<string> SplitCommandLine(string commandLine)
	{
		var result = new List<string>();
		var sb = new StringBuilder();
		bool inQuotes = false, hasArg = false;
		for (int i = 0; i < commandLine.Length; i++)
		{
			char c = commandLine[i];
			if (c == '\\')
			{
				int n = 0;
				while (i < commandLine.Length && commandLine[i] == '\\') { n++; i++; }
				if (i < commandLine.Length && commandLine[i] == '"')
				{
					sb.Append('\\', n / 2);
					if (n % 2 == 1)
						sb.Append('"');
					else
						i--;
				}
				else
				{
					sb.Append('\\', n);
					i--;
				}
				hasArg = true;
			}
			else if (c == '"')
			{
				inQuotes = !inQuotes;
				hasArg = true;
			}
			else if (!inQuotes && (c == ' ' || c == '\t'))
			{
				if (hasArg)
					result.Add(sb.ToString());
				sb.Clear();
				hasArg = false;
			}
			else
			{
				sb.Append(c);
				hasArg = true;
			}
		}
		if (hasArg)
			result.Add(sb.ToString());
		return result;
	}

	/// <summary>
	/// Joins arguments into one command line that SplitCommandLine splits back into the same
	/// arguments.
	/// </summary>
	public static string JoinCommandline(string[] args)
	{
		var sb = new StringBuilder();
		foreach (string arg in args)
		{
			if (sb.Length > 0)
				sb.Append(' ');
			if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
			{
				sb.Append(arg);
				continue;
			}
			sb.Append('"');
			int backslashes = 0;
			foreach (char c in arg)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				// Backslashes before a quote are doubled and the quote escaped.
				sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				sb.Append(c);
			}
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
		}
		return sb.ToString();
	}
}
