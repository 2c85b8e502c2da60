/*
 * Identifies map content at a clicked point, a dragged rectangle or a 3D pick ray, shows it in the
 * docked identify form and highlights the matching geometries. In 2D, pointFinished and
 * extentFinished collect layers through main.RootLayer.GetLayers and pass them to
 * ShowIdentifiedFeatures. The lookups are filtered by a check-state provider: the combined states
 * in multi-cursor mode, otherwise the map control's own states, or null when IgnoreVisibility is
 * set. In 3D, OnMainButtonUp picks an object along the ray, fills a LayerCollection according to
 * the kind of layer that was hit, and adds a distance text from the ray origin to the hit.
 * PropBagObject is a read-only holder of a name, property bag, geometry and symbology.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.MapTools
{
    [SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
    public sealed class IdentifyTool : BaseExtentTool
    {
        /// <summary>
        /// When true, every lookup passes a null check-state provider to GetLayers instead of the
        /// visibility states. This applies to the point, rectangle and 3D raster paths.
        /// </summary>
        public bool IgnoreVisibility { get; set; }
        /// <summary>
        /// Only the rectangle lookup in extentFinished passes this flag on; the point overload of
        /// GetLayers does not take it.
        /// </summary>
        public bool IncludeBgLayers { get; set; } = true;

        /// <summary>
        /// Snapping is set to Never in all three snapping slots, and the drag rectangle is drawn
        /// with the viewer's DragRectangleSymbology.
        /// </summary>
        public IdentifyTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Identify, ResLibViewerImages.Info, arrangeable, _button, _menuItem, true, 5,
                SnappingOption.Never, SnappingOption.Never, SnappingOption.Never, _main.ViewingSettings.DragRectangleSymbology, false, true)
        {
        }

        protected override bool useSquare => false;

        private Cursor mapCursor;
        public override Cursor MapCursor
        {
            get
            {
                // The cursor is built lazily from the embedded cursor bytes on first access and
                // reused afterwards.
                if (mapCursor == null)
                {
                    mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.IdentifyCursor));
                }

                return mapCursor;
            }
        }

        /// <summary>
        /// A global element is used only when the base class allows it and the multi-cursor is
        /// shown.
        /// </summary>
        protected override bool AsGlobalElement => base.AsGlobalElement && main.ShowMultiCursor;

        /// <summary>
        /// Any exception is logged and swallowed, so a failed lookup shows no form at all.
        /// </summary>
        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                ILayerCheckStateProvider check = main.ShowMultiCursor
                    ? main.CombinedLayerCheckStates
                    : mapControl.LayerNodeStates;

                if (IgnoreVisibility)
                {
                    check = null;
                }

                // The reported position is the rectangle centre, while layers come from the whole
                // extent; for example, an extent from (0,0) to (10,4) reports (5,2).
                DVector2 pos = extent.Center;
                LayerCollection layers = new LayerCollection();
                main.RootLayer.GetLayers(check, mapControl.MapInfo, extent, IncludeBgLayers, layers);

                ShowIdentifiedFeatures(pos, layers);
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e);
            }
        }

        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            DVector2 pos = mapControl.MapInfo.PixelToMap(mouseX, mouseY);

            // The result can be null, and ShowIdentifiedFeatures accepts that: it still fills the
            // form but adds no highlight.
            LayerCollection layers = GetIdentifiedFeatures(mapControl, pos);
            ShowIdentifiedFeatures(pos, layers);
        }

        /// <summary>
        /// Returns null only if an exception occurs before the collection is created; if GetLayers
        /// itself throws, the partly filled collection is returned after logging.
        /// </summary>
        public LayerCollection GetIdentifiedFeatures(MapControl mapControl, DVector2 pos)
        {
            LayerCollection layers = null;

            try
            {
                ILayerCheckStateProvider check = main.ShowMultiCursor
                    ? main.CombinedLayerCheckStates
                    : mapControl.LayerNodeStates;

                if (IgnoreVisibility)
                {
                    check = null;
                }

                layers = new LayerCollection();
                main.RootLayer.GetLayers(check, mapControl.MapInfo, pos, layers);
            }
            catch (Exception e)
            {
                GlobalLog.LogError(e);
            }

            return layers;
        }

        public void ShowIdentifiedFeatures(DVector2 pos, LayerCollection layerFeatures)
        {
            // The && short-circuits, so the height is looked up only when Z display is on. When it
            // is off or the lookup fails, the height stays 0 and heightOk is false, which marks
            // the DPoint as having no valid height.
            double height = 0;
            bool heightOk = this.main.ViewingSettings.ShowZCoordinate && this.main.TryGetPointHeight(pos, out height);

            DPoint position = new DPoint(new DVector3(ref pos, height), this.main.SpatialReference, heightOk);

            ShowIdentifiedFeatures(position, layerFeatures);
        }

        /// <summary>
        /// The form is filled before highlighting and is shown even when layerFeatures is null.
        /// </summary>
        public void ShowIdentifiedFeatures(DPoint position, LayerCollection layerFeatures, string distanceString = null)
        {
            DockableIdentifyForm form = main.GetOrCreateIdentifyForm();
            form.Show(main.DockPanel, main.Form);
            form.UserControl.Fill(layerFeatures, position, distanceString);

            {
                GroupElement groupElement = new GroupElement(ResLibViewerStrings.Identifed_Features);

                Symbology symbology = main.ViewingSettings.HighlightSymbology;

                if (layerFeatures != null)
                {
                    // previousWasVector means raster outlines are highlighted only while no vector
                    // entry has been seen. For entries [RasterA, FeatureLayerB with rows,
                    // RasterC], RasterA's outline and B's geometries are added and RasterC is
                    // skipped.
                    bool previousWasVector = false;
                    foreach (var pair in layerFeatures.Entries)
                    {
                        switch (pair.Value)
                        {
                            // Feature rows without geometry are skipped, yet even an empty row
                            // collection sets previousWasVector.
                            case ICollection<FeatureRow> featureRows:
                            {
                                foreach (FeatureRow item in featureRows)
                                {
                                    if (item.Geometry != null)
                                    {
                                        groupElement.Elements.Add(new ShapeElement(
                                            "Identified feature",
                                            item.Geometry,
                                            symbology));
                                    }
                                }

                                previousWasVector = true;
                                break;
                            }

                            // Entries without feature rows contribute the layer's info geometry
                            // instead.
                            default:
                            {
                                if (!(pair.Key is RasterLayer))
                                {
                                    previousWasVector = true;
                                }
                                else if (previousWasVector)
                                {
                                    // This break leaves only the switch, and the loop goes on with
                                    // the next entry.
                                    break;
                                }

                                DGeometry geom = pair.Key.GetInfoGeometry();
                                if (geom != null)
                                {
                                    groupElement.Elements.Add(new ShapeElement(
                                        "Identified layer",
                                        geom,
                                        symbology));
                                }
                                break;
                            }
                        }
                    }

                    // Highlighting happens only when at least one element was collected.
                    if (groupElement.Elements.Count > 0)
                    {
                        main.HighLight(groupElement);
                    }
                }
            }
        }

        /// <summary>
        /// The pick uses approximate intersection; when nothing is hit, the form is filled with a
        /// null position and null layers.
        /// </summary>
        public override void OnMainButtonUp(ViewerControl viewer, in DRay ray, in Point? mousePos)
        {
            BaseLayer layer = viewer.Session.UserInput.getObjectAt(IntersectMode.Approx, in ray, out IntersectInformation isec);

            if (layer == null)
            {
                ShowIdentifiedFeatures(null, null);
                return;
            }

            LayerCollection layerCollection = new LayerCollection();

            DVector3 isecPos = isec.isec;

            // The feature layer is added even when the picked part is not a FeatureRow, in which
            // case its list is empty.
            if (layer is FeatureLayer featureLayer)
            {
                List<FeatureRow> features = new List<FeatureRow>();
                if (isec.pickedPart is FeatureRow featureRow)
                {
                    features.Add(featureRow);
                }

                layerCollection.Add(featureLayer, features);
            }
            else if (layer is RasterLayer rasterLayer)
            {
                // For a surface hit, the rendered texture's layers are looked up at the hit's XY
                // using the texture's own check states and render info.
                if (isec.pickedPart is SurfaceDrawable surfaceDrawable)
                {
                    RenderedTextureDrawable renderedTextureDrawable = surfaceDrawable.GetRenderedTextureDrawable();
                    if (renderedTextureDrawable != null)
                    {
                        try
                        {
                            ILayerCheckStateProvider check = renderedTextureDrawable.WrappedLayerTextureStates;

                            if (this.IgnoreVisibility)
                            {
                                check = null;
                            }

                            main.RootLayer.GetLayers(check, renderedTextureDrawable.getRenderedTextureInfo(),
                                isecPos.getVec2(), layerCollection);
                        }
                        catch (Exception e)
                        {
                            GlobalLog.LogError(e);
                        }
                    }

                    // Every raster texture on the surface whose layer was not already found is
                    // added when the hit XY lies inside that raster's full extent.
                    foreach (RasterTextureDrawable texture in surfaceDrawable.GetTextures().OfType<RasterTextureDrawable>())
                    {
                        if (!layerCollection.Contains(texture.RasterLayer))
                        {
                            if (texture.RpcTransform == null || texture.RasterLayer.UseRpc) // with tiles rpc is not applicable
                            {
                                // The extent is taken by readonly reference, and the hit XY is
                                // compared with it directly.
                                ref readonly Extent extentInRasterLayerSpatialRef =
                                    ref texture.RasterLayer.ProjectedLevels.FullRasterInfo.Extent;

                                DVector2 pos = isecPos.getVec2();
                                if (extentInRasterLayerSpatialRef.isPointInside(ref pos))
                                {
                                    layerCollection.Add(texture.RasterLayer);
                                }
                            }
                        }
                    }
                }

                // The picked raster layer is always included, after any layers found above.
                if (!layerCollection.Contains(rasterLayer))
                {
                    layerCollection.Add(rasterLayer);
                }
            }
            else
            {
                // Any other layer kind is added without feature rows.
                layerCollection.Add(layer);
            }

            // The distance runs from the ray origin to the hit point. The position is flagged as
            // having a valid height because the 3D hit supplies a real Z.
            DLine line = DLine.Create(ray.Position, isecPos, main.SpatialReference);
            string distanceString = "Distance: " + SpatRefHelpers.GetMetricLengthString(line);

            ShowIdentifiedFeatures(new DPoint(isecPos, main.SpatialReference, true), layerCollection, distanceString);
        }
    }

    /// <summary>
    /// Immutable data holder. Both IIconDrawer members throw NotSupportedException, so it must not
    /// be used to draw icons.
    /// </summary>
    public class PropBagObject : IIconDrawer
    {
        public readonly string ObjectName;
        public readonly PropBag PropBag;

        public readonly DGeometry Geometry;
        public readonly Symbology Symbology;
        public readonly SymbologyPropertyType SymbologyPropertyType;

        public PropBagObject(string objectName, PropBag propBag, DGeometry geometry, Symbology symbology, SymbologyPropertyType symbologyPropertyType)
        {
            ObjectName = objectName;
            PropBag = propBag;
            Geometry = geometry;
            Symbology = symbology;
            SymbologyPropertyType = symbologyPropertyType;
        }

        public Size IconSize => throw new NotSupportedException();

        public void DrawIcon(TreeNodeAdv treeNode, Graphics graphics, Rectangle bounds, ImageScaleMode scaleMode)
        {
            throw new NotSupportedException();
        }
    }
}
