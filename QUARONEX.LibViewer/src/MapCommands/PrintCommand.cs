/*
 * Prints the layout shown in the given layout viewer form by calling its StartPrinting with two
 * null arguments. The manager passed to the base is taken from that form's map control.
 */
#region Using Directives

using System;
using System.Windows.Forms;

using QUARONEX.LibViewer.ViewerForms;

#endregion

namespace QUARONEX.LibViewer.MapCommands;

public class PrintCommand : ButtonBaseCommand {
   private readonly LayoutViewerForm layoutViewerForm;

   public PrintCommand(LayoutViewerForm _layoutViewerForm, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) : base(_layoutViewerForm.MapControl.Main,
      ResLibViewerStrings.Print_Layout, ResLibViewerImages.Print, arrangeable, _button, _menuItem, false) {
      layoutViewerForm = _layoutViewerForm;
   }

   public override void OnClick(object? sender, EventArgs e) {
      layoutViewerForm.StartPrinting(null, null);
   }
}
