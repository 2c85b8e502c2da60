/*
 * A sketch tool that collects a polyline, keeps it as a named graphics layer, and opens a
 * multi-profile window along its first line. CreateMultiProfile gathers every DEM or surface
 * layer, or catalog raster, whose projected extent intersects the path's extent. If any are found,
 * it shows the profile window above the main form and attaches a MapPosDrawer to link the two
 * views. Otherwise it warns the user and opens nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Extensions;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
namespace QUARONEX.LibViewer.MapTools;

public class MultiProfileTool : BaseSketchTool
{
    public MultiProfileTool(MapViewerManager _main,
        bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.CreateMultiProfile, ResLibViewerImages.MultiProfile, arrangeable, _button, _menuItem,
            true, GeometryType.Polyline,
            false, true, false,
            SnappingOption.Always,
            SnappingOption.Always,
            SnappingOption.OnlyWhenShiftPressed,
            null, 
            ["MultiProfile"])
    {
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        main.ConfirmDemLayerSet();
    }

    protected override void GeometrySketched(DGeometry geometry)
    {
        try
        {
            var desiredName = ResLibViewerStrings.MultiProfileLine;
            // A null or empty result stops the process, so neither the layer nor the profile is
            // created.
            desiredName = main.SuggestLayerName(desiredName, true);
            if (!string.IsNullOrEmpty(desiredName))
            {
                var layer = new PolylineLayer(main, desiredName,
                    geometry as DPolyline, main.GraphicsSymbology.LineSymbology.Create());
                main.AddGraphicsLayers(layer);
                if (sketchSource == SketchSource.Viewer3D)
                {
                    main.View3dExtension?.Session?.Viewer.SetCheckedTexture(layer, true);
                }

                // Only the first line of the sketched polyline is profiled; any failure here or
                // above is only logged.
                CreateMultiProfile(main, (geometry as DPolyline).Lines[0]);
            }
        }
        catch (Exception e)
        {
            GlobalLog.LogError(e);
        }
    }

    public static void CreateMultiProfile(MapViewerManager main, DLine path)
    {
        var demsToUse = new List<IManagedRasterLevelsItem>();
        // Layers are scanned in reverse, and so are each catalog's rasters. For layers A, B, C,
        // the order tested is C, B, A, and demsToUse keeps that order.
        foreach (var demOrSurfaceLayer in main.DemOrSurfaceLayers.Reverse())
        {
            if (demOrSurfaceLayer is BaseRasterCatalogLayer cl)
            {
                foreach (var item in cl.GetRasters(main.GetActiveOrFirstMapControl()?.LayerNodeStates).Reverse())
                {
                    // This tests bounding extents only, so a raster that overlaps the path's box
                    // but not the line itself is still used.
                    if (Extent.Intersects(item.ProjectedExtent, path.Extent))
                    {
                        demsToUse.Add(item);
                    }
                }
            }
            else
            {
                if (Extent.Intersects(demOrSurfaceLayer.ProjectedExtent, path.Extent))
                {
                    demsToUse.Add(demOrSurfaceLayer);
                }
            }
        }
        if (demsToUse.Count > 0)
        {
            var profileForm = MultiProfileViewerManager.CreateMultiProfileViewerManager(ResLibViewerStrings.MultiProfile, path, demsToUse, main);
            profileForm.Form.ShowOnTopOf(main.Form);
            // The drawer is not stored; the viewer's event subscriptions keep it reachable until
            // the profile form closes.
            _ = new MapPosDrawer(main, profileForm);
        }
        else
        {
            // Reached when no layer or raster extent intersects the path.
            MessageBoxEx.Show(ResLibViewerStrings.Selected_Extent_does_not_intersect_the_DEM, ResLibViewerStrings.Nothing_found_, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
        }
    }
}
