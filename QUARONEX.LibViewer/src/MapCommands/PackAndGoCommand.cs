/*
 * Shows the Pack and Go form while a marquee progress indicator reports that data is loading. The
 * command has no icon and takes no keyboard shortcut.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PackAndGoCommand : ButtonBaseCommand {
   public PackAndGoCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.Pack_and_Go, null, true, _button, _menuItem, true, "PackAndGo") {
   }

   public override void OnClick(object? sender, EventArgs e) {
      // The process info and its marquee are disposed once ShowOnTopOf returns. When Pbc is null,
      // no marquee is made and the inner using receives null, which C# permits.
      using (ProcessInfo.Create(out ProcessInfo proc, Text, false)) {
         using (proc.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Marquee)) {
            GuiHelpers.ShowOnTopOf(new PackAndGoForm(main), main.Form);
         }
      }
   }

   public override bool AllowKeyShortCut => false;
}
