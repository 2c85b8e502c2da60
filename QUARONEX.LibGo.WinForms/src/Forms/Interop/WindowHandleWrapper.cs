using System;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Forms.Interop
{
    /// <summary>
    /// Exposes a raw window handle as an IWin32Window, for APIs that take an owner window.
    /// </summary>
    internal class WindowHandleWrapper : IWin32Window
    {
        public WindowHandleWrapper(IntPtr handle)
        {
            Handle = handle;
        }
        public IntPtr Handle { get; }
    }
}
