/*
 * A point sketch tool that creates a SOP target layer. Once the user has placed a point, in the
 * map or in the 3D viewer, GeometrySketched asks for the satellites to track in a multi-select
 * tree form. It then gets a layer name from the viewer, builds the layer on that point with the
 * chosen satellites, and adds it to the graphics layers.
 */
using System.Linq;

using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;



namespace QUARONEX.LibViewer.Extensions.SatOrbProp.MapTools
{
    public class AddSopTargetLayerTool : BaseSketchTool
    {
        public AddSopTargetLayerTool(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerExtSatOrbPropStrings.Add_SOP_Target_Layer, ResLibViewerExtSatOrbPropImages.SOP_Target, 
                  arrangeable, _button, _menuItem, true, GeometryType.Point, true,
                  true, false, SnappingOption.Never, SnappingOption.Never, SnappingOption.OnlyWhenShiftPressed,
                  null, new string[] { "SatOrbProp", "AddData" })
        {
            // Groups the tool with the extension's other satellite orbit propagation tools.
            Category = ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation;
        }

        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                // The satellites offered come from the application configuration through the
                // extension loader.
                MultiSelectFromTreeForm satForm = new MultiSelectFromTreeForm(ResLibViewerExtSatOrbPropStrings.Select_Satellites, null,
                    SatOrbPropExtensionLoader.GetSatelliteProperties(main.AppConfig), null, "Name");

                // Cancelling the form ends the tool's work without creating a layer.
                if (satForm.ShowDialogEx() == System.Windows.Forms.DialogResult.OK)
                {
                    string layerName = ResLibViewerExtSatOrbPropStrings.SOP_Target_Layer;
                    layerName = main.SuggestLayerName(layerName, true);
                    // A null or empty suggested name also ends it without a layer.
                    if (!string.IsNullOrEmpty(layerName))
                    {
                        // The selected objects are cast to SopLayerSatelliteInformation, so any
                        // other object type throws InvalidCastException. The sketch is passed as a
                        // DPoint, matching the point geometry type the tool is set up with.
                        SopTargetLayer sopTargetLayer = new SopTargetLayer(main, layerName, geometry as DPoint,
                            satForm.SelectedObjects.Cast<SopLayerSatelliteInformation>().ToArray());
                        // Points clicked on the map get no height of their own, so the target sits
                        // at zero height relative to the ground; a point picked in 3D keeps its own
                        // height.
                        if (sketchSource != QUARONEX.LibViewer.Helpers.SketchSource.Viewer3D)
                        {
                            sopTargetLayer.RelativeHeights = true;
                            sopTargetLayer.Height = 0;
                        }

                        main.AddGraphicsLayers(sopTargetLayer);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a failed cast, is logged and not rethrown.
                GlobalLog.LogError(ex);
            }
        }

    }

}
