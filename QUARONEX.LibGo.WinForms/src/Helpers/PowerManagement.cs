/*
 * Imports the Win32 SetThreadExecutionState call used to keep the system awake while progress is
 * shown.
 */
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class PowerManagement
{
    [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);
}
