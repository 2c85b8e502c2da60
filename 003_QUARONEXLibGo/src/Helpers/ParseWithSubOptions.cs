using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public static class ParseWithSubOptions
{
	public static ParserResult<T> ParseArguments<T>(this Parser parser, T instance, CommandLineOptions commandLine, Disposables disposables)
	{
		ParserResult<T> result = parser.ParseArguments<T>(instance, commandLine.Arguments);
		disposables.AddRange(result.DisposableOptions);

		SubOptionsParser subOptionParser = new(instance!.GetType());
		// Sub-groups are ignored when the type has no sub-option properties.
		if (subOptionParser.Properties.Count > 0)
		{
			List<Error> errors = [];
			foreach (CommandLineOptions subOption in commandLine.SubOptions)
			{
				ParserResult<object> subOptionResult = subOptionParser.ParseSubOption(parser, subOption, disposables);
				if (subOptionResult.HasErrors())
				{
					var failed = (NotParsed<object>)subOptionResult;
					errors.AddRange(failed.Errors);
				}
			}

			// Runs even when errors exist, so properties are set from whatever sub-options parsed.
			subOptionParser.SetSubOptionProperties(instance, errors);

			if (errors.Count > 0)
			{
				if (result.Tag == ParserResultType.NotParsed)
				{
					return result.ToNotParsed<T, T>(errors.ToArray());
				}
				else
				{
					// A successful main parse still fails if any sub-option failed.
					return NotParsed<T>.FromErrorList(result.CurrentType, [.. errors]);
				}
			}
		}

		return result;
	}
}
