/*
 * Shows the coordinates of exactly one selected feature, counted across all feature layers, in a
 * form placed on top of the main window. Any other count shows a warning message, and any
 * exception raised along the way is logged.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
   public class ShowSelectedFeaturesCoordinatesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
      : ButtonBaseCommand(_main, ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, arrangeable, _button, _menuItem, true)
   {
      public override void OnClick(object? sender, EventArgs e)
      {
         try
         {
            // A total of 1 means exactly one layer holds exactly one selection, so the First call
            // below always finds it.
            if (main.FeatureLayers.Sum(l => l.SelectedFeaturesCount) == 1)
            {
               var layer = main.FeatureLayers.First(l => l.SelectedFeaturesCount == 1);
               var feature = layer.SelectedFeatures.GetFirst();
               // The title combines the layer name and the feature's text, for example "Roads: "
               // followed by that text.
               new CoordinatesForm(main, feature.Geometry, false, $"{layer.Name}: {feature}").ShowOnTopOf(main.Form);
            }
            else
               MessageBoxEx.Show(ResLibViewerStrings.One_feature_has_to_be_selected_, Text, icon: MessageBoxExIcon.Exclamation);
         }
         catch (Exception ex)
         {
            // Errors are logged rather than shown.
            GlobalLog.LogError(ex);
         }
      }
   }
}
