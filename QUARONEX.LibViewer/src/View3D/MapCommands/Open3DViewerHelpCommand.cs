using System;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.View3D.MapCommands;

/// <summary>
/// Opens the help of the 3D viewer; like OpenPackAndGoHelpCommand it has no name or icon and only
/// appears when a help topic exists for this type.
/// </summary>
public class Open3DViewerHelpCommand : ButtonBaseCommand {
   public Open3DViewerHelpCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, null, null, false, _button, _menuItem, true, "View3D") {
   }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled) {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      available &= HelpTopicProvider.ActiveHelp.HasHelpTopic(GetType());
      visible = enabled = available;
   }

   public override void OnClick(object? sender, EventArgs e) {
      HelpTopicProvider.ActiveHelp.ShowHelpTopic(main.Form!, GetType());
   }

   public override bool AllowKeyShortCut => false;
}
