/*
 * Starts the 3D viewer on a computed map area. RelevantFor3DViewerExtent has two roles: it is the
 * layer filter used when measuring the map extent, leaving out view-point and flight-line layers
 * and any raster not used as a DEM, and its static method turns that extent into the viewer's
 * starting area. Two commands share the method: one narrows the area to the active map view, and
 * the other keeps the whole relevant extent. Both commands report themselves unavailable when the
 * "AddData" extension is off and no ViewerControl exists.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Controls;
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands;


public class RelevantFor3DViewerExtent : Helpers.ILayerCheckStateProvider
{
   public static Extent GetRelevantMapExtent(MapViewerManager main, bool useActiveMapControlExtent = false)
   {
      // Prefers a linked map control and falls back to any active or first control; the result can
      // be null.
      MapControl? mc = main.GetActiveOrFirstLinkedMapControl() ?? main.GetActiveOrFirstMapControl();

      Extent mapExtent = main.RootLayer.GetMapExtent(new RelevantFor3DViewerExtent());
      // A zero or negative width or height means the layers gave no usable area, so a fallback is
      // needed.
      bool needFullExtent = mapExtent.Width <= 0 || mapExtent.Height <= 0;
      if (!needFullExtent)
         mapExtent.Expand(1.1, 1.1, true);
      if ((useActiveMapControlExtent || needFullExtent) && mc != null)
      {
         Extent mc_extent = mc.MapInfo.Extent;
         if (needFullExtent)
         {
            if (mc_extent.Width > 0 && mc_extent.Height > 0)
               mapExtent = mc_extent;
         }
         else
         {
            // When the view and the layers overlap, the overlap is used; if they do not, the whole
            // view is used, provided it has positive size.
            Extent intersection = Extent.Intersect(ref mc_extent, ref mapExtent);
            if (intersection.Width > 0 && intersection.Height > 0)
               mapExtent = intersection;
            else if (mc_extent.Width > 0 && mc_extent.Height > 0)
               mapExtent = mc_extent;
         }
      }
      else if (needFullExtent)
      {
         // Last resort when neither the layers nor a map control give an area: the box from the
         // default vector to (1, 1).
         DVector2 e1 = new(), e2 = new(1, 1);
         mapExtent = new(ref e1, ref e2);
      }
      return mapExtent;
   }

   /// <summary>
   /// A layer counts toward the 3D extent unless it is a view point, a flight line or a raster that
   /// is not used as a DEM.
   /// </summary>
   public bool IsChecked(BaseLayer layer)
   {
      if (layer is ViewPointLayer || layer is FlightLineLayer || (layer is RasterLayer rasterLayer && !rasterLayer.UseAsDem))
         return false;
      return true;
   }

   public bool IsFullyChecked(BaseLayer layer)
   {
      return IsChecked(layer);
   }

   /// <summary>
   /// Always false, so no layer is reported as expanded by this provider.
   /// </summary>
   public bool IsExpanded(BaseLayer layer)
   {
      return false;
   }
}


/// <summary>
/// Opens the viewer clipped to the active map view, passing true both for clipping and for the
/// viewer's last flag.
/// </summary>
public class Show3DViewerCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
   : ButtonBaseCommand(_main, ResLibViewerStrings.Start_3D_Viewer_with_current_map_extent, ResLibViewerImages.ShowAoi3D, arrangeable, _button, _menuItem, false, requiredExtensions: "View3D")
{
   public override void OnClick(object? sender, EventArgs e)
   {
      if (main.View3dExtensionEnabled)
      {
         // DoEvents lets pending UI messages run once the DEM confirmation has returned true,
         // before the viewer starts.
         if (main.ConfirmDemLayerSet())
            Application.DoEvents();
         main.View3dExtension.Start3DViewer(null, RelevantFor3DViewerExtent.GetRelevantMapExtent(main, true), true);
         // Layer properties are reloaded after the viewer has started.
         main.LoadLayerProperties();
      }
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
   {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      // Availability is only narrowed here, never widened beyond what the base reports.
      if (available && !main.AppConfig.IsExtensionEnabled("AddData"))
      {
         if (!main.MapControls.Any(m => m is ViewerControl))
            available = false;
      }
   }
}

/// <summary>
/// Same flow as above, but it uses the full relevant extent and passes false for the viewer's last
/// flag.
/// </summary>
public class Show3DViewerFullExtentCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
   : ButtonBaseCommand(_main, ResLibViewerStrings.Start_3D_Viewer, ResLibViewerImages.Show3D, arrangeable, _button, _menuItem, true, "View3D")
{
   public override void OnClick(object? sender, EventArgs e)
   {
      if (main.View3dExtensionEnabled)
      {
         if (main.ConfirmDemLayerSet())
            Application.DoEvents();
         main.View3dExtension.Start3DViewer(null, RelevantFor3DViewerExtent.GetRelevantMapExtent(main, false), false);
         main.LoadLayerProperties();
      }
   }

   protected override void AfterClicked(object? sender, EventArgs e)
   { }

   public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
   {
      base.GetStatus(out licensed, out available, out visible, out enabled);
      if (available && !main.AppConfig.IsExtensionEnabled("AddData"))
      {
         if (!main.MapControls.Any(m => m is ViewerControl))
            available = false;
      }
   }
}
