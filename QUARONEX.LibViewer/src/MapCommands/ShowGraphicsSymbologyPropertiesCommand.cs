/*
 * Opens the graphics symbology properties through the map viewer manager.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands;


public class ShowGraphicsSymbologyPropertiesCommand : ButtonBaseCommand
{
   /// <summary>
   /// Required extensions are passed in by the caller rather than fixed, so the same command can be
   /// gated differently.
   /// </summary>
   public ShowGraphicsSymbologyPropertiesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem,
      params string[] requiredExtensions)
      : base(_main, ResLibViewerStrings.GraphicsSymbology, ResLibViewerImages.Symbology, arrangeable, _button, _menuItem, true, requiredExtensions: requiredExtensions)
   {
      Category = ResLibViewerStrings.Graphics;
   }

   public override void OnClick(object? sender, EventArgs e)
   {
      main.ShowGraphicsSymbologyProperties();
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }
}
