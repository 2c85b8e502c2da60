/*
 * Covers several manager services: replaying spatial reference undo entries, listing and looking
 * up layers in the layer tree, switching the spatial reference, sending refreshes to every map
 * control, and zooming. SetSpatialReference and PerformChange both go through
 * SetSpatialReferenceInternal, which suspends drawing, rebuilds the WGS84 transforms and notifies
 * layers, graphic elements and map controls before it raises the change event and records an undo
 * entry. Every ZoomTo overload ends in ZoomTo(in DBoundingBox), then SetMapExtent, which pushes
 * the old extent onto the history and calls SetMapExtentInternal to move any linked maps. Drawing
 * is suspended around each change and resumed in a finally block, so an exception never leaves it
 * suspended.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.View3D.Controls;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Globalization;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace QUARONEX.LibViewer;

public partial class MapViewerManager : MapViewerManagerSettings, IHasUndoRedoButtons, ICanUndoRedo, IDisposable
{
   #region IHasUndoRedoButtons/ICanUndoRedo implementation

   /// <summary>
   /// Handles only spatial reference operations and returns false for any other type. It returns
   /// true even when the internal call changed nothing. Because createUndoRedos is true, applying
   /// the stored reference records a new entry holding the reference that was active before this
   /// call.
   /// </summary>
   public bool PerformChange(IUndoRedoOperation operation)
   {
      if (operation is SpatRefChangeUndoRedoOperation srop)
      {
         SuspendDrawing();
         try
         {
            _ = SetSpatialReferenceInternal(srop.SpatRef, createUndoRedos: true);
         }
         finally
         {
            ResumeDrawing();
         }
         return true;
      }
      return false;
   }

   #endregion
   #region layers stuff

   /// <summary>
   /// Lazy filter: RasterLayers is enumerated again on each pass, and a layer counts as single-band
   /// only when BandCount is exactly 1.
   /// </summary>
   public IEnumerable<RasterLayer> SingleBandRasterLayers
   {
      get
      {
         foreach (RasterLayer rLayer in RasterLayers)
         {
            if (rLayer.BandCount == 1)
            {
               yield return rLayer;
            }
         }
      }
   }

   public IEnumerable<RasterLayer> DemLayers
   {
      get
      {
         foreach (RasterLayer rLayer in RasterLayers)
         {
            if (rLayer.UseAsDem)
            {
               yield return rLayer;
            }
         }
      }
   }

   /// <summary>
   /// A layer flagged both as DEM and as surface is yielded once.
   /// </summary>
   public IEnumerable<RasterLayer> DemOrSurfaceLayers
   {
      get
      {
         foreach (RasterLayer rLayer in RasterLayers)
         {
            if (rLayer.UseAsDem || rLayer.UseAsSurface)
            {
               yield return rLayer;
            }
         }
      }
   }

   /// <summary>
   /// Yields nothing while LayerGroup is null.
   /// </summary>
   public IEnumerable<FeatureLayer> FeatureLayers
   {
      get
      {
         if (LayerGroup != null)
         {
            foreach (BaseLayer layerNode in LayerGroup.NodeAndRealSubNodes)
            {
               if (layerNode is FeatureLayer featureLayer)
               {
                  yield return featureLayer;
               }
            }
         }
      }
   }

   public IEnumerable<BaseFeatureLayer> BaseFeatureLayers
   {
      get
      {
         if (LayerGroup != null)
         {
            foreach (BaseLayer layerNode in LayerGroup.NodeAndRealSubNodes)
            {
               if (layerNode is BaseFeatureLayer featureLayer)
               {
                  yield return featureLayer;
               }
            }
         }
      }
   }

   public IEnumerable<FeatureLayer> SearchLayers
   {
      get
      {
         foreach (FeatureLayer featureLayer in FeatureLayers)
         {
            if (featureLayer.UseAsSearchLayer)
            {
               yield return featureLayer;
            }
         }
      }
   }

   /// <summary>
   /// A null predicate yields every layer of type T under RootLayer, in tree order.
   /// </summary>
   public IEnumerable<T> EnumerateLayers<T>(Predicate<T>? func = null)
      where T : BaseLayer
   {
      foreach (BaseLayer layer in RootLayer.NodeAndRealSubNodes)
      {
         if (layer is T t)
         {
            if (func == null || func(t))
            {
               yield return t;
            }
         }
      }
   }
   #endregion
   #region raster layer stuff

   /// <summary>
   /// Only raster layers that are fully checked in the given states contribute. Catalog layers
   /// expand into their own rasters.
   /// </summary>
   public IEnumerable<IManagedRasterLevelsItem> GetRasters(ILayerCheckStateProvider layerNodeStates)
   {
      if (LayerGroup != null)
      {
         return LayerGroup.NodeAndRealSubNodes.OfType<RasterLayer>()
                          .SelectMany(node => GetRasters(node, layerNodeStates));
      }
      return Enumerable.Empty<IManagedRasterLevelsItem>();
   }

   /// <summary>
   /// A null state provider disables the check filter. The same provider is passed to the catalog
   /// so that it can filter its members.
   /// </summary>
   public IEnumerable<IManagedRasterLevelsItem> GetRasters(RasterLayer rasterLayer, ILayerCheckStateProvider? layerNodeStates)
   {
      if (layerNodeStates == null || layerNodeStates.IsFullyChecked(rasterLayer))
      {
         if (rasterLayer is BaseRasterCatalogLayer rcLayer)
         {
            foreach (IManagedRasterLevelsItem r in rcLayer.GetRasters(layerNodeStates))
            {
               yield return r;
            }
         }
         else
         {
            yield return rasterLayer;
         }
      }
   }
   #endregion
   #region GetFirstLayerXXX stuff

   /// <summary>
   /// Any() stops at the first match, so these checks do not walk the whole tree.
   /// </summary>
   public bool HasGraphicsElementLayersLoaded
   {
      get { return GraphicsElementLayers.Any(); }
   }

   public bool HasDataLayersLoaded
   {
      get { return DataLayers.Any(); }
   }

   public bool HasSingleBandRasterLayersLoaded
   {
      get { return SingleBandRasterLayers.Any(); }
   }

   public bool HasDemLayersLoaded
   {
      get { return DemLayers.Any(); }
   }

   /// <summary>
   /// Layers without ProjectedLevels are skipped. The first such DEM wins at once; otherwise the
   /// first single-band raster seen is returned. Example: in the order [single-band A, DEM B], B is
   /// returned, not A.
   /// </summary>
   public RasterLayer? GetFirstDemOrFirstSingleBandRaster()
   {
      RasterLayer? rl2 = null;
      foreach (RasterLayer rl in RasterLayers)
      {
         if (rl.ProjectedLevels != null)
         {
            if (rl.UseAsDem)
            {
               return rl;
            }
            else if (rl2 == null && rl.BandCount == 1)
            {
               rl2 = rl;
            }
         }
      }
      return rl2;
   }

   /// <summary>
   /// this will search and return only feature-layers with this type
   /// </summary>
   public FeatureLayer? GetFirstFeatureLayer(GeometryType geoType)
   {
      foreach (FeatureLayer fLayer in FeatureLayers)
      {
         if (fLayer.ShapeType == geoType)
         {
            return fLayer;
         }
      }
      return null;
   }

   /// <summary>
   /// Prefers the first work layer that is fully checked. Otherwise it returns the first work layer
   /// in any check state, and null when there is none.
   /// </summary>
   public FeatureLayer? GetTopActiveWorkLayer()
   {
      if (LayerGroup != null)
      {
         FeatureLayer? lastactive = null;
         foreach (FeatureLayer featureLayer in FeatureLayers)
         {
            if (featureLayer.IsWorkLayer)
            {
               if (CombinedLayerCheckStates.IsFullyChecked(featureLayer))
               {
                  return featureLayer;
               }
               else if (lastactive == null)
               {
                  lastactive = featureLayer;
               }
            }
         }
         return lastactive;
      }
      return null;
   }

   public T? GetFirstLayer<T>(Predicate<T>? func = null)
      where T : BaseLayer
   {
      // The loop returns on its first item, so the enumeration stops after one match.
      foreach (T layer in this.EnumerateLayers<T>(func))
      {
         return layer;
      }
      return null;
   }

   public T? GetFirstLayer<T>(Guid layerGuid)
      where T : BaseLayer
   {
      foreach (T layer in this.EnumerateLayers<T>())
      {
         // Layers without a cached GUID can never match.
         Cached<Guid>? guid = layer.GetCachedGuid();
         if (guid != null && guid.Value.Equals(layerGuid))
         {
            return layer;
         }
      }
      return null;
   }
   #endregion
   #region GetOverlappingDem

   /// <summary>
   /// Picks the DEM whose intersection with the extent has the largest area. Because the comparison
   /// is strictly greater and starts at 0, ties keep the earlier layer and zero-area overlaps never
   /// win. Example: an overlap of 4×5=20 loses to one of 6×6=36.
   /// </summary>
   public RasterLayer? GetOverlappingDem(Extent extent)
   {
      RasterLayer? overlappingDem = null;
      double biggestSplitArea = 0;
      foreach (RasterLayer demLayer in DemLayers)
      {
         Extent demExtent = demLayer.GetMapExtent();
         Extent splitExtent = Extent.Intersect(extent, demExtent);
         if (!splitExtent.isEmpty)
         {
            double splitArea = splitExtent.Width * splitExtent.Height;
            if (splitArea > biggestSplitArea)
            {
               biggestSplitArea = splitArea;
               overlappingDem = demLayer;
            }
         }
      }
      return overlappingDem;
   }
   #endregion
   #region SetSpatialReference stuff

   public void SelectSpatialReference()
   {
      // The interactive path refuses during feature editing, before the dialog is ever opened.
      if (IsCurrentlyFeatureEditing)
      {
         _ = MessageBoxEx.Show(ResLibViewerStrings.Cannot_change_SpatialReference_while_editing, string.Empty, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
      }
      else
      {
         ISpatRef? sr = SelectSpatialReferenceForm.SelectSpatialReference(SpatialReference, this);
         if (sr != null)
         {
            SetSpatialReference(sr);
         }
      }
   }

   /// <summary>
   /// Returns false without changing anything while data layers are loaded. A true result only
   /// means the setter was called; an equal reference or active editing can still leave the
   /// reference unchanged.
   /// </summary>
   public bool TrySetSpatialReference(ISpatRef? newSpatRef)
   {
      if (HasDataLayersLoaded)
      {
         return false;
      }
      else
      {
         SetSpatialReference(newSpatRef);
         return true;
      }
   }

   private bool SetSpatialReferenceInternal(ISpatRef? newSpatRef, bool createUndoRedos)
   {
      // Skips only when the helper reports equality and the WKT strings also match. A reference
      // judged equal but with different WKT still goes through a full change. The early return
      // records no undo entry and sends no notifications.
      if (SpatRefHelpers.IsEqual(SpatialReference, newSpatRef) && string.Equals(SpatialReference?.GetSpatRefWkt(), newSpatRef?.GetSpatRefWkt()))
      {
         return false;
      }
      if (IsCurrentlyFeatureEditing)
      {
         _ = MessageBoxEx.Show(ResLibViewerStrings.Cannot_change_SpatialReference_while_editing, string.Empty, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
      }
      else
      {
         // The old reference is kept for the graphic element callbacks, the undo entry and the
         // rollback on failure.
         ISpatRef? oldSpatRef = SpatialReference;
         SuspendDrawing();
         try
         {
            SpatialReference = newSpatRef;
            // A null reference falls back to the default unknown precision.
            CoordinatePrecision = SpatialReference?.CoordinatePrecision ?? CoordinatePrecision.DefaultUnknownPrecision;
            // The old transforms are disposed and cleared first, so a null, WGS84 or
            // untransformable reference leaves both transforms null.
            if (FromWgs84Transform != null)
            {
               FromWgs84Transform.Dispose();
               FromWgs84Transform = null;
            }
            if (ToWgs84Transform != null)
            {
               ToWgs84Transform.Dispose();
               ToWgs84Transform = null;
            }
            if (SpatialReference != null && !SpatRefHelpers.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84, SpatialReference))
            {
               FromWgs84Transform = SpatRefHelpers.GetReprojectionTransform(SpatRefHelpers.GcsWgs84, SpatialReference);
               ToWgs84Transform = SpatRefHelpers.GetReprojectionTransform(SpatialReference, SpatRefHelpers.GcsWgs84);
            }
            // DEM mosaics are dropped because they were built for the previous reference.
            DisposeDemMosaics();

            // The extent history is reset because its entries were recorded under the previous
            // reference.
            ResetExtentQueue();
            // NodeAndSubNodes is used here, not NodeAndRealSubNodes as in the layer queries, so
            // every node in the tree is told.
            foreach (BaseLayer layerNode in RootLayer.NodeAndSubNodes)
            {
               layerNode.OnSpatRefChanged();
            }

            // Graphic elements get both references so they can convert their own coordinates.
            foreach (GraphicElements.BaseElement graphicElement in GraphicElements)
            {
               graphicElement.OnSpatRefChanged(oldSpatRef, SpatialReference);
            }

            foreach (IMapControl mapControl in mapControls)
            {
               foreach (GraphicElements.BaseElement graphicElement in mapControl.GraphicElements)
               {
                  graphicElement.OnSpatRefChanged(oldSpatRef, SpatialReference);
               }
               mapControl.OnSpatRefChanged();
            }
            // The event fires only after all layers, elements and controls have been updated.
            SpatialReferenceChangedEvent?.Invoke(this, SpatialReference);

            if (createUndoRedos)
            {
               // The entry holds the old reference, so replaying it through PerformChange restores
               // the previous state.
               UndoRedoManager.AddUndo(new SpatRefChangeUndoRedoOperation(this, oldSpatRef));
            }
            return true;
         }
         catch (Exception ex)
         {
            // On failure during a normal change, the code rolls back to the old reference without
            // recording undo and returns the rollback result. During a rollback (createUndoRedos
            // false) it just returns false, which stops the recursion after one level.
            GlobalLog.LogError(ex);
            return createUndoRedos && SetSpatialReferenceInternal(oldSpatRef, createUndoRedos: false);
         }
         finally
         {
            ResumeDrawing();
         }
      }
      // Reached only in the editing case, after the message box has been shown.
      return false;
   }

   public void SetSpatialReference(ISpatRef? newSpatRef)
   {
      _ = SetSpatialReferenceInternal(newSpatRef, createUndoRedos: true);
   }

   public void SetRotationSpatRef(DVector2 ddRotationPoint, double angle)
   {
      // Builds an oblique Mercator PROJ string centred on the point, with Y as latitude and X as
      // longitude. Invariant culture keeps the decimal point. Example: point (8.5, 47.3) and angle
      // 30 give "+proj=omerc +lat_0=47.3 +lonc=8.5 +alpha=0 +gamma=30".
      string wkt = $"+proj=omerc +lat_0={ddRotationPoint.Y.ToString(CultureInfo.InvariantCulture)} +lonc={ddRotationPoint.X.ToString(CultureInfo.InvariantCulture)} +alpha=0 +gamma={angle.ToString(CultureInfo.InvariantCulture)}";
      SetSpatialReference(SpatRefHelpers.CreateFromFileOrString(wkt));
   }
   #endregion
   #region SetMapCursor

   public void SetMapCursor(Cursor cursor)
   {
      foreach (IMapControl mapControl in mapControls)
      {
         mapControl.Cursor = cursor;
      }
   }
   #endregion
   #region FeatureSelectionChanged

   public void FeatureSelectionChanged(BaseLayer layer)
   {
      // The event is always raised. The tree views are rebuilt only when the selected-count column
      // setting is enabled.
      FeatureSelectionChangedEvent?.Invoke(this, [layer]);
      if (OtherSettings.SelectedFeaturesCountColumn != ViewerSettingEnum.Disabled)
      {
         RefreshTreeViews();
      }
   }
   #endregion

   #region Refresh

   public void RefreshMapsIfNeeded(BaseLayer layer, MapRefresh mapRefresh)
   {
      foreach (IMapControl mapControl in mapControls)
      {
         mapControl.RefreshMapIfNeeded(layer, mapRefresh);
      }
   }

   public void RefreshMapsIfNeededDelayedFromAnyThread(BaseLayer layer)
   {
      // BeginInvoke queues the refresh onto the form's thread and returns at once. With no form,
      // or when already on that thread, the refresh runs synchronously.
      Form? form = Form;
      if (form != null && form.InvokeRequired)
      {
         _ = form.BeginInvoke(() => RefreshMapsIfNeededDelayed(layer));
      }
      else
      {
         RefreshMapsIfNeededDelayed(layer);
      }
   }

   public void RefreshMapsIfNeededDelayed(BaseLayer layer)
   {
      // The layer's own draw phases are combined with the DelayedDrawing flag.
      MapRefresh mapRefresh = layer.UsedDrawPhases | MapRefresh.DelayedDrawing;
      foreach (IMapControl mapControl in mapControls)
      {
         mapControl.RefreshMapIfNeeded(layer, mapRefresh);
      }
   }

   public void RefreshMaps(MapRefresh mapRefresh)
   {
      foreach (IMapControl mapControl in mapControls)
      {
         mapControl.RefreshMap(mapRefresh);
      }
      // Highlight elements are shown for one refresh, then removed. The thread sleeps 500 ms
      // (blocking the calling thread), and graphics are redrawn. The recursive call finds the list
      // empty and does not repeat. While drawing is disabled, highlights stay in place.
      if (DrawingEnabled && highLightElements.Count > 0)
      {
         foreach (GraphicElements.BaseElement graphicElement in highLightElements)
         {
            GraphicElements.Remove(graphicElement);
         }
         highLightElements.Clear();
         Thread.Sleep(500);
         RefreshMaps(MapRefresh.Graphics);
      }
   }
   #endregion
   #region SetMapExtent/ZoomTo-functions

   /// <summary>
   /// Overview maps neither drive nor follow linking.
   /// </summary>
   private void SetMapExtentInternal(MapControl mapControl, Extent extent)
   {
      mapControl.SetMapExtent(extent);
      if (MapControlsLinked && !mapControl.IsOverview)
      {
         foreach (MapControl otherMapControl in mapControls.OfType<MapControl>())
         {
            if (otherMapControl != mapControl && !otherMapControl.IsOverview)
            {
               // Extent linking copies the whole map info. Center linking keeps each other map's
               // own extent size and only moves its centre to this map's centre.
               switch (LinkType)
               {
                  case LinkType.Extent:
                     otherMapControl.SetMapExtent(mapControl.MapInfo);
                     break;
                  case LinkType.Center:
                     Extent oldExtent = otherMapControl.MapInfo.Extent;
                     oldExtent.CenterAt(mapControl.MapInfo.Extent.Center.X, mapControl.MapInfo.Extent.Center.Y);
                     otherMapControl.SetMapExtent(oldExtent);
                     break;
               }
            }
         }
      }
   }

   public void ZoomTo(BaseFeatureLayer layer, IFeature feature, IMapControl? mapControl = null)
   {
      ZoomTo([(layer, feature)], mapControl);
   }

   public void ZoomTo(BaseFeatureLayer layer, IEnumerable<IFeature> features, IMapControl? mapControl = null)
   {
      ZoomTo(features.Select(f => (layer, f)), mapControl);
   }

   public void ZoomTo(IEnumerable<(BaseFeatureLayer layer, IFeature feature)> features, IMapControl? mapControl = null)
   {
      zoomToFeatures(features, t => t.feature.WorldBBox, mapControl);
   }

   public void ZoomTo(FeatureLayer layer, FeatureRow feature, IMapControl? mapControl = null)
   {
      ZoomTo([(layer, feature)], mapControl);
   }

   public void ZoomTo(FeatureLayer layer, IEnumerable<FeatureRow> features, IMapControl? mapControl = null)
   {
      ZoomTo(features.Select(f => (layer, f)), mapControl);
   }

   /// <summary>
   /// 3D viewer controls get the feature bounding box, and 2D maps get the layer-based extent.
   /// </summary>
   public void ZoomTo(IEnumerable<(FeatureLayer layer, FeatureRow feature)> features, IMapControl? mapControl = null)
   {
      mapControl = mapControl ?? GetActiveMapControl();
      if (mapControl is ViewerControl)
      {
         zoomToFeatures(features, t => t.feature.GetBoundingBox(t.layer), mapControl);
      }
      else
      {
         zoomToFeatures(features, t => t.feature.GetExtent(t.layer), mapControl);
      }
   }

   /// <summary>
   /// Features with an empty 2D extent are ignored. The box grows in 3D until the first feature
   /// whose Max.Z is below its Min.Z. From then on, the 3D box gathered so far is folded into the
   /// 2D extent and every later feature is merged in 2D. Example: A with Z 0..10 then B with no Z
   /// range gives the union of the A and B extents in 2D.
   /// </summary>
   private void zoomToFeatures<TF>(IEnumerable<TF> features, Func<TF, DBoundingBox> getFeatureBBoxFunc,
                                  IMapControl? mapControl = null)
   {
      Extent bbox2d = Extent.Empty;
      DBoundingBox bbox3d = DBoundingBox.Empty;
      bool canZoomTo3d = true;
      foreach (TF f in features)
      {
         DBoundingBox box = getFeatureBBoxFunc(f);
         Extent bb2d = box.getExtent();
         if (!bb2d.isEmpty)
         {
            // Checking canZoomTo3d first makes the switch to 2D happen only once.
            if (canZoomTo3d && box.Max.Z < box.Min.Z)
            {
               canZoomTo3d = false;
               bbox2d = Extent.Union(bbox2d, bbox3d.getExtent());
            }
            if (canZoomTo3d)
            {
               bbox3d.Union(box);
            }
            else
            {
               bbox2d = Extent.Union(bbox2d, bb2d);
            }
         }
      }
      if (canZoomTo3d)
      {
         if (!bbox3d.isEmpty)
         {
            // This still passes through ZoomTo(in DBoundingBox), which keeps only the 2D extent.
            ZoomTo(bbox3d, mapControl);
         }
      }
      else
      {
         if (!bbox2d.isEmpty)
         {
            // Alt or the keep-scale setting collapses the target to its centre point, a zero-size
            // extent.
            if (CurrentKeyState.IsAltPressed() || OtherSettings.AlwaysKeepScaleWhenSwitchingFeatures)
            {
               bbox2d = new Extent(bbox2d.Center, bbox2d.Center);
            }
            ZoomTo(bbox2d, mapControl);
         }
      }
   }

   public void ZoomTo(BaseLayer layer, IMapControl? mapControl = null)
   {
      mapControl = mapControl ?? GetActiveMapControl();
      if (mapControl is ViewerControl)
      {
         ZoomTo([layer], mapControl);
      }
      else
      {
         ZoomTo(layer.GetMapExtent(), mapControl);
      }
   }

   /// <summary>
   /// In a 3D viewer, the given layers and all their real sublayers are merged, skipping group
   /// layers. A layer that has no world box but does have a 2D map extent stops this and falls back
   /// to 2D.
   /// </summary>
   public void ZoomTo(IEnumerable<BaseLayer> layers, IMapControl? mapControl = null)
   {
      mapControl = mapControl ?? GetActiveMapControl();
      if (mapControl is ViewerControl)
      {
         DBoundingBox bbox3d = DBoundingBox.Empty;
         bool canZoomTo3d = true;
         foreach (BaseLayer l in layers.SelectMany((BaseLayer l) => l.NodeAndRealSubNodes))
         {
            if (!(l is GroupLayer) && !(l is GraphicsGroupLayer))
            {
               DBoundingBox box = l.WorldBBox;
               if (box.isEmpty)
               {
                  Extent bb2d = l.GetMapExtent();
                  if (!bb2d.isEmpty)
                  {
                     canZoomTo3d = false;
                     break;
                  }
               }
               bbox3d.Union(box);
            }
         }
         if (canZoomTo3d)
         {
            ZoomTo(in bbox3d, mapControl);
            return;
         }
      }
      // The 2D fallback merges only the given layers' own map extents, not their sublayers'.
      Extent bbox2d = Extent.Empty;
      foreach (BaseLayer l in layers)
      {
         bbox2d = Extent.Union(bbox2d, l.GetMapExtent());
      }
      ZoomTo(in bbox2d, mapControl);
   }

   /// <summary>
   /// A point becomes a zero-size extent.
   /// </summary>
   public void ZoomTo(in DVector2 position, IMapControl? mapControl = null)
   {
      Extent ext = new(position, position);
      ZoomTo(in ext, mapControl);
   }

   public void ZoomTo(in DVector3 position, IMapControl? mapControl = null)
   {
      DBoundingBox ext = new(position, position);
      ZoomTo(in ext, mapControl);
   }

   /// <summary>
   /// Offset added to the bounding box of a z-aware geometry zoomed to in a 3D view; null adds none.
   /// </summary>
   public DVector3? PivotPointOffset { get; set; }

   /// <summary>
   /// Null geometry is ignored. Alt in a 2D map recentres on the geometry's centre. A Z-aware
   /// geometry in a 3D viewer uses its box plus PivotPointOffset. Every other case uses the 2D
   /// extent.
   /// </summary>
   public void ZoomTo(DGeometry geometry, IMapControl? mapControl = null)
   {
      if (geometry != null)
      {
         mapControl = mapControl ?? GetActiveMapControl();
         if (mapControl is not ViewerControl && CurrentKeyState.IsAltPressed())
         {
            Extent ext = new(geometry.Extent.Center, geometry.Extent.Center);
            ZoomTo(in ext, mapControl);
         }
         else if (geometry.IsZAware && mapControl is ViewerControl)
         {
            DBoundingBox ext = geometry.GetBoundingBox();
            if (PivotPointOffset != null)
            {
               ext += PivotPointOffset.Value;
            }
            ZoomTo(in ext, mapControl);
         }
         else
         {
            Extent ext = geometry.Extent;
            ZoomTo(in ext, mapControl);
         }
      }
   }

   /// <summary>
   /// Shows the box's 2D extent in the given map control, or in the first 2D map when the control
   /// is no 2D map.
   /// </summary>
   public void ZoomTo(in DBoundingBox bbox, IMapControl? mapControl = null)
   {
      Extent extent = bbox.getExtent();
      SetMapExtent(in extent, (mapControl ?? GetActiveMapControl()) as MapControl);
   }

   public void ZoomTo(in Extent extent, IMapControl? mapControl = null)
   {
      // The extent is lifted to a box with Z range 0..0; only its 2D part is used further on.
      DBoundingBox bb = new(extent, 0, 0);
      ZoomTo(in bb, mapControl);
   }

   /// <summary>
   /// Does nothing when no 2D map control exists. The previous extent of the control is stored
   /// before the change.
   /// </summary>
   public void SetMapExtent(in Extent extent, MapControl? mapControl = null)
   {
      mapControl = mapControl ?? mapControls.OfType<MapControl>().FirstOrDefault();
      if (mapControl == null)
      {
         return;
      }
      SuspendDrawing();
      try
      {
         MapExtentEntry undo = new(mapControl, mapControl.MapInfo.Extent);
         // The history is capped at 100 entries by dropping the oldest before adding a new one.
         if (prevExtents.Count >= 100)
         {
            prevExtents.RemoveFirst();
         }
         prevExtents.AddLast(undo);
         // Any new navigation clears the forward (redo) extents.
         nextExtents.Clear();
         OnExtentQueueChanged();

         SetMapExtentInternal(mapControl, extent);

         // Every extent change marks the project as changed.
         ProjectWasChanged();
      }
      finally
      {
         ResumeDrawing();
      }
   }
   #endregion

   #region HighLight

   public void HighLight(GraphicElements.BaseElement element)
   {
      // The element goes into both lists, so the next RefreshMaps with drawing enabled removes it
      // again.
      highLightElements.Add(element);
      _ = GraphicElements.Add(element);
      RefreshMaps(MapRefresh.Graphics);
   }
   #endregion
   #region GetOnScreenInfo-functions

   public OnScreenInfo? GetOnScreenInfo(IMapControl mapControl)
   {
      // Returns null unless the root is a MapLayer with on-screen info turned on.
      if (RootLayer is not MapLayer mapLayer || !mapLayer.ShowOnScreenInfo)
      {
         return null;
      }
      Func<BaseLayer, bool>? pred;
      DrawMapInfo? dmi = null;
      if (mapControl is ViewerControl)
      {
         // In a 3D viewer, the All and FirstAll modes accept every layer. Otherwise a layer must
         // lie in the 3D extent and either be drawable in 3D and fully checked in this control,
         // or, when it is not the root, have its texture fully checked.
         pred = l => mapLayer.OnScreenInfoDisplayMode == OnScreenInfoDisplayMode.All ||
                     mapLayer.OnScreenInfoDisplayMode == OnScreenInfoDisplayMode.FirstAll ||
                     (l.IsIn3DExtent && ((l.CanDraw3D && mapControl.LayerNodeStates.IsFullyChecked(l)) ||
                     (l != l.Main.RootLayer && l.Main.View3dExtension.LayerTextureStates.IsFullyChecked(l))));
      }
      else
      {
         // 2D maps pass their map info and a predicate built from the control's check states. The
         // 3D path passes null map info.
         dmi = (mapControl as MapControl)?.MapInfo;
         pred = DrawMapHelpers.GetOnScreenLayerPredicate(mapLayer, mapControl.LayerNodeStates);
      }
      return DrawMapHelpers.GetOnScreenInfo(mapLayer, dmi, pred);
   }
   #endregion
   #region Suspension

   public MapViewerManagerSuspension Suspension()
   {
      return new MapViewerManagerSuspension(this);
   }
   #endregion
}
