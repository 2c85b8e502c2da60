using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{

    /// <summary>
    /// Child window that keeps its normal-state bounds as fractions of the MDI client area, so it
    /// can be placed again after the parent resizes or when a saved layout is restored.
    /// </summary>
    public class MdiChildForm : Form
    {
        #region Attributes

        /// <summary>
        /// While true, move and resize events do not overwrite the stored fractions. Without it,
        /// each of the four bound assignments in ParentSizeChanged would fire OnMove or
        /// OnSizeChanged and save half-updated values.
        /// </summary>
        private bool _ignoreWindowSizeChange;
        /// <summary>
        /// Half the client width and height are used until the window is shown or SetWindowPosition
        /// supplies values.
        /// </summary>
        private double _normalWindowWidthPercent = 1.0 / 2.0;
        private double _normalWindowHeightPercent = 1.0 / 2.0;
        private double _normalWindowLeftPercent;
        private double _normalWindowTopPercent;
        private bool isShown;

        #endregion

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetWindowLocation();
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            SetWindowLocation();
        }

        /// <summary>
        /// Updates the size of the window if the parent's size changed
        /// </summary>
        public void ParentSizeChanged()
        {
            if (ParentForm is IMdiParentForm mdiParent)
            {
                // Restore the previous value rather than false, because SetWindowPosition calls
                // this while it is already suppressing events.
                bool oldIgnore = _ignoreWindowSizeChange;
                _ignoreWindowSizeChange = true;
                try
                {
                    MdiClient mdiClientWindow = mdiParent.GetMdiClientWindow();

                    // Example: a 1000x800 client with fractions 0.25/0.1/0.5/0.5 gives Left 250,
                    // Top 80, Width 500, Height 400. The int cast truncates.
                    Top = (int)(mdiClientWindow.ClientSize.Height * _normalWindowTopPercent);
                    Left = (int)(mdiClientWindow.ClientSize.Width * _normalWindowLeftPercent);
                    Width = (int)(mdiClientWindow.ClientSize.Width * _normalWindowWidthPercent);
                    Height = (int)(mdiClientWindow.ClientSize.Height * _normalWindowHeightPercent);
                }
                catch (Exception ex)
                {
                    QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex);
                }
                finally
                {
                    _ignoreWindowSizeChange = oldIgnore;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Events before the first show are ignored, so layout during construction cannot
            // overwrite the defaults or the values from SetWindowPosition.
            isShown = true;
            // Minimized is never recorded as the preferred state.
            if (WindowState != FormWindowState.Minimized)
                PreferredWindowState = WindowState;
            SetWindowLocation();
        }

        /// <summary>
        ///     Set the size of the window as a percentage of its parents size
        /// </summary>
        public void SetWindowLocation()
        {
            if (!_ignoreWindowSizeChange)
            {
                if (isShown)
                {
                    if (ParentForm is IMdiParentForm mdiParent)
                    {
                        // Only normal-state bounds are recorded. Maximized or minimized bounds
                        // would replace the restore geometry.
                        if (WindowState == FormWindowState.Normal)
                        {
                            MdiClient mdiClientWindow = mdiParent.GetMdiClientWindow();
                            // Example: Left 250 in a 1000-wide client stores 0.25.
                            _normalWindowLeftPercent = Left / (double)mdiClientWindow.ClientSize.Width;
                            _normalWindowTopPercent = Top / (double)mdiClientWindow.ClientSize.Height;
                            _normalWindowWidthPercent = Width / (double)mdiClientWindow.ClientSize.Width;
                            _normalWindowHeightPercent = Height / (double)mdiClientWindow.ClientSize.Height;
                        }

                        // The preferred state follows only the child that is both the parent's
                        // activated child and the active MDI child.
                        if (((IMdiParentForm)MdiParent).ActivatedMdiChild == this && MdiParent.ActiveMdiChild == this)
                            PreferredWindowState = WindowState;
                    }
                }
            }
        }

        /// <summary>
        ///     Set the window position and State, note this will work for MinimumSize / MaximumSize until the .Show / ShowDialog /
        ///     Parent is Shown
        /// </summary>
        public void SetWindowPosition(FormWindowState windowState, double windowLeftPercent, double windowTopPercent,
            double windowWidthPercent, double windowHeightPercent)
        {
            // The finally block resets this to false unconditionally, not to its earlier value.
            _ignoreWindowSizeChange = true;
            try
            {
                // Switching to Normal first makes the bounds set by ParentSizeChanged the restore
                // bounds. The requested state is applied afterwards.
                WindowState = FormWindowState.Normal;

                //Make the PreferredWindowState, so after sizing the MDIClient, the _Current_Window_State is set correctly
                PreferredWindowState = windowState;
                _normalWindowLeftPercent = windowLeftPercent;
                _normalWindowTopPercent = windowTopPercent;
                _normalWindowWidthPercent = windowWidthPercent;
                _normalWindowHeightPercent = windowHeightPercent;

                //Gets the window moved to the correct position
                ParentSizeChanged();

                WindowState = windowState;
            }
            finally
            {
                _ignoreWindowSizeChange = false;
            }
        }

        /// <summary>
        ///     Get the position of the window, allows for recreating the state of the window
        /// </summary>
        public void GetWindowPosition(out FormWindowState windowState, out double windowLeftPercent,
            out double windowTopPercent, out double windowWidthPercent, out double windowHeightPercent,
            out bool isMaximized)
        {
            // This reports the current state, while windowState returns PreferredWindowState, so
            // the two can differ.
            isMaximized = WindowState == FormWindowState.Maximized;

            //Only the PreferredWindowState is sotred, as WindowState will be Either Minimized or Maximized based upon the current window state
            //Storing the PreferredWindowState allows for creating of the window as maximized, ie auto maximize sub windows
            windowState = PreferredWindowState;
            windowLeftPercent = _normalWindowLeftPercent;
            windowTopPercent = _normalWindowTopPercent;
            windowWidthPercent = _normalWindowWidthPercent;
            windowHeightPercent = _normalWindowHeightPercent;
        }

        #region Properties

        /// <summary>
        ///     Will be true if the form is undergoing closing, such as Cancel
        /// </summary>
        public bool FormIsClosed { get; protected set; }


        /// <summary>
        ///     Get/Set the preferred window state. For example if maximized then resize the MDIChild,
        ///     this is then false as WindowState would be wrong
        /// </summary>
        public FormWindowState PreferredWindowState { get; set; }

        #endregion
    }


}
