/*
 * Button command that opens the line-to-point conversion form over the main window. It is bound to
 * the GeometryConversion extension name, and keyboard shortcuts are disabled.
 */
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    [ToolboxItem(false)]
    public class LineToPointCommand : ButtonBaseCommand
    {
        public LineToPointCommand(MapViewerManager _main, ToolStripItem _button,
            ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Line_to_Point, null, true, _button,
                _menuItem, true, "GeometryConversion")
        {
        }


        public override void OnClick(object sender, System.EventArgs e)
        {
            // A new form instance is created on every click.
            GuiHelpers.ShowOnTopOf(new LineToPointForm(main), main.Form);
        }

        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }
    }
}
