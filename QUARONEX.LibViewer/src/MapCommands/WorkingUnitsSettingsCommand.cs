/*
 * Opens the working units settings dialog, but only when no feature layer is in an edit session.
 * Otherwise it shows a warning and stops.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
 public   class WorkingUnitsSettingsCommand : ButtonBaseCommand
    {
        public WorkingUnitsSettingsCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Working_Units_Settings, null,  true,
                  _button, _menuItem, true, "WorkingUnits")
        {
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // The loop stops at the first layer found editing, so only one warning appears however
            // many layers are being edited.
            foreach (var layer in main.FeatureLayers)
                if (layer.Editing)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Stop_EditSession_first, Text,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            
            new WorkingUnitSettingsForm(main).ShowDialogEx();
        }
        /// <summary>
        /// This command cannot be bound to a keyboard shortcut.
        /// </summary>
        public override bool AllowKeyShortCut => false;
    }
}
