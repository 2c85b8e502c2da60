/*
 * Builds a new flight line graphics layer from view point layers that the user picks and orders in
 * a dialog. Each chosen layer adds one FlightPoint, carrying its position, height, yaw, pitch and
 * field-of-view settings, and adds its 2D location as a vertex of the line. The flight points and
 * the polyline vertices therefore share the dialog's order. The result is added to the graphics
 * layers under a name from SuggestLayerName.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
  public  class ViewPointsToFlightLineCommand : ButtonBaseCommand
    {
        public ViewPointsToFlightLineCommand(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.Convert_ViewPoints_to_FlightLine,
                  ResLibViewerImages.ViewPointsToFlightLine, arrangeable, _button, _menuItem,
                  true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }
        
        public override void OnClick(object sender, EventArgs e)
        {
            // The predicate offers only ViewPointLayer instances from the graphics group. The Cast
            // below relies on this.
            SelectAndSortLayersForm form = new SelectAndSortLayersForm(Text, main, 
                 main.GraphicsGroup,new Helpers.WrappedLayerClassifiers.PredicateLayerClassifier(
                    l => l is ViewPointLayer),
                2, GetType().FullName);

            if (form.ShowDialogEx() == DialogResult.OK)
            {
                string layerName = ResLibViewerStrings.FlightLine;
                // A null or empty suggested name ends the command without creating a layer.
                layerName = main.SuggestLayerName(layerName, true);

                if (!string.IsNullOrEmpty(layerName))
                {
                    var flightPoints = new List<FlightPoint>();
                    var points = new List<DVector2>();
                    foreach (var viewPointLayer in form.Layers.Cast<ViewPointLayer>())
                    {
                        // The Z of Position is the view point's height and is also copied into
                        // Height.
                        flightPoints.Add(new FlightPoint()
                        {
                            Position = new DVector3(viewPointLayer.Point.Vec2, viewPointLayer.Height),
                            Height = viewPointLayer.Height,
                            Yaw = viewPointLayer.Yaw,
                            Pitch = viewPointLayer.Pitch,
                            AboveGround = false,
                            UsePixelFieldOfView = viewPointLayer.UsePixelFieldOfView,
                            FieldOfView = viewPointLayer.FieldOfView,
                            PixelFieldOfView = viewPointLayer.PixelFieldOfView
                        });
                        points.Add(viewPointLayer.Point.Vec2);
                    }


                    // The line uses the map's spatial reference, not that of the view point
                    // layers.
                    FlightLineLayer layer = new FlightLineLayer(main, layerName,
                        new DPolyline(new DLine(points.ToImmutableArray(), main.SpatialReference)),
                        flightPoints.ToArray(), false, true,true,
                        true, main.GraphicsSymbology.LineSymbology.Create(), null);
                    main.AddGraphicsLayers(layer);
                }
            }
        }
    }
}
