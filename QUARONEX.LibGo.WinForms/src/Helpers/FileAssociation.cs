/*
 * Registers a file extension for the current user: extension to ProgID, and ProgID to description,
 * icon and open command. It does this only when IsAssociated finds the registry does not already
 * match, and then notifies the shell.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;
using Microsoft.Win32;

namespace QUARONEX.LibGo.WinForms.Helpers;

public static class FileAssociation
{
	private const int SHCNE_ASSOCCHANGED = 134217728;

	private const int SHCNF_FLUSH = 4096;

	[DllImport("Shell32.dll")]
	private static extern int SHChangeNotify(int eventId, int flags, nint item1, nint item2);

	public static void Associate(string extension, string progID, string description, string icon, string application)
	{
		// Nothing is written when the ProgID or extension is null or empty, or when every supplied
		// value is already in place.
		if (!string.IsNullOrEmpty(progID) && !string.IsNullOrEmpty(extension) && !IsAssociated(extension, progID, description, icon, application))
		{
			try
			{
				// Any existing extension and ProgID trees under the classes root are removed
				// first. Failures, such as a missing key, are ignored.
				Registry.ClassesRoot.DeleteSubKeyTree(extension);
			}
			catch
			{
			}
			try
			{
				Registry.ClassesRoot.DeleteSubKeyTree(progID);
			}
			catch
			{
			}
			using RegistryKey classesKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Classes");
			using (RegistryKey extensionKey = classesKey.CreateSubKey(extension))
			{
				extensionKey.SetValue(null, progID);
			}
			using (RegistryKey progIdKey = classesKey.CreateSubKey(progID))
			{
				if (description != null)
				{
					progIdKey.SetValue(null, description);
				}
				if (icon != null)
				{
					using RegistryKey iconKey = progIdKey.CreateSubKey("DefaultIcon");
					iconKey.SetValue(null, "\"" + icon + "\"");
				}
				if (application != null)
				{
					using RegistryKey commandKey = progIdKey.CreateSubKey("Shell\\Open\\Command");
					// The quoted application path followed by a quoted %1 forms the open command
					// for the clicked file.
					commandKey.SetValue(null, "\"" + application + "\" \"%1\"");
				}
			}
			// Notifies the shell that file associations changed, so icons and open actions are
			// refreshed.
			SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);
		}
	}

	/// <summary>
	/// Compares the current user's class keys with the exact strings Associate would write. A null
	/// description, icon or application is not checked. Any exception is logged and counts as not
	/// associated.
	/// </summary>
	public static bool IsAssociated(string extension, string progID, string description, string icon, string application)
	{
		try
		{
			using RegistryKey classesKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes");
			if (classesKey == null)
			{
				return false;
			}
			using (RegistryKey extensionKey = classesKey.OpenSubKey(extension))
			{
				if (extensionKey == null || extensionKey.GetValue(null) as string != progID)
				{
					return false;
				}
			}
			using RegistryKey progIdKey = classesKey.OpenSubKey(progID);
			if (progIdKey == null)
			{
				return false;
			}
			if (description != null && progIdKey.GetValue(null) as string != description)
			{
				return false;
			}
			if (icon != null)
			{
				using RegistryKey iconKey = progIdKey.OpenSubKey("DefaultIcon");
				if (iconKey == null || iconKey.GetValue(null) as string != "\"" + icon + "\"")
				{
					return false;
				}
			}
			if (application != null)
			{
				using RegistryKey commandKey = progIdKey.OpenSubKey("Shell\\Open\\Command");
				if (commandKey == null || commandKey.GetValue(null) as string != "\"" + application + "\" \"%1\"")
				{
					return false;
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			GlobalLog.LogWarning(ex);
			return false;
		}
	}
}
