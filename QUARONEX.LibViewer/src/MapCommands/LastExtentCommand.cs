/*
 * Steps back to the previous view. When the active map control is a 3D ViewerControl, its
 * session's saved views are used; otherwise the manager's extent history is used. GetStatus
 * applies the same split to decide whether the command is enabled.
 */
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class LastExtentCommand : BaseNextLastExtentCommand
    {
        public LastExtentCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
            ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.lastExtent, ResLibViewerImages.ZoomBack, arrangeable, _button,
                _menuItem)
        {
        }
        
        public override void OnClick(object sender, System.EventArgs e)
        {
           // The 3D branch returns early, so the 2D extent history is left untouched.
           if (main.GetActiveMapControl() is ViewerControl view)
           {
                view.Session.Views.prevSavedView();
                return;
           }

            main.GotoLastExtent();           
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // These checks can only turn an enabled command off; a command the base has disabled
            // stays disabled.
            if (enabled == true)
            {
                if (main.GetActiveMapControl() is ViewerControl view)
                {
                    enabled = view.Session.Views.HasPrevSavedView;
                    return;
                }

                enabled = main.HasLastExtent;
            }
        }

        /// <summary>
        /// Backspace is the default shortcut, with no second key.
        /// </summary>
        public override Keys DefaultKey1 => Keys.Back;
        public override Keys DefaultKey2 => Keys.None;
    }
}
