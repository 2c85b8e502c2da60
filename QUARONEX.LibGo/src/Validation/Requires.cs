/*
 * Argument checks that throw standard exceptions: NotNull throws ArgumentNullException for a null
 * reference, and Range throws ArgumentOutOfRangeException when its condition is false. The throws
 * sit in separate helper methods, and every method is marked to be stepped over in the debugger.
 * The ValidatedNotNull attribute marks the parameter that NotNull checks.
 */
using System;
using System.Diagnostics;

namespace QUARONEX.LibGo.Validation;

// https://github.com/dotnet/runtime/issues/56618

[AttributeUsage(AttributeTargets.Parameter)]
sealed class ValidatedNotNullAttribute : Attribute
{
}

internal static class Requires
{
    /// <summary>
    /// Requires that an argument is not null.
    /// </summary>
    [DebuggerStepThrough]
    public static void NotNull<T>([ValidatedNotNull] T value, string parameterName)
        where T : class
    {
        if (value is null)
        {
            FailArgumentNullException(parameterName);
        }
    }

    [DebuggerStepThrough]
    private static void FailArgumentNullException(string parameterName)
    {
        throw new ArgumentNullException(parameterName);
    }

    /// <summary>
    /// Requires a specific condition.
    /// </summary>
    [DebuggerStepThrough]
    public static void Range(bool condition, string parameterName, string? message = null)
    {
        if (!condition)
        {
            FailRange(parameterName, message);
        }
    }

    [DebuggerStepThrough]
    public static void FailRange(string parameterName, string? message = null)
    {
        // A null or empty message uses the exception's default text rather than an empty one.
        if (string.IsNullOrEmpty(message))
        {
            throw new ArgumentOutOfRangeException(parameterName);
        }
        else
        {
            throw new ArgumentOutOfRangeException(parameterName, message);
        }
    }
}
