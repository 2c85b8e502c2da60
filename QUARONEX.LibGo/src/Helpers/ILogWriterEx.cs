/*
 * Extends ILogger with the worst level logged so far and a check that throws if there were
 * problems.
 */
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

public interface ILogWriterEx : ILogger
{
  LogLevel WorstLoggedType { get; }
  void ThrowExceptionIfProblems();
}
