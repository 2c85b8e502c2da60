/*
 * A VR page that wraps the multi-user settings control. It keeps the Accept button enabled only
 * while the settings report that they can be applied.
 */
namespace QUARONEX.LibViewer.View3D.Helpers.VRPages
{
    public class VRMultiUserSettingsPage : VRPage<QUARONEX.LibViewer.View3D.Helpers.VRUserControls.VRMultiUserSettingsUserControl>
    {
        public VRMultiUserSettingsPage(View3DSession session)
        {
            // Forces the WinForms control to be created before its nested settings control is
            // initialized.
            userControl.CreateControl();
            userControl.MultiUserSettingsUserControl.Initialize(session);
            userControl.btnAccept.Enabled = userControl.MultiUserSettingsUserControl.CanApply();
        }

        protected override void PerformClick(System.Windows.Forms.Control control, System.Drawing.Point loc, System.Windows.Forms.MouseEventArgs eventArgs, bool isDoubleClick,
            System.Windows.Forms.Keys modifierKeys, out bool redraw, out bool closeDialog, out VRPage newDialog)
        {
            base.PerformClick(control, loc, eventArgs, isDoubleClick, modifierKeys, out redraw, out closeDialog, out newDialog);

            // CanApply is checked again only when the base click reports a redraw, so Accept
            // follows changes made by clicks.
            if (redraw)
            {
                userControl.btnAccept.Enabled = userControl.MultiUserSettingsUserControl.CanApply();
            }
        }
    }
}
