/*
 * Passes a string to another process with WM_COPYDATA. The sender copies the string as UTF-16 into
 * unmanaged memory, puts the pointer and the block size into a COPYDATASTRUCT and sends it to the
 * target process's main window. The receiver turns the lpData pointer of the received message back
 * into a managed string.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Helper for sending a message to another process.
/// For example to pass new arguments and focus it.
/// </summary>
public static class SendMessageToOtherProcessHelper
{
    [StructLayout(LayoutKind.Sequential)]
    private struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr hwndFrom, ref COPYDATASTRUCT cds);

    [DllImport("kernel32", EntryPoint = "GlobalSize")]
    private static extern IntPtr GlobalSize(IntPtr hmem);

    public const Int32 WM_COPYDATA = 0x4A;

    public static void SendMessageString(Process p, string str)
    {
        COPYDATASTRUCT cds;
        cds.dwData = IntPtr.Zero;
        cds.lpData = Marshal.StringToHGlobalUni(str);
        cds.cbData = GlobalSize(cds.lpData).ToInt32();
        SendMessage(p.MainWindowHandle, WM_COPYDATA, IntPtr.Zero, ref cds);
        // Freeing right after the call is possible because SendMessage returns only after the
        // target window has handled the message; the receiver therefore has to copy the data while
        // handling it, as GetMessageString does.
        Marshal.FreeHGlobal(cds.lpData);
    }

    public static string GetMessageString(System.Windows.Forms.Message msg)
    {
        COPYDATASTRUCT cds = (COPYDATASTRUCT)msg.GetLParam(typeof(COPYDATASTRUCT));
        return Marshal.PtrToStringUni(cds.lpData);
    }
}
