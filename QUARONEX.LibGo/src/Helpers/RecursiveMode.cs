/*
 * Flags for descending into folders and zips; Default equals Recursive (Folders, 1).
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
	[Flags]
	public enum RecursiveMode
	{
		None = 0,
		Folders = 1,
		Zip = 2,
		NonRecursive = None,
		Recursive = Folders,
		ExpandZips = Zip,
		Default = Folders,
		AllZipFiles = Folders | Zip,
	}
}
