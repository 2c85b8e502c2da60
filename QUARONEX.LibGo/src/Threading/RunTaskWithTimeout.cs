namespace QUARONEX.LibGo.Threading;

/// <summary>
/// Runs a function on the thread pool and waits for it at most the given time, so a slow call
/// (network share, proxy lookup, profile folder) cannot block the caller.
/// </summary>
public static class RunTaskWithTimeout
{
	/// <summary>
	/// Returns the function's result, or default(T) when it does not finish within timeoutMs
	/// milliseconds or throws.
	/// </summary>
	public static T Run<T>(Func<T> func, int timeoutMs)
	{
		var task = Task.Run(func);
		try
		{
			if (task.Wait(timeoutMs))
				return task.Result;
		}
		catch (AggregateException)
		{
		}
		return default;
	}
}
