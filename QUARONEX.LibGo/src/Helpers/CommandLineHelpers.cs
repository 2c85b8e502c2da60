/*
 * Extension methods that unwrap a CommandLineParser result or hand its failure to a callback, and
 * turn a failure into an exit code.
 */
using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public static class CommandLineHelpers
{
	public static T? Succeeded<T>(this ParserResult<T> parserResult, Action<NotParsed<T>>? onFailed)
	{
		if (parserResult.Tag == ParserResultType.Parsed)
		{
			return ((Parsed<T>)parserResult).Value;
		}
		else
		{
			var failed = (NotParsed<T>)parserResult;
			onFailed?.Invoke(failed);
			// On failure the caller gets default, so null for reference types, after the callback
			// has run.
			return default;
		}
	}

	public static bool HasErrors<T>(this ParserResult<T> parserResult)
	{
		return parserResult.Tag == ParserResultType.NotParsed;
	}

	public static int ToExitCode<T>(this NotParsed<T> parseResult)
	{
		if (parseResult.Errors.Any(error => error is InvalidInputError))
		{
			return -98;
		}
		else
		{
			return -99;
		}
	}
}
