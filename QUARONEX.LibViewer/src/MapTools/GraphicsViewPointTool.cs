/*
 * Turns a sketched point into a view-point layer. When the active map control is the 3D viewer,
 * the layer takes an absolute height and the camera's orientation and field of view. In 2D it is
 * marked relative to ground. The tool is offered when the base status allows it and either the
 * AddData extension is enabled or a 3D viewer control exists.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.Helpers;
using SharpGen.Runtime.Win32;

namespace QUARONEX.LibViewer.MapTools;

public class GraphicsViewPointTool : BaseSketchTool
{
    /// <summary>
    /// Ignores pos and returns the same height for any position.
    /// </summary>
    public override double GetPointHeight(DVector2 pos) => 500;

    public GraphicsViewPointTool(MapViewerManager _main, bool arrangeable, ToolStripItem? _button, ToolStripMenuItem? _menuItem, params string[]? requiredExtensions)
        : base(_main, ResLibViewerStrings.Add_View_Point, ResLibViewerImages.GraphicsViewPointTool, arrangeable, _button,
            _menuItem, true, GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions: requiredExtensions)
    {
        Category = ResLibViewerStrings.Graphics;
    }
        
    /// <summary>
    /// Any exception while building the layer, including a geometry that is not a DPoint, is logged
    /// and does not reach the caller.
    /// </summary>
    protected override void GeometrySketched(DGeometry geometry)
    {
        try
        {
            string name = ResLibViewerStrings.ViewPoint;
            name = main.SuggestLayerName(name);
            if (!string.IsNullOrEmpty(name))
            {
                ViewPointLayer viewPointLayer = new ViewPointLayer(main, name, geometry as DPoint);
                // Takes the height from the sketched point's Z.
                viewPointLayer.Height = ((DPoint) geometry).Z;
                if (main.GetActiveMapControl() is ViewerControl viewerControl)
                {
                    // In the 3D viewer the sketched Z is used as an absolute height.
                    viewPointLayer.RelativeHeights = false;
                    FlightPoint? cockpit = main.View3dExtension!.GetCurrentCockpit(0);
                    if (cockpit != null)
                    {
                        // The stored orientation is the reverse of the cockpit's: pitch is negated
                        // and yaw is turned by 180 degrees. Example: yaw 270 gives 450 % 360 = 90.
                        // C# % keeps the sign, so yaw -200 gives -20.
                        viewPointLayer.Pitch = -cockpit.Pitch;
                        viewPointLayer.Yaw = (180 + cockpit.Yaw) % 360;
                        viewPointLayer.FieldOfView = main.View3dExtension.Session.Views[3].FieldOfView;
                    }
                }
                else viewPointLayer.RelativeHeights = true;
                main.AddGraphicsLayers(viewPointLayer);
            }
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex);
        }
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete)
        {
            e.Handled = true;
            main.LayerSelection.RemoveSelected(true);
        }
        else base.OnKeyDown(mapControl, e);
    }

    /// <summary>
    /// Narrows availability only; licensed, visible and enabled are passed through from the base.
    /// </summary>
    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);
        available = available && (main.AppConfig.IsExtensionEnabled("AddData") || main.MapControls.Any(m => m is ViewerControl));
    }


}
