/*
 * Adds a gray auxiliary coordinate grid as a graphics layer. The grid spacing is fixed when
 * StepSize was supplied; otherwise it is derived from the current view each time the command is
 * clicked.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Settings;




namespace QUARONEX.LibViewer.MapCommands
{
    public class AddGridCommand : ButtonBaseCommand
    {   
        /// <summary>
        /// Null means the spacing is recomputed on every click from the extent in view at that
        /// moment.
        /// </summary>
        public double? StepSize;

        public AddGridCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem, double? stepSize, params string[] requiredExtensions)
          : base(_main, ResLibViewerStrings.AddGrid, ResLibViewerImages.Add_Grid, arrangeable, _button, _menuItem, false, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
            StepSize = stepSize;
        }

       public override void OnClick(object sender, System.EventArgs e)
        {
           double stepSize;
           if (StepSize != null)
           {
               stepSize = StepSize.Value;
           }
           else
           {
               // The extent comes from the active or first linked map control, or from the root
               // layer's map extent when there is none. CoordinateGridSettings.GetGridStepSize
               // turns that extent into a spacing.
               Extent extent;
               var mapControl = main.GetActiveOrFirstLinkedMapControl();
               if(mapControl!=null)
               {
                   extent = mapControl.MapInfo.Extent;
               }
               else
               {
                   extent = main.RootLayer.GetMapExtent();
               }

               stepSize = CoordinateGridSettings.GetGridStepSize(extent);
           }

            var symbology = Symbology.GetDefaultLineSymbology("Gray", System.Drawing.Color.Gray, 1);
            // Lines are gray, width 1, with transparency 80.
            symbology.Transparency = 80;
            var layer = new GridLayer(main, ResLibViewerStrings.Auxiliary_Grid, stepSize, symbology);
            main.AddGraphicsLayers(layer);
        }                
    }
}
