/*
 * Toolbar and menu command that opens a new split vector layer dialog on top of the main form at
 * each click. AllowKeyShortCut returns false, which turns off the ordinary shortcut setting for
 * this command.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class SplitVectorLayerCommand : ButtonBaseCommand
    {
        public SplitVectorLayerCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Split_Vector_Layer, null, true, _button, _menuItem, true, "FeatureLayerIntersectionDifference")
        {
        }

        public override void OnClick(object sender, EventArgs e)
        {
            SplitVectorLayerForm form = new SplitVectorLayerForm(this.main);
            GuiHelpers.ShowOnTopOf(form, this.main.Form);
        }

        public override bool AllowKeyShortCut
        {
            get { return false; }
        }
    }
}
