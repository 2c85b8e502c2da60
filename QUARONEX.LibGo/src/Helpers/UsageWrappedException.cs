namespace QUARONEX.LibGo.Helpers;

using System;

/// <summary>
/// An exception that indicates that a resource was already used by an owned- or shared usage.
/// </summary>

public class UsageWrappedException
	: Exception
{
	/// <summary>
	/// Initializes a new instance of the <see cref="UsageWrappedException"/> class.
	/// </summary>
	/// <param name="message">The exception message.</param>
	public UsageWrappedException(string message)
		: base(message)
	{
	}
}
