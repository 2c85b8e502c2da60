/*
 * Places a 3D model, loaded from a file, at a sketched point, and GetPointHeight reports 0 for
 * every position. After the point is sketched, the user picks a model file and the model instance
 * is loaded. If the model carries its own georeference, the user is asked whether to use it.
 * Otherwise, or when the user declines, a new reference is built at the sketched point in WGS84
 * with a (1,1,1) vector and zeros for the other numbers. The instance and reference go into a
 * model layer added to the viewer; load or layer errors are logged.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using System;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using Vortice.Mathematics;
using Matrix4x4 = System.Numerics.Matrix4x4;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws 3D Models
    /// </summary>
    public class GraphicsLoadModelTool : BaseSketchTool
    {
        /// <summary>
        /// Returns 0 for every position, whatever lies under it.
        /// </summary>
        public override double GetPointHeight(DVector2 pos)
        {
            return 0;
        }

        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsLoadModelTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.add_model, ResLibViewerImages.add_model, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Loads a 3D model at the sketched point
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            {
                // The first filter entry takes single-model formats plus tiles.xml, tileset.json,
                // zip and tmdl; the second lists only the tiled forms.
                string filename = GuiHelpers.BrowseFile(
                    "3D Model|*.b3dm;*.gltf;*.glb;*.dae;*.ply;*.zip;tiles.xml;tileset.json;*.tmdl|Tiled 3D Model|tiles.xml;*.zip;*.tmdl",
                    1, main.OtherSettings.DefaultDataDirectory,
                    GuiHelpers.DataFilesRestoreKey);

                // A null file name leaves the map unchanged; the try block covers loading, the
                // prompt and the layer, so a failure in any of them is logged.
                if (filename != null)
                {
                    try
                    {
                        string name = Path.GetFileName(filename);
                        ModelReference    reference = null;
                        BaseModelInstance modelInstance = null;
                        modelInstance = ModelInstanceLoader.Instance.LoadModelInstance(filename);
                        // The prompt appears only for a model with its own georeference; answering
                        // No leaves reference null, so the branch below builds one.
                        if (modelInstance.Reference.HasGeoreference)
                        {
                            if (MessageBoxEx.Show(ResLibViewerStrings.Use_georeference_of_model_,
                                    this.Text, MessageBoxExButtons.YesNo,
                                    MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                            {
                                reference = modelInstance.Reference;
                            }
                        }

                        // The name from the loaded instance replaces the file name taken above and
                        // becomes the layer name.
                        name =  modelInstance.Name;
                        if (reference == null)
                        {

                            // The direct cast throws for a non-null geometry that is not a DPoint,
                            // and the catch logs it. The third argument is whether the active
                            // control is a MapControl.
                            reference = new ModelReference((DPoint)geometry, HeightConversion.None,
                                                                    main.GetActiveMapControl() is MapControl, 0, new DVector3(1, 1, 1), 0,
                                                                    0, 0, SpatRefHelpers.GcsWgs84);
                        }
                        var layer = new ModelLayer(main, name, filename, modelInstance, reference);
                        main.AddGraphicsLayers(layer);
                        
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                }
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and removes the selected layers instead of reaching the
                // base tool.
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }
}
