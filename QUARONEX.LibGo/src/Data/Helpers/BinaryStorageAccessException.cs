/*
 * Wraps an underlying exception with a message; the only constructor requires both.
 */
using System;

namespace QUARONEX.LibGo.Data.Helpers
{
	public class BinaryStorageAccessException : Exception
	{
		public BinaryStorageAccessException(string message, Exception innerException) :
			base(message, innerException)
		{
		}
	}
}
