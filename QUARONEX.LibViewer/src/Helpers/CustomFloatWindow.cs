/*
 * A floating dock window that shows in the taskbar with the application title and icon. WndProc
 * tracks whether the cursor is over the caption's minimize button; a left click there minimizes or
 * restores the window by WM_SYSCOMMAND. OnResize records the last usable normal size, and
 * SetNormalState puts that size back.
 */
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibGo.WinForms;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using QUARONEX.LibGo;
using System.Drawing;
namespace QUARONEX.LibViewer.Helpers
{
	public class CustomFloatWindow : FloatWindow
	{
		/// <summary>
		/// Win32 message ids compared against Message.Msg in WndProc.
		/// </summary>
		internal enum Msgs
		{
			WM_CLOSE = 0x0010,
			WM_NCMOUSEMOVE = 0x00A0,
			WM_NCLBUTTONDOWN = 0x00A1,
			WM_NCLBUTTONUP = 0x00A2,
			WM_SYSCOMMAND = 0x0112,
			WM_MOUSEMOVE = 0x0200,
		}
		
		/// <summary>
		/// Set while the last non-client mouse move was over the minimize button; any client-area
		/// move clears it.
		/// </summary>
		private bool MinButton = false;
		private const int SC_MINIMIZE = 0xF020, SC_RESTORE = 0xF120; 
		
		[DllImport("User32.dll", CharSet = CharSet.Auto)]
		public static extern uint SendMessage(System.IntPtr hWnd, int Msg, uint wParam, uint lParam);
		/// <summary>
		/// Smallest size, in pixels, that is recorded or restored; 40 at a DPI scaling of 1.0, 60
		/// at 1.5.
		/// </summary>
		private int minSize = (int)(GuiHelpers.DpiScaling * 40);
		
		public CustomFloatWindow(DockPanel dockPanel, DockPane pane) : base(dockPanel, pane)
		{
			init();
		}
		public CustomFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds) : base(dockPanel, pane, bounds)
		{
			init();
		}
		private void init()
		{
			// Layout is suspended while the form properties change and resumed afterwards with a
			// single layout pass.
			SuspendLayout();

			this.AutoScaleMode = AutoScaleMode.None;
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.ShowInTaskbar = true;
			this.ShowIcon = true;
			// the served FloatWindow has no DefaultText/DefaultIcon to override
			this.Text = DefaultText;
			this.Icon = DefaultIcon;

			ResumeLayout(false);
			PerformLayout();
		}
		
		protected string DefaultText => ApplicationInfo.FullName;

		protected System.Drawing.Icon DefaultIcon => GuiHelpers.DefaultFormIcon;

		[System.Diagnostics.DebuggerStepThrough]
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == (int)Msgs.WM_NCMOUSEMOVE)
			{
				// The wParam of WM_NCMOUSEMOVE is the hit-test code, and 8 is the minimize button.
				if ((int)m.WParam == 8)// minimize button
				{
					MinButton = true;
				}
				else
				{
					MinButton = false;
				}
			}
			else if (m.Msg == (int)Msgs.WM_MOUSEMOVE)
			{
				MinButton = false;
			}
			switch ((Msgs)m.Msg)
			{
				// A press on the minimize button toggles between minimized and restored, and
				// returns without calling the base, so the base never sees that click.
				case Msgs.WM_NCLBUTTONDOWN:
					{
						if (IsDisposed) return;
						if (MinButton == true)
						{
							if (WindowState == FormWindowState.Minimized)
							{
								SendMessage(Handle, (int)Msgs.WM_SYSCOMMAND, SC_RESTORE, 0);
							}
							else
								SendMessage(Handle, (int)Msgs.WM_SYSCOMMAND, SC_MINIMIZE, 0);
							return;
						}
						break;
					}
				case Msgs.WM_CLOSE:
					{
						// A window that still holds panes is brought back to normal state, and the
						// base closes its panes.
						if (NestedPanes.Count == 0)
						{
							base.WndProc(ref m);
							return;
						}
						else if (this.WindowState != FormWindowState.Normal)
						{
							this.WindowState = FormWindowState.Normal;
							this.WindowState = FormWindowState.Normal;
						}
						break;
					}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Only sizes larger than minSize in both width and height are stored. At a minSize of 40,
		/// 300x30 is ignored and 300x200 is kept.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);

			if (WindowState == FormWindowState.Normal)
			{
				var size = Size;
				if (size.Width > minSize && size.Height > minSize)
					normalSize = size;
			}
		}
		System.Drawing.Size normalSize;
		/// <summary>
		/// Does nothing until OnResize has stored a normal size, because normalSize starts at 0x0.
		/// </summary>
		public void SetNormalState()
		{
			if (normalSize.Width > minSize && normalSize.Height > minSize)
				Size = normalSize;
		}
	}
}
