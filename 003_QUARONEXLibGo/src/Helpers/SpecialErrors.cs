using CommandLine;

namespace QUARONEX.LibGo.Helpers;

public sealed class InvalidInputError : CustomError
{
	public InvalidInputError(string message)
	{
		Message = message;
	}

	public static InvalidInputError FromFileCheck(string fixedPath, string optionName)
	{
		// The option clause appears only when optionName has non-whitespace text.
		return new($"The specified file or directory \"{fixedPath}\"{(string.IsNullOrWhiteSpace(optionName) ? string.Empty : " for option \"" + optionName + "\"")} could not be resolved.");
	}

	/// <summary>
	/// Lets a plain message string stand wherever an InvalidInputError is expected.
	/// </summary>
	public static implicit operator InvalidInputError(string message)
	{
		return new InvalidInputError(message);
	}
}

public sealed class InvalidAppError : CustomError
{
	public InvalidAppError(string message)
	{
		Message = message;
	}
}
