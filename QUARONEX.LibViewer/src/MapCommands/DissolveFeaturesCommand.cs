/*
 * Opens DissolveForm for the viewer on top of the main window; the command holds no state and does
 * no processing itself.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class DissolveFeaturesCommand : ButtonBaseCommand
    {
        public DissolveFeaturesCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Dissolve_Features, null, true, _button, _menuItem, true, "DissolveFeatures")
        {
           
        }
        
        public override void OnClick(object sender, EventArgs e)
        {
            GuiHelpers.ShowOnTopOf(new DissolveForm(main), main.Form);
        }

        /// <summary>
        /// Always false, so this command takes no key shortcut.
        /// </summary>
        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }
    }
}
