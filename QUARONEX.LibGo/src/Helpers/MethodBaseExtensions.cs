/*
 * Invokes methods by reflection while letting callers catch the invoked method's own exceptions
 * rather than TargetInvocationException.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace QUARONEX.LibGo.Helpers
{
	public static class MethodBaseExtensions
	{
		/// <summary>
		/// Exception transparent Invoke
		/// </summary>
		public static object InvokeEx(this MethodBase method, object obj, params object[] parameters)
		{
			try
			{
				return method.Invoke(obj, parameters);
			}
			catch (TargetInvocationException exception)
			{
				if (exception.InnerException != null)
				{
					// Rethrows the inner exception and keeps its original stack trace.
					ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
				}

				throw;
			}
		}
	}
}
