/*
 * Expands partial connection text into a full connection string prefixed with "OleDB:", the marker
 * this provider looks for. Text that already has the prefix is returned as is, and text starting
 * with a known ACE or Jet provider just gets the prefix. Otherwise an existing path ending in
 * .mdb, .accdb or .xls gets a generated provider and Data Source. Anything else comes back
 * unchanged with false.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.OleDb
{
	public static class OleDbConnectionHelpers
	{
		public static bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
		{
			if (partialConnectionString.StartsWith("OleDB:", StringComparison.InvariantCultureIgnoreCase))
			{
				fullConnectionString = partialConnectionString;
				return true;
			}
			if (partialConnectionString.StartsWith("Provider=Microsoft.ACE.OLEDB.12.0", StringComparison.InvariantCultureIgnoreCase) ||
					partialConnectionString.StartsWith("Provider=Microsoft.Jet.OLEDB.4.0", StringComparison.InvariantCultureIgnoreCase))
			{
				fullConnectionString = "OleDB:" + partialConnectionString;
				return true;
			}
			try
			{
				if (partialConnectionString.EndsWith(".mdb", StringComparison.InvariantCultureIgnoreCase) &&
						FileHelpers.CheckFileExists(partialConnectionString, 500))
				{
					// The provider depends on process bitness: ACE for 64-bit processes, Jet
					// otherwise.
					if (Environment.Is64BitProcess)
					{
						fullConnectionString = "OleDB:Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + partialConnectionString + ";";
					}
					else
					{
						fullConnectionString = "OleDB:Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + partialConnectionString + ";";
					}
					return true;
				}
			}
			catch { }
			// Exceptions from the existence check are swallowed, so the next extension is still
			// tried.
			try
			{
				if (partialConnectionString.EndsWith(".accdb", StringComparison.InvariantCultureIgnoreCase) &&
						FileHelpers.CheckFileExists(partialConnectionString, 500))
				{
					fullConnectionString = "OleDB:Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + partialConnectionString + ";";
					return true;
				}
			}
			catch { }
			try
			{
				if (partialConnectionString.EndsWith(".xls", StringComparison.InvariantCultureIgnoreCase) &&
						System.IO.File.Exists(partialConnectionString))
				{
					if (Environment.Is64BitProcess)
					{
						// HDR=YES makes the Excel driver treat the first sheet row as column
						// names.
						fullConnectionString = "OleDB:Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" +
							partialConnectionString + ";Extended Properties=\"Excel 12.0; HDR = YES\";";
					}
					else
					{
						fullConnectionString = "OleDB:Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
							partialConnectionString + ";Extended Properties=\"Excel 8.0; HDR = Yes; IMEX = 1\";";
					}
					return true;
				}
			}
			catch { }
			// Unrecognized input is passed through unchanged and reported with false.
			fullConnectionString = partialConnectionString;
			return false;
		}
	}
}
