/*
 * Reads one value from a key under HKEY_LOCAL_MACHINE, opened read-only, and returns an empty
 * string when the key cannot be opened.
 */
using Microsoft.Win32;

namespace QUARONEX.LibGo.WinForms.Helpers;

public static class RegistryHelpers
{
    public static string ReadRegistry(string sKey, string item)
    {
        RegistryKey key;
        string s;
        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sKey, false);
        if (key == null) return string.Empty;
        s = (string)key.GetValue(item);
        return s;
    }
}
