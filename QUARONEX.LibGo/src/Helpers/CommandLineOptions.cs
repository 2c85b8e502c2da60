/*
 * Splits a flat argument list into a tree of named sub-options. A token starting with the start
 * brace opens a child named by the rest of that token, and the tokens after it become the child's
 * arguments until a closing token. A token such as "{name}" makes an empty child. Split builds the
 * root and calls Consume, which recurses while every level advances one shared index, so each
 * token is read once.
 */
using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public sealed class CommandLineOptions(string? name, bool isSubOption, string startBrace, string endBrace)
{
	public const string DefaultSubOptionStartBrace = "{";
	public const string DefaultSubOptionEndBrace = "}";

	public readonly string? Name = name;
	public readonly bool IsSubOption = isSubOption;
	public readonly List<string> Arguments = [];
	public readonly List<CommandLineOptions> SubOptions = [];

	private readonly string startBrace = startBrace;
	private readonly string endBrace = endBrace;

	public static CommandLineOptions Split(IEnumerable<string> args, string startBrace = DefaultSubOptionStartBrace, string endBrace = DefaultSubOptionEndBrace)
	{
		startBrace = startBrace.Trim();
		endBrace = endBrace.Trim();

		var argArray = args.ToArray();
		// If any token is a standalone "}", only such tokens close sub-options; otherwise a token
		// such as "b}" closes one and keeps "b" as its last argument.
		bool useSimpleSubOptionEnd = argArray.Any(s => s == DefaultSubOptionEndBrace);

		CommandLineOptions rootOption = new(null, false, startBrace, endBrace);
		int index = 0;
		rootOption.Consume(useSimpleSubOptionEnd, argArray, ref index);

		return rootOption;
	}

	public void Consume(bool useSimpleSubOptionEnd, string[] args, ref int index)
	{
		while (index < args.Length)
		{
			if (args[index].StartsWith(startBrace))
			{
				var subOptionName = args[index][startBrace.Length..];
				var useCurlyBraceConcept = true;

				if (subOptionName.EndsWith(endBrace))
				{
					subOptionName = subOptionName[..^endBrace.Length];
					useCurlyBraceConcept = false;
				}

				var subOption = new CommandLineOptions(subOptionName, true, startBrace, endBrace);
				SubOptions.Add(subOption);

				if (useCurlyBraceConcept)
				{
					// Skip the opening token; the child returns with index on its closing token,
					// which the increment below then passes.
					index++;
					subOption.Consume(useSimpleSubOptionEnd, args, ref index);
				}
			}
			else
			{
				if (useSimpleSubOptionEnd && args[index] == "}")
				{
					return;
				}
				else if (!useSimpleSubOptionEnd && IsSubOption && args[index].EndsWith(endBrace))
				{
					Add(args[index][..^endBrace.Length]);
					return;
				}
				else
				{
					Add(args[index]);
				}
			}

			index++;
		}

		// Running out of tokens inside a sub-option means its closing token never came.
		if (IsSubOption)
		{
			throw new Exception("Invalid command line bracing: Last brace not closed!");
		}
	}

	internal void Add(string token)
	{
		if (!string.IsNullOrEmpty(token))
		{
			Arguments.Add(token);
		}
	}

	public bool RemoveArgument(string argToRemove, bool caseSensitive = false)
	{
		var comparison = caseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;

		var removed = false;
		for (int i = 0; i < Arguments.Count; i++)
		{
			if (Arguments[i].Equals(argToRemove, comparison))
			{
				Arguments.RemoveAt(i);
				// Step back so the element shifted into slot i is checked too, which removes every
				// match.
				i--;
				removed = true;
			}
		}

		return removed;
	}
}
