/*
 * Shows the help topic registered for this command's type. The command has no name or icon of its
 * own. It is shown and enabled only when the base reports it available and the active help
 * provider has a topic for this type.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms.Helpers;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class OpenPackAndGoHelpCommand : ButtonBaseCommand {
   public OpenPackAndGoHelpCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, null, null, false, _button, _menuItem, true, "PackAndGo") {
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      available &= HelpTopicProvider.ActiveHelp.HasHelpTopic(GetType());
      // Visible and enabled both follow available, replacing whatever the base reported for them.
      visible = enabled = available;
   }

   public override void OnClick(object? sender, EventArgs e) {
      HelpTopicProvider.ActiveHelp.ShowHelpTopic(main.Form!, GetType());
   }

   public override bool AllowKeyShortCut => false;
}
