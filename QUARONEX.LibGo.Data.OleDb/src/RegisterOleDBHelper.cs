/*
 * Registers the OleDB connection provider only on Windows 7 or later and reports whether it did
 * so.
 */
using System;

namespace QUARONEX.LibGo.Data.OleDb
{
	public static class RegisterOleDBHelper
	{
		public static bool RegisterIfSupported()
		{
			if (OperatingSystem.IsWindowsVersionAtLeast(7))
			{
				Feature.WrappedDBConnection.AddConnectionProvider(new WrappedOleDBConnectionProvider());
				return true;
			}
			return false;
		}
	}
}
