namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Lets code log a caught exception as <c>ex.LogError()</c>; it goes to <see cref="GlobalLog"/>.
/// </summary>
public static class ExceptionLogExtensions
{
	public static void LogError(this Exception exc) => GlobalLog.LogError(exc);
}
