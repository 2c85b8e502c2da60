/*
 * Opens the XYZ parsing form on top of the main form, with no keyboard shortcut allowed.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
 public  class XYZParserCommand :  ButtonBaseCommand
    {
        public XYZParserCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.ProcessXYZ, null,  true,
                  _button, _menuItem, true, "ProcessXYZ")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override bool AllowKeyShortCut => false;

        public override void OnClick(object sender, EventArgs e)
        {
            new XYZParserForm(main).ShowOnTopOf(main.Form);
        }
    }
}
