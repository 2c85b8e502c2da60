using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// A dockable window whose content control exists only while the window is shown: it is
	/// created when the window is shown and disposed when the window is hidden, closed or disposed.
	/// </summary>
	public class DisposingDockableWindow : DockableWindow
	{
		public DisposingDockableWindow(string persistString)
			: base(persistString)
		{ }

		/// <summary>
		/// Creates the content control if it does not exist; with setFormSize the window takes the
		/// control's size.
		/// </summary>
		protected virtual void createUserControl(bool setFormSize)
		{ }

		/// <summary>
		/// Stores what is to be kept of the content control and disposes it.
		/// </summary>
		protected virtual void disposeUserControl()
		{ }

		protected override void show(DockPanel dockPanel, Form parentForm)
		{
			// A window shown for the first time takes the size of its content.
			createUserControl(DockState == DockState.Unknown);
			// DockPanelSuite puts a window into its pane while still hidden and shows it then: the state is
			// processed once it is shown, so that passing Hidden does not dispose the content just made.
			SuspendDockStateChanges();
			try
			{
				base.show(dockPanel, parentForm);
			}
			finally
			{
				ResumeDockStateChanges();
			}
		}

		protected override void processDockStateChange()
		{
			base.processDockStateChange();
			if (DockState == DockState.Hidden || DockState == DockState.Unknown)
				disposeUserControl();
			else
				createUserControl(false);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			disposeUserControl();
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				disposeUserControl();
			base.Dispose(disposing);
		}
	}
}
