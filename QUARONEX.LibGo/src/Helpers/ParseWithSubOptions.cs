using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public static class ParseWithSubOptions
{
	/// <summary>
	/// Parses the arguments into the given instance and its sub-options; returns the errors of both, empty when
	/// everything parsed.
	/// </summary>
	public static List<Error> ParseArguments<T>(this Parser parser, T instance, CommandLineOptions commandLine, Disposables disposables)
	{
		ParserResult<T> result = parser.ParseArguments<T>(() => instance, commandLine.Arguments);
		disposables.AddRange(result.DisposableOptions);

		List<Error> errors = [.. result.Errors];
		SubOptionsParser subOptionParser = new(instance!.GetType());
		// Sub-groups are ignored when the type has no sub-option properties.
		if (subOptionParser.Properties.Count > 0)
		{
			foreach (CommandLineOptions subOption in commandLine.SubOptions)
			{
				errors.AddRange(subOptionParser.ParseSubOption(parser, subOption, disposables));
			}

			// Runs even when errors exist, so properties are set from whatever sub-options parsed.
			subOptionParser.SetSubOptionProperties(instance, errors);
		}

		// A successful main parse still fails if any sub-option failed.
		return errors;
	}
}
