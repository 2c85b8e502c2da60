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

/// <summary>
/// An error that only carries its text, e.g. an exception's message or a sub-option the parser did not know.
/// </summary>
public sealed class MessageError : CustomError
{
	public MessageError(string message)
	{
		Message = message;
	}
}

public sealed class InvalidAppError : CustomError
{
	public InvalidAppError(string message)
	{
		Message = message;
	}
}
