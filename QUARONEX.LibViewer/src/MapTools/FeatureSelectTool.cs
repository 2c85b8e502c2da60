/*
 * Selects features by click or drag in a 2D map control and in a 3D viewer, and deletes selected
 * features when Delete is pressed. In both views Ctrl adds and the Shift/Ctrl exclusive-or sets
 * removeIfSelected; in 2D, Alt limits the result to one feature on a single layer. The 3D handlers
 * share selectionInProgress and ptOriginal, so OnMainButtonDown must run before OnMainButtonUp for
 * a drag to count; otherwise the release is handled as a click by ray picking. Each selecting
 * handler ends by reporting the group's selection count.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
  public sealed class FeatureSelectTool : BaseExtentTool
  {
    private System.Windows.Forms.Cursor mapCursor;
    /// <summary>
    /// Set by OnMainButtonDown only when a mouse position is supplied; OnMainButtonUp needs it true
    /// before it tries a rectangle selection.
    /// </summary>
    private bool selectionInProgress;
    /// <summary>
    /// Drag anchor recorded at button down and paired with the release point to build the
    /// rectangle.
    /// </summary>
    private System.Drawing.Point ptOriginal;

    public FeatureSelectTool(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
      : base(_main, ResLibViewerStrings.Select_Feature, ResLibViewerImages.SelectFeature, arrangeable, _button, _menuItem, true, -1, SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, true)
    {
    }

    public override System.Windows.Forms.Cursor MapCursor
    {
      get
      {
        if (mapCursor == null)
          mapCursor = new System.Windows.Forms.Cursor(new System.IO.MemoryStream(ResLibViewerCursors.SelectCursor));
        return mapCursor;
      }
    }

    protected override bool useSquare => false;

    /// <summary>
    /// Acts as a global element only when the base allows it and the multi cursor is shown.
    /// </summary>
    protected override bool AsGlobalElement => base.AsGlobalElement && main.ShowMultiCursor;

    protected override void extentFinished(MapControl mapControl, QUARONEX.LibGo.Vector.Extent extent)
    {
      bool add = CurrentKeyState.IsControlPressed();
      // Shift alone gives add=false, removeIfSelected=true; Ctrl alone gives both true; Ctrl+Shift
      // gives add=true, removeIfSelected=false.
      bool removeIfSelected = CurrentKeyState.IsShiftPressed() != CurrentKeyState.IsControlPressed();
      if (CurrentKeyState.IsAltPressed())
      {
        main.SuspendDrawing();
        try
        {
          (FeatureLayer featureLayer, List<FeatureRow> featureRowList) = main.EnumerateLayers<FeatureLayer>(f =>
          {
            if (!f.FeatureSelectable)
              return false;
            // While the multi cursor is shown, a layer's visibility comes from the combined check
            // states rather than from this control's own states.
            ILayerCheckStateProvider checkStateProvider = !main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates;
            return checkStateProvider.IsFullyChecked(f);
          }).Select<FeatureLayer, (FeatureLayer, List<FeatureRow>)>(fl =>
          {
            List<FeatureRow> list = fl.GetFeatures(mapControl.MapInfo, extent).ToList<FeatureRow>();
            return (fl, list);
          }).FirstOrDefault<(FeatureLayer, List<FeatureRow>)>(p => p.Item2.Count > 0);
          object foundRows = featureRowList;
          FeatureLayer topMost = featureLayer;
          // Without Ctrl, all other layers are cleared; when no layer was found topMost is null,
          // so every layer is cleared.
          if (!add)
            main.FeatureLayers.Where<FeatureLayer>(p => p != topMost).ForEach<FeatureLayer>(p => p.ClearFeatureSelection());
          // Only the last row of the found list is selected, so at most one feature changes.
          if (topMost is not null && foundRows is List<FeatureRow> source)
            topMost.SetFeatureSelection(add, removeIfSelected, source.Last<FeatureRow>());
        }
        finally
        {
          // Resumed in finally so a failing query cannot leave drawing suspended.
          main.ResumeDrawing();
        }
      }
      else
        main.RootLayer.SelectFeatures(!main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates, mapControl.MapInfo, extent, add, removeIfSelected);
      main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
    }

    protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
    {
      QUARONEX.LibGo.Vector.DVector2 pos = mapControl.MapInfo.PixelToMap(mouseX, mouseY);
      bool add = CurrentKeyState.IsControlPressed();
      bool removeIfSelected = CurrentKeyState.IsShiftPressed() != CurrentKeyState.IsControlPressed();
      if (CurrentKeyState.IsAltPressed())
      {
        main.SuspendDrawing();
        try
        {
          (FeatureLayer featureLayer, object featureInfo) = main.EnumerateLayers<FeatureLayer>(f => f.FeatureSelectable).Select<FeatureLayer, (FeatureLayer, object)>(fl =>
          {
            FeatureLayer key = fl;
            object fi;
            ILayerCheckStateProvider checkStateProvider = !main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates;
            // GetTopMostLayer returns an object, and the as cast turns anything that is not a
            // FeatureLayer into null so FirstOrDefault skips it; fi carries the hit details for
            // the layer that is kept.
            object topMostLayer = key.GetTopMostLayer(checkStateProvider, mapControl.MapInfo, pos, out fi);
            return (topMostLayer as FeatureLayer, fi);
          }).FirstOrDefault<(FeatureLayer, object)>(p => p.Item1 is not null);
          FeatureLayer topMost = featureLayer;
          object foundRows = featureInfo;
          if (!add)
            main.FeatureLayers.Where<FeatureLayer>(p => p != topMost).ForEach<FeatureLayer>(p => p.ClearFeatureSelection());
          // foundRows must be a List<FeatureRow>; any other hit detail leaves the selection as the
          // clearing step left it.
          if (topMost is not null && foundRows is List<FeatureRow> source)
            topMost.SetFeatureSelection(add, removeIfSelected, source.Last<FeatureRow>());
        }
        finally
        {
          main.ResumeDrawing();
        }
      }
      else
        main.RootLayer.SelectFeatures(!main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates, mapControl.MapInfo, pos, main.FeatureEditingSettings.SnapDistPixel, add, removeIfSelected);
      main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
    }

    public override void OnKeyDown(MapControl mapControl, System.Windows.Forms.KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Delete)
      {
        // Marked handled before the deletion runs; base.OnKeyDown still runs for every key, Delete
        // included.
        e.Handled = true;
        FeatureSelectTool.DeleteSelectedFeatures(main);
      }
      base.OnKeyDown(mapControl, e);
    }

    /// <summary>
    /// Static, so it needs only the manager. A first pass counts and inspects the selection and a
    /// second pass deletes; both touch only layers in editing mode that allow deletion.
    /// </summary>
    public static void DeleteSelectedFeatures(MapViewerManager main)
    {
      int selectedCount = 0;
      bool multipart = false;
      foreach (FeatureLayer layer in main.FeatureLayers)
      {
        if (layer.Editing && layer.AllowDeleteFeatures)
        {
          selectedCount += layer.SelectedFeatures.Count;
          // Once one multipart geometry is found, later selections are not scanned, because the
          // warning is already decided.
          if (!multipart)
          {
            foreach (FeatureRow selectedFeature in layer.SelectedFeatures)
            {
              if (selectedFeature.Geometry != null && selectedFeature.Geometry.IsMultiPart())
              {
                multipart = true;
                break;
              }
            }
          }
        }
      }
      // With no deletable selection there is no prompt and no change. Example: editable layers
      // with 3 and 2 selected features give a prompt for 5.
      if (selectedCount <= 0)
        return;
      string text = string.Format(ResLibViewerStrings.Delete_the__0__selected_features_, selectedCount);
      MessageBoxExIcon icon = MessageBoxExIcon.QUESTION;
      if (multipart)
      {
        // A multipart selection adds a warning line in front of the question and switches the icon
        // to warning.
        text = ResLibViewerStrings.The_selected_features_contain_multiparts_ + Environment.NewLine + text;
        icon = MessageBoxExIcon.WARNING;
      }
      if (MessageBoxEx.Show(text, ResLibViewerStrings.Delete, MessageBoxExButtons.YES_NO, icon) == MessageBoxExResult.NO)
        return;
      // EndUpdate sits in finally so the update is closed even when a deletion throws.
      main.BeginUpdate();
      try
      {
        foreach (FeatureLayer layer in main.FeatureLayers)
        {
          if (layer.Editing && layer.AllowDeleteFeatures)
            layer.DeleteFeatures(layer.SelectedFeatures.ToArray<FeatureRow>());
        }
      }
      finally
      {
        main.EndUpdate();
      }
    }

    public override void OnMainButtonDown(
      ViewerControl viewer,
      in DRay ray,
      in System.Nullable<System.Drawing.Point> mousePos)
    {
      // Without a mouse position no rectangle is started, and the release falls back to picking
      // along the ray.
      if (mousePos.HasValue)
      {
        selectionInProgress = true;
        ptOriginal = mousePos.Value;
        viewer.Session.UserInput.StartRectangleSelection(in ptOriginal);
      }
      else
        selectionInProgress = false;
    }

    public override void OnMainButtonUp(
      ViewerControl viewer,
      in DRay ray,
      in System.Nullable<System.Drawing.Point> mousePos)
    {
      bool control = CurrentKeyState.IsControlPressed();
      bool shift = CurrentKeyState.IsShiftPressed() != CurrentKeyState.IsControlPressed();
      if (selectionInProgress && mousePos.HasValue)
      {
        viewer.Session.UserInput.StopRectangleSelection();
        // The rectangle spans the release point and the anchor; a zero width sends the release to
        // the click path below.
        System.Drawing.Rectangle rectangle = viewer.Session.UserInput.getRectangle(mousePos.Value, ptOriginal);
        if (rectangle.Width > 0)
        {
          // Only the location is converted from screen to the viewer's client coordinates; the
          // size is unchanged.
          rectangle.Location = viewer.PointToClient(rectangle.Location);
          List<FeatureLayerSelection> layerSelectionList = new List<FeatureLayerSelection>();
          ViewSettings vp = viewer.Session.Views[viewer.Session.UserInput.ActiveVp];
          // Ray through the rectangle centre; for example, X=100, Y=50, Width=40, Height=20 gives
          // pixel (120,60), and integer division drops half pixels.
          Ray ray1 = vp.GetRay(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
          // Frustum bounded by the rectangle; each layer uses it together with the centre ray to
          // find the features inside.
          BoundingFrustumEx customFrustum = vp.getCustomFrustum(rectangle);
          foreach (FeatureLayer featureLayer in main.FeatureLayers)
          {
            // Only layers rendered under this viewer's layer states take part.
            if (featureLayer.IsRendered(viewer.LayerNodeStates))
              layerSelectionList.Add(featureLayer.GetFeaturesInside(vp, in ray1, in customFrustum));
          }
          // Returns early so a drag does not also run the click pick below.
          viewer.Session.Main.SetFeatureSelections(control, shift, layerSelectionList.ToArray());
          main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
          return;
        }
      }
      // Click path: an approximate ray intersection returns the hit layer and details of the
      // picked part.
      BaseLayer objectAt = viewer.Session.UserInput.getObjectAt(IntersectMode.Approx, in ray, out IntersectInformation intersectInfo);
      if (objectAt == null)
      {
        // A click on empty space clears the selection unless Ctrl or Shift is held.
        if (!control && !shift)
          main.ClearFeatureSelection();
      }
      else if (objectAt is FeatureLayer layer1)
      {
        FeatureLayerSelection selection = new FeatureLayerSelection(layer1);
        // When the picked part is not a FeatureRow, an empty selection for layer1 is passed on.
        if (intersectInfo.pickedPart is FeatureRow pickedPart)
          selection.Selected.Add(pickedPart);
        main.SetFeatureSelections(control, shift, selection);
      }
      else if (objectAt is RasterLayer && intersectInfo.pickedPart is SurfaceDrawable pickedPart1 && pickedPart1.GetRenderedTextureDrawable() is RenderedTextureDrawable renderedTextureDrawable)
      {
        // A raster hit whose surface renders a texture is resolved in 2D: the intersection's x and
        // y from getVec2 are looked up with the texture's draw info and layer states.
        DrawMapInfo getDrawMapInfo = renderedTextureDrawable.getRenderedTextureInfo();
        DVector3 isec = intersectInfo.isec;
        main.RootLayer.SelectFeatures(renderedTextureDrawable.WrappedLayerTextureStates, getDrawMapInfo, isec.getVec2(), main.FeatureEditingSettings.SnapDistPixel, control, shift);
      }
      else
      {
        // Any other hit clears the selection unless Ctrl is held; Shift alone does not keep it
        // here.
        if (!control)
          main.ClearFeatureSelection();
      }
      // Runs for every click outcome; the drag path reports its own count before returning.
      main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
    }
  }
}
