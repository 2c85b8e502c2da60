/*
 * Detects a 3D mouse once at construction, registers the viewer window for its raw input, and
 * subclasses that window so WndProc sees every WM_INPUT. Each such message only raises
 * StateChangedEvent with this controller as the argument; the report itself is not read here.
 * Dispose unregisters the device and restores the window's own message handling.
 */
using System.Windows.Forms;

namespace QUARONEX.LibViewer.View3D.Helpers.UserInput;

/// <summary>
/// A 3D mouse (a HID multi-axis controller, usage page 1 usage 8) read through Windows raw input
/// on the viewer's window: every report it sends raises <see cref="StateChangedEvent"/> on the UI
/// thread. Construction fails when no such device is attached.
/// </summary>
public sealed class Mouse3DController : NativeWindow, IInputController
{
    /// <summary>
    /// Raw input constants from the Win32 headers, kept as plain numbers for the P/Invoke calls
    /// below.
    /// </summary>
    private const ushort UsagePageGenericDesktop = 1;
    private const ushort UsageMultiAxisController = 8;
    private const int WM_INPUT = 0x00FF;
    private const uint RIDEV_REMOVE = 0x00000001;
    private const uint RIM_TYPEHID = 2;
    private const uint RIDI_DEVICEINFO = 0x2000000b;

    public event ControllerStateChangedEvent? StateChangedEvent;

    public Mouse3DController(View3DSession session)
    {
        if (!isDeviceAttached())
            throw new Exception("No 3D mouse found.");

        var handle = session.Viewer.Handle;
        // With dwFlags 0 the window receives reports only while it is in the foreground.
        var device = new RAWINPUTDEVICE { usUsagePage = UsagePageGenericDesktop, usUsage = UsageMultiAxisController, dwFlags = 0, hwndTarget = handle };
        if (!RegisterRawInputDevices(new[] { device }, 1, (uint) Marshal.SizeOf<RAWINPUTDEVICE>()))
            throw new Exception("The 3D mouse could not be registered for raw input.");
        // Subclassing after registration routes the window's messages through WndProc.
        AssignHandle(handle);
    }

    private static bool isDeviceAttached()
    {
        uint count = 0;
        uint entrySize = (uint) Marshal.SizeOf<RAWINPUTDEVICELIST>();
        // The first call only asks for the device count, since the list is null; it returns 0 on
        // success.
        if (GetRawInputDeviceList(null, ref count, entrySize) != 0 || count == 0)
            return false;
        var list = new RAWINPUTDEVICELIST[count];
        // uint.MaxValue is the (UINT)-1 error result, for example when devices were added between
        // the two calls and the array is too small.
        if (GetRawInputDeviceList(list, ref count, entrySize) == uint.MaxValue)
            return false;
        foreach (var entry in list)
        {
            if (entry.dwType != RIM_TYPEHID)
                continue;
            // cbSize has to be set before the call, and size tells the call how large the buffer
            // is.
            var info = new RID_DEVICE_INFO { cbSize = (uint) Marshal.SizeOf<RID_DEVICE_INFO>() };
            uint size = info.cbSize;
            if (GetRawInputDeviceInfo(entry.hDevice, RIDI_DEVICEINFO, ref info, ref size) == uint.MaxValue)
                continue;
            if (info.hid.usUsagePage == UsagePageGenericDesktop && info.hid.usUsage == UsageMultiAxisController)
                return true;
        }
        return false;
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == WM_INPUT)
            StateChangedEvent?.Invoke(this);
        // The message is always passed on, so the default handling still runs for WM_INPUT.
        base.WndProc(ref m);
    }

    public void Dispose()
    {
        // Removal requires a null target window.
        var device = new RAWINPUTDEVICE { usUsagePage = UsagePageGenericDesktop, usUsage = UsageMultiAxisController, dwFlags = RIDEV_REMOVE, hwndTarget = IntPtr.Zero };
        RegisterRawInputDevices(new[] { device }, 1, (uint) Marshal.SizeOf<RAWINPUTDEVICE>());
        // Puts the window's original message procedure back.
        ReleaseHandle();
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct RAWINPUTDEVICE
    {
        public ushort usUsagePage;
        public ushort usUsage;
        public uint dwFlags;
        public IntPtr hwndTarget;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct RAWINPUTDEVICELIST
    {
        public IntPtr hDevice;
        public uint dwType;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct RID_DEVICE_INFO_HID
    {
        public uint dwVendorId;
        public uint dwProductId;
        public uint dwVersionNumber;
        public ushort usUsagePage;
        public ushort usUsage;
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct RID_DEVICE_INFO
    {
        [FieldOffset(0)] public uint cbSize;
        [FieldOffset(4)] public uint dwType;
        // The union of mouse, keyboard and HID info starts here; the keyboard part is the largest (24 bytes).
        [FieldOffset(8)] public RID_DEVICE_INFO_HID hid;
        /// <summary>
        /// Ends the struct at 32 bytes, so Marshal.SizeOf, and with it cbSize, match the native
        /// RID_DEVICE_INFO.
        /// </summary>
        [FieldOffset(28)] private uint unionPadding;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] devices, uint numDevices, uint size);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetRawInputDeviceList([Out] RAWINPUTDEVICELIST[]? list, ref uint numDevices, uint size);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetRawInputDeviceInfo(IntPtr device, uint command, ref RID_DEVICE_INFO data, ref uint size);
}
