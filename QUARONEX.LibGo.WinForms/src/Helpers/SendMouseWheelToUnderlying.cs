using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Hacky way to send wheel message from a form's MouseWheel event back to
/// the underlying control under the mouse. In an ideal world, you could
/// just raise this.OnMouseWheel() in the MouseWheel event handler to raise
/// the event with the right Control as the sender so it wouldn't bounce back.
/// But for some reason ALL of the Controls in the Form get the wheel event,
/// including the Form itself. But we can be sure that the WindowFromPoint
/// filter will get the right one.
/// </summary>
public class SendMouseWheelToUnderlying : IMessageFilter
{
	[DllImport("user32")]
	private static extern IntPtr WindowFromPoint(Point pt);

	[DllImport("user32")]
	private static extern IntPtr SendMessage(IntPtr hWnd, int msg,
			IntPtr wp, IntPtr lp);

	public bool PreFilterMessage(ref Message m)
	{
		// Catch MouseWheel messages
		if (m.Msg == 0x20a)
		{
			// Identify actual window under the mouse
			IntPtr hWnd = WindowFromPoint(new Point(
					(short)(m.LParam.ToInt32() & 0xffff),
					m.LParam.ToInt32() >> 16));
			if (hWnd != IntPtr.Zero)
			{
				// The message already targets the window under the cursor, so normal dispatch
				// handles it.
				if (hWnd == m.HWnd) return false; // Same as normal
                
                // Not our window: post as Control - if we get it back, 
                // no control can really handle it, so return false 
                // to not send it to all Controls again

                if (Control.FromHandle(hWnd) != null) {
	                SendMessage(hWnd, m.Msg, m.WParam, m.LParam);
	                // Returning true swallows the original so it is not delivered twice.
	                return true;
                }
                else {
	                return false;
                }
			}
           
			// Window not found; pass it on
			return false;
		}
		return false;
	}
}
