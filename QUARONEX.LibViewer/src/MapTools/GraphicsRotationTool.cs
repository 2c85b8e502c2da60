/*
 * Rotates the selected graphics layers. CollectRotatedObjects refills graphicsLayers with every
 * selected layer that can rotate and returns their geometries. RotateObjects walks that same list,
 * so a collect must come first; before one, graphicsLayers is null. Rectangles enter as polygons
 * and are replaced by rotated polygon layers at the same place in the layer tree. Other layers get
 * their geometry transformed with an undo entry, and all changes sit inside one
 * BeginUpdate/EndUpdate pair.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class GraphicsRotationTool : BaseRotationTool
    {
        /// <summary>
        /// Written by CollectRotatedObjects and read by RotateObjects; null until the first
        /// collect.
        /// </summary>
        protected List<GraphicsElementLayer> graphicsLayers;

        public GraphicsRotationTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.roatateGraphics, ResLibViewerImages.rotate, arrangeable, _button, _menuItem, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        protected override DGeometryCollection CollectRotatedObjects()
        {
            graphicsLayers = new List<GraphicsElementLayer>();
            var geometries = new List<DGeometry>();

            // ToArray takes a snapshot of the selection before the loop runs.
            foreach (var layer in main.LayerSelection.SelectedLayers.OfType<GraphicsElementLayer>().ToArray())
            {
                if (layer.CanRotate)
                {
                    graphicsLayers.Add(layer);
                    geometries.Add(GetRotateGeometry(layer));
                }
            }

            // With no rotatable layer selected, null is returned instead of an empty collection.
            // The collection is Z-aware if any one geometry is.
            if (graphicsLayers.Count > 0)
            {
                return new DGeometryCollection(geometries.ToImmutableArray(), main.SpatialReference, geometries.Any(g => g.IsZAware));
            }
            return null;
        }

        private DGeometry GetRotateGeometry(GraphicsElementLayer layer)
        {
            // Rectangles are handed over as polygons so their corners can turn.
            if (layer is RectangleLayer rectLayer)
            {
                return rectLayer.GetPolygon();
            }

            return layer.Geometry;
        }

        protected override void RotateObjects(RotationTransform rotationTransform)
        {
            main.BeginUpdate();
            try
            {
                var undoGroup = new UndoRedoOperationGroup();
                var mapRefresh = MapRefresh.Nothing;

                foreach (var layer in graphicsLayers)
                {
                    GraphicsElementLayer gLayer = layer;
                    if (layer is RectangleLayer rectLayer)
                    {
                        // If layer is a rectangle we need to replace layer with polygon
                        var polygonLayer = new PolygonLayer(main, rectLayer.Name, rectLayer.GetPolygon().CreateTransformedMultiPolygon(rotationTransform), rectLayer.Symbology.CreateCopy());
                        // The polygon goes in at the rectangle's parent and index. It is selected
                        // before the rectangle is removed, so the selection carries over to it.
                        main.AddLayersToParent(rectLayer.ParentNode, rectLayer.NodeIndex, false, polygonLayer);
                        main.LayerSelection.AddToSelection(new LayerCollection(new[] { polygonLayer }), true, false);
                        main.RemoveLayers(rectLayer);
                        gLayer = polygonLayer;
                    }
                    else
                    {
                        // The operation records the current geometry and OrigGeometry before the
                        // geometry is replaced.
                        undoGroup.Add(new GeometryChangeOperation(layer, layer.Geometry, layer.OrigGeometry));
                        layer.Geometry = layer.Geometry.CreateTransformed(rotationTransform);
                    }
                    // Draw phases of each changed layer, new polygon layers included, are OR-ed
                    // into one refresh mask.
                    mapRefresh |= gLayer.UsedDrawPhasesEx;
                }

                // Only non-rectangle layers add undo operations, so rotating rectangles alone
                // records no undo and skips this refresh.
                if (undoGroup.Count > 0)
                {
                    main.UndoRedoManager.AddUndo(undoGroup);
                    main.RefreshMaps(MapRefresh.Graphics | MapRefresh.Selection | mapRefresh);
                }
            }
            finally
            {
                // Kept in finally so EndUpdate balances BeginUpdate even when the rotation throws.
                main.EndUpdate();
            }
        }
    }
}
