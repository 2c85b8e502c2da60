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

	/// <summary>
	/// Writes the association under HKCU\Software\Classes only when it differs from what is already
	/// there, so unchanged calls cause no registry writes or shell refresh.
	/// </summary>
	public static void Associate(string extension, string progID, string description, string icon, string application)
	{
		if (!string.IsNullOrEmpty(progID) && !string.IsNullOrEmpty(extension) && !IsAssociated(extension, progID, description, icon, application))
		{
			try
			{
				// Deletes via the merged ClassesRoot view to remove older per-user entries.
				// Failures such as a missing key or no rights to machine keys are ignored.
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
			using RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Classes");
			using (RegistryKey registryKey2 = registryKey.CreateSubKey(extension))
			{
				registryKey2.SetValue(null, progID);
			}
			using (RegistryKey registryKey3 = registryKey.CreateSubKey(progID))
			{
				if (description != null)
				{
					registryKey3.SetValue(null, description);
				}
				if (icon != null)
				{
					using RegistryKey registryKey4 = registryKey3.CreateSubKey("DefaultIcon");
					registryKey4.SetValue(null, "\"" + icon + "\"");
				}
				if (application != null)
				{
					using RegistryKey registryKey5 = registryKey3.CreateSubKey("Shell\\Open\\Command");
					registryKey5.SetValue(null, "\"" + application + "\" \"%1\"");
				}
			}
			// Tells Explorer that associations changed, so icons and open commands refresh without
			// a logoff.
			SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_FLUSH, IntPtr.Zero, IntPtr.Zero);
		}
	}

	/// <summary>
	/// A null description, icon or application is not compared. Any registry error is logged and
	/// counts as not associated.
	/// </summary>
	public static bool IsAssociated(string extension, string progID, string description, string icon, string application)
	{
		try
		{
			using RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes");
			if (registryKey == null)
			{
				return false;
			}
			using (RegistryKey registryKey2 = registryKey.OpenSubKey(extension))
			{
				if (registryKey2 == null || registryKey2.GetValue(null) as string != progID)
				{
					return false;
				}
			}
			using RegistryKey registryKey3 = registryKey.OpenSubKey(progID);
			if (registryKey3 == null)
			{
				return false;
			}
			if (description != null && registryKey3.GetValue(null) as string != description)
			{
				return false;
			}
			if (icon != null)
			{
				using RegistryKey registryKey4 = registryKey3.OpenSubKey("DefaultIcon");
				if (registryKey4 == null || registryKey4.GetValue(null) as string != "\"" + icon + "\"")
				{
					return false;
				}
			}
			if (application != null)
			{
				using RegistryKey registryKey5 = registryKey3.OpenSubKey("Shell\\Open\\Command");
				if (registryKey5 == null || registryKey5.GetValue(null) as string != "\"" + application + "\" \"%1\"")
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
