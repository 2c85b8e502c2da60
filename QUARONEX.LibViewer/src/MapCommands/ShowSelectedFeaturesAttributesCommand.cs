/*
 * For each feature layer with a selection, opens that layer's attributes form for its first
 * selected feature.
 */
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands;

public class ShowSelectedFeaturesAttributesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
   : ButtonBaseCommand(_main, ResLibViewerStrings.ShowAttributes, ResLibViewerImages.Show_Attributes, arrangeable, _button, _menuItem, true)
{
   public override void OnClick(object? sender, EventArgs e)
   {
      foreach (var layer in main.FeatureLayers)
      {
         // Layers with no selection are skipped, so a click with nothing selected opens nothing.
         if (layer.SelectedFeatures.Count > 0)
            layer.ShowAttributesForm(layer.SelectedFeatures.GetFirst());
      }
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }
}
