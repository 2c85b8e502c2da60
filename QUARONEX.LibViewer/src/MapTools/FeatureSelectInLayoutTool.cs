/*
 * Handles selection made in a page layout by mapping a click or drag from layout coordinates into
 * the map frame under it and selecting features there. Each handler first finds a MapControlLayer
 * whose layout extent holds the input and converts the input into that control's map coordinates.
 * It then either lets the root layer select across all layers or, with Alt held, selects one
 * feature on a single layer. Ctrl and Shift choose between adding and removing, and once a frame
 * is found the handler reports the group's selection count.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
  public sealed class FeatureSelectInLayoutTool : BaseExtentTool
  {
    /// <summary>
    /// Built from the embedded cursor resource on the first read of MapCursor and reused after
    /// that.
    /// </summary>
    private System.Windows.Forms.Cursor mapCursor;

    public FeatureSelectInLayoutTool(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem, params string[] requiredExtensions)
      : base(_main, ResLibViewerStrings.Select_Feature, ResLibViewerImages.SelectFeature, arrangeable, _button, _menuItem, true, -1, SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, false, requiredExtensions)
    {
    }

    protected override bool useSquare => false;

    public override System.Windows.Forms.Cursor MapCursor
    {
      get
      {
        if (mapCursor == null)
          mapCursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(ResLibViewerCursors.SelectCursor));
        return mapCursor;
      }
    }

    protected override bool AsGlobalElement => false;

    protected override void extentFinished(MapControl layoutMapControl, QUARONEX.LibGo.Vector.Extent layoutExtent)
    {
      bool add = CurrentKeyState.IsControlPressed();
      // True when exactly one of Shift and Ctrl is held: Shift alone gives add=false,
      // removeIfSelected=true; Ctrl alone gives both true; Ctrl+Shift gives add=true,
      // removeIfSelected=false.
      bool removeIfSelected = CurrentKeyState.IsShiftPressed() != add;
      bool topMostOnly = CurrentKeyState.IsAltPressed();
      // The drag must lie wholly inside a frame's extent, so a rectangle that crosses a frame edge
      // matches no frame. With no frame, a plain drag clears the selection and no count message is
      // shown.
      if (main.GetFirstLayer<MapControlLayer>(p => p.GetMapExtent(layoutMapControl.LayerNodeStates).Contains(layoutExtent)) is not MapControlLayer mapControlLayer)
      {
        if (!add && !removeIfSelected)
          main.ParentManager.ClearFeatureSelection();
        return;
      }
      // The embedded map has its own coordinates, so the layout extent is converted before
      // features are queried.
      QUARONEX.LibGo.Vector.Extent extent = mapControlLayer.GetMapControlMapExtent(layoutExtent);
      MapControl mapControl = mapControlLayer.MapControl;
      if (topMostOnly)
      {
        // Drawing is suspended while several layers' selections change, and ResumeDrawing sits in
        // finally so an exception cannot leave drawing suspended.
        main.ParentManager.SuspendDrawing();
        try
        {
          (FeatureLayer featureLayer, List<FeatureRow> featureRowList) = main.ParentManager.EnumerateLayers<FeatureLayer>(f =>
          {
            if (!f.FeatureSelectable)
              return false;
            // Visibility is judged by this frame's own layer states unless the multi cursor is
            // shown, in which case the combined states apply.
            ILayerCheckStateProvider checkStateProvider = !main.ParentManager.ShowMultiCursor ? mapControl.LayerNodeStates : main.ParentManager.CombinedLayerCheckStates;
            return checkStateProvider.IsFullyChecked(f);
          }).Select<FeatureLayer, (FeatureLayer, List<FeatureRow>)>(fl =>
          {
            List<FeatureRow> list = fl.GetFeatures(mapControl.MapInfo, extent).ToList<FeatureRow>();
            return (fl, list);
          }).FirstOrDefault<(FeatureLayer, List<FeatureRow>)>(p => p.Item2.Count > 0);
          object foundRows = featureRowList;
          FeatureLayer topMost = featureLayer;
          // Without Ctrl, every other layer is cleared; when nothing was found topMost is null, so
          // all layers are cleared.
          if (!add)
            main.ParentManager.FeatureLayers.Where<FeatureLayer>(p => p != topMost).ForEach<FeatureLayer>(p => p.ClearFeatureSelection());
          // The type test also rejects a null list, and only the list's last row is passed, so at
          // most one feature changes.
          if (topMost is not null && foundRows is List<FeatureRow> source)
            topMost.SetFeatureSelection(add, removeIfSelected, source.Last<FeatureRow>());
        }
        finally
        {
          main.ParentManager.ResumeDrawing();
        }
      }
      else
        main.ParentManager.RootLayer.SelectFeatures(mapControl.LayerNodeStates, mapControl.MapInfo, extent, add, removeIfSelected);
      main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.ParentManager.LayerGroup.SelectionCount), 2000);
    }

    protected override void pointFinished(MapControl layoutMapControl, int mouseX, int mouseY)
    {
      QUARONEX.LibGo.Vector.DVector2 layoutPos = layoutMapControl.MapInfo.PixelToMap(mouseX, mouseY);
      bool add = CurrentKeyState.IsControlPressed();
      bool removeIfSelected = CurrentKeyState.IsShiftPressed() != add;
      bool topMostOnly = CurrentKeyState.IsAltPressed();
      // Same frame lookup as for a drag, but it tests the clicked layout point instead of an
      // extent.
      if (main.GetFirstLayer<MapControlLayer>(p => p.GetMapExtent(layoutMapControl.LayerNodeStates).isPointInside(layoutPos)) is not MapControlLayer mapControlLayer)
      {
        if (!add && !removeIfSelected)
          main.ParentManager.ClearFeatureSelection();
        return;
      }
      QUARONEX.LibGo.Vector.DVector2 pos = mapControlLayer.GetMapControlMapPoint(layoutPos);
      MapControl mapControl = mapControlLayer.MapControl;
      if (topMostOnly)
      {
        main.ParentManager.SuspendDrawing();
        try
        {
          // Overwritten by each GetTopMostLayer call in the predicate, and read only together with
          // a non-null featureLayer.
          object featureInfo = null;
          FeatureLayer featureLayer = main.ParentManager.GetFirstLayer<FeatureLayer>(p => p.GetTopMostLayer(mapControl.LayerNodeStates, mapControl.MapInfo, pos, out featureInfo) != null);
          if (!add)
            main.ParentManager.FeatureLayers.Where<FeatureLayer>(p => p != featureLayer).ForEach<FeatureLayer>(p => p.ClearFeatureSelection());
          if (featureLayer is not null && featureInfo is List<FeatureRow> source)
            featureLayer.SetFeatureSelection(add, removeIfSelected, source.Last<FeatureRow>());
        }
        finally
        {
          main.ParentManager.ResumeDrawing();
        }
      }
      else
        main.ParentManager.RootLayer.SelectFeatures(mapControl.LayerNodeStates, mapControl.MapInfo, pos, main.FeatureEditingSettings.SnapDistPixel, add, removeIfSelected);
      main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.ParentManager.LayerGroup.SelectionCount), 2000);
    }
  }
}
