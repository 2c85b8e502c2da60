/*
 * Lets the user browse for a container file in the default data directory, reads its storage
 * information, and shows that information in a form centered over the main window. The command is
 * bound to the InspectBinaryStorage extension name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class InspectBinaryStorageCommand : ButtonBaseCommand
    {
        public InspectBinaryStorageCommand(MapViewerManager _main, ToolStripItem _button,
            ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Inspect_Pack_and_Go_Container, null, false, _button,
                _menuItem, true, "InspectBinaryStorage")
        {

        }       

        public override void OnClick(object sender, EventArgs e)
        {
            string fileName = GuiHelpers.BrowseFile(null, 0, main.OtherSettings.DefaultDataDirectory,
                "PackAndGoProjects");

            try
            {
                // A null file name, returned when the browse dialog yields no file, ends the click
                // without any action.
                if (fileName != null)
                {
                    BinaryStorageInfo info;
                    // The storage comes from the shared pool and is disposed right after GetInfo,
                    // so only the info object is passed on to the form.
                    using (var storage = BinStoragePool.Default.OpenStorage(fileName))
                        info = storage.Resource.GetInfo();
                    
                    var form = new BinaryStorageInfoForm(info);
                    GuiHelpers.ShowAtCenterOf(form, main.Form);
                }

            }
            catch (Exception ex)
            {
                // Failures while opening or reading the file are logged, not shown.
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// This command cannot be bound to a keyboard shortcut.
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
