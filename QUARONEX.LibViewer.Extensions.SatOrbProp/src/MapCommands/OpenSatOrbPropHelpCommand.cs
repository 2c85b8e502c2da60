/*
 * A toolbar and menu command that opens the extension's help at the topic registered for this
 * command's type; HelpTopics links the manual's first page to this type.
 */
using System;
using System.Windows.Forms;

using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.MapCommands
{
    public class OpenSatOrbPropHelpCommand : ButtonBaseCommand
    {
        public OpenSatOrbPropHelpCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, null, null, false, _button, _menuItem, true, new string[] { "SatOrbProp" })
        {

        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // Available only when the active help has a topic for this type; this is not the case,
            // for example, when the PDF was not found and HelpTopics linked nothing.
            available &= HelpTopicProvider.ActiveHelp.HasHelpTopic(GetType());

            // Without a topic, the button is hidden as well as disabled.
            visible = enabled = available;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            HelpTopicProvider.ActiveHelp.ShowHelpTopic(main.Form, GetType());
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
