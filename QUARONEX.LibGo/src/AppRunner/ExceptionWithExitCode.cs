/*
 * Exception that carries an integer exit code with its message, and can also wrap an inner
 * exception.
 */
using System;

namespace QUARONEX.LibGo.AppRunner;

public class ExceptionWithExitCode : Exception
{
    public int ExitCode { get; }

    public ExceptionWithExitCode(string message, int exitCode) : base(message)
    {
        ExitCode = exitCode;
    }

    public ExceptionWithExitCode(string message, Exception innerException, int exitCode)
        : base(message, innerException)
    {
        ExitCode = exitCode;
    }
}
