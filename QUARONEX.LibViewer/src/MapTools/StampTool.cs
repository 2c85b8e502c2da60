using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// The class StampTool.
    /// </summary>
    public partial class StampTool : BaseTool
    {
        /// <summary>
        /// The grab position; stamped copies are shifted from here to toPoint.
        /// </summary>
        private DVector2 fromPoint;
        private DVector2 toPoint;
        private DGeometry geometry;
        private readonly ShapeElement shapeElement;
        /// <summary>
        /// Scale and rotation reset to 1 and 0 whenever a new source feature is picked with Ctrl.
        /// </summary>
        private double scale = 1.0;
        private double rotation;
        private readonly FeatureEditToolContext featureEditToolContext = new FeatureEditToolContext();
        /// <summary>
        /// Set by a left press once a geometry is held, and cleared by a right press; only a left
        /// release while set creates or erases.
        /// </summary>
        private bool finishing; 

        /// <summary>
        /// Only multipoint and multipolygon layers can take stamped copies.
        /// </summary>
        public static bool IsGeometryTypeSupported(GeometryType geometryType)
        {
            if (geometryType == GeometryType.MultiPoint || geometryType == GeometryType.MultiPolygon)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the instance and delegates to BaseTool's constructor.
        /// </summary>
        /// <param name="_main">A MapViewerManager.</param>
        /// <param name="arrangeable">Is true, if the element can be arranged in toolbars or context menus.</param>
        /// <param name="_button">A tool strip button associated with the tool.</param>
        /// <param name="_menuItem">A menu item associetd with the tool.</param>
        public StampTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Stamp, ResLibViewerImages.stamp, arrangeable, _button, _menuItem, false, "AdvancedFeatureEditTools")
        {
            shapeElement = new ShapeElement("StampToolElement", null, main.FeatureEditingSettings.SketchLineSymbology);
            Category = ResLibViewerStrings.Feature_Editing;
        }
        
        /// <summary>
        /// Defines what happens when the tool is activated.
        /// </summary>
        protected override void ActivateInternal()
        {
            // A geometry picked on a layer of another shape type cannot be stamped into the
            // current layer, so it is dropped here.
            if (geometry != null && geometry.GeoType != main.EditedFeatureLayer.ShapeType)
            {
                shapeElement.geometry = geometry = null;
            }

            main.GraphicElements.Add(shapeElement);
            main.RefreshMaps(MapRefresh.Graphics);
            base.ActivateInternal();
        }

        /// <summary>
        /// Defines what happens when the tool is deactivated.
        /// </summary>
        protected override void DeactivateInternal()
        {
            main.GraphicElements.Remove(shapeElement);
            main.RefreshMaps(MapRefresh.Graphics);
            base.DeactivateInternal();
        }

        /// <summary>
        /// The Cursors to use.
        /// </summary>
        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// Delegates to the base class and handles MouseDown events.
        /// </summary>
        /// <param name="mapControl">The map control the mouse event occurs on.</param>
        /// <param name="e">args</param>
        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                // Ctrl+left click picks the template feature nearest the click, within the snap
                // distance in pixels.
                if (CurrentKeyState.IsControlPressed())
                {
                    finishing = false;
                    scale = 1.0;
                    rotation = 0.0;
                    fromPoint = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    FeatureRow feature = main.EditedFeatureLayer.GetFeatures(mapControl.MapInfo, fromPoint,
                        main.FeatureEditingSettings.SnapDistPixel).FirstOrDefault();
                    if (feature != null)
                    {
                        geometry = feature.Geometry;
                        main.HighLight(new ShapeElement("Highlight", geometry, main.ViewingSettings.HighlightSymbology));
                    }
                    else
                    {
                        // Clicking empty space clears the template, so later left clicks do
                        // nothing until a new pick.
                        geometry = null;
                    }
                    
                    shapeElement.geometry = geometry;
                    
                    main.RefreshMaps(MapRefresh.Graphics);
                }
                else if (geometry != null)
                {
                    // A plain left press only records the target; the copy is made on release.
                    toPoint = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                    finishing = true;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                finishing = false;
            }
        }

        /// <summary>
        /// Delegates to the base class and handles MouseUp events.
        /// </summary>
        /// <param name="mapControl">The map control the mouse event occurs on.</param>
        /// <param name="e">args</param>
        public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
        {
            if (finishing && geometry != null && e.Button == MouseButtons.Left)
            {
                // Batches every geometry edit and delete below into one update; the finally block
                // keeps the begin/end calls paired even if an operation throws.
                main.BeginUpdate();
                try
                {
                    //Erase by geometry
                    if (main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon && CurrentKeyState.IsAltPressed())
                    {
                        IEnumerable<FeatureRow> features;
                        // With no selection the eraser acts on every feature of the layer,
                        // otherwise only on the selected ones.
                        if (main.EditedFeatureLayer.SelectedFeatures.Count == 0)
                        {
                            features = main.EditedFeatureLayer;
                        }
                        else
                        {
                            features = main.EditedFeatureLayer.SelectedFeatures;
                        }

                        DGeometry eraserGeometry = GetTransformedGeometry();

                        //first find feature that touch or intersects to apply intersections
                        List<FeatureRow> featureToBeDeletedList = new List<FeatureRow>();
                        foreach (FeatureRow featureRow in features)
                        {
                            if (GeometryOperator.Overlaps(featureRow.Geometry, eraserGeometry, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                DMultiPolygon polys = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(featureRow.Geometry, eraserGeometry));
                                // Features the eraser covers completely leave no polygon part and
                                // are queued for deletion.
                                if(polys != null)
                                {
                                    featureRow.Geometry = polys;
                                }
                                else
                                {
                                    featureToBeDeletedList.Add(featureRow);
                                }
                            }
                        }

                        // Deletion runs after the loop so the enumerated collection is not changed
                        // while it is being iterated.
                        main.EditedFeatureLayer.DeleteFeatures(featureToBeDeletedList.ToArray());
                    }
                    else
                    {
                        FeatureRow newFeature = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                        newFeature.Geometry = GetTransformedGeometry();
                        // The new copy becomes the selection, so Delete removes it right away.
                        main.EditedFeatureLayer.SetFeatureSelection(false, false, newFeature);
                    }
                }
                finally
                {
                    main.EndUpdate();
                }
                finishing = false;
            }
            else if( e.Button == MouseButtons.Right)
            {
                ShowContextMenu(mapControl, e);
            }
        }

        /// <summary>
        /// Delegates to the base class and handles MouseWheel events.
        /// </summary>
        /// <param name="mapControl">The map control the mouse event occurs on.</param>
        /// <param name="e">The MouseEventArgs.</param>
        public override void OnMouseWheel(MapControl mapControl, MouseEventArgs e)
        {
            if (geometry != null && CurrentKeyState.IsShiftPressed())
            {
                if (e.Delta > 0)
                {
                    // Each wheel notch of 120 scales by a factor of 1.12 up or down; dividing for
                    // negative deltas keeps the two directions symmetric.
                    scale *= 1.0 + e.Delta * 0.001;
                }
                else
                {
                    scale /= 1.0 - e.Delta * 0.001;
                }

                // During a pending stamp the target stays fixed; otherwise the preview follows the
                // cursor.
                if (!finishing)
                    toPoint = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                shapeElement.geometry = GetTransformedGeometry();

                main.RefreshMaps(MapRefresh.Graphics);
            }
            else
            {
                base.OnMouseWheel(mapControl, e);
            }
        }


        /// <summary>
        /// The picked geometry as it will be stamped: scaled around the grab position fromPoint,
        /// moved from there to toPoint and rotated around toPoint.
        /// </summary>
        private DGeometry GetTransformedGeometry()
        {
            if (geometry == null)
                return null;
            using var transform = new CombinedCoordTransform(
                new OffsetScaleTransform(-fromPoint, new DVector2(scale, scale)),
                new OffsetTransform(toPoint),
                new RotationTransform(toPoint, rotation));
            return geometry.CreateTransformed(transform);
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete is consumed whenever features are selected, even if the layer forbids
            // deletion, so the base tool never handles it.
            if (e.KeyCode == Keys.Delete && main.EditedFeatureLayer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;
                if (main.EditedFeatureLayer.AllowDeleteFeatures)
                    main.EditedFeatureLayer.AskAndDeleteFeatures(main.EditedFeatureLayer.SelectedFeatures.ToArray());
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        /// <summary>
        /// Determines the enabled/active state of the tool and determines if this is available given the
        /// current application settings.
        /// </summary>
        /// <param name="licensed">Is true, if the element is licensed.</param>
        /// <param name="available">Is true, if the element is available.</param>
        /// <param name="visible">Is true, if the element is visible.</param>
        /// <param name="enabled">Gets a value indicating whether the element is enabled.</param>
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // The tool switches itself off once the edited layer goes away or leaves edit mode.
            if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing)
                Deactivate();

            enabled = main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                && main.EditedFeatureLayer.AllowCreateFeatures
                && IsGeometryTypeSupported(main.EditedFeatureLayer.ShapeType) && !main.EditedFeatureLayer.ZAware;
        }


        /// <summary>
        /// The menu is disposed at once if it turned out empty, and otherwise disposed when it
        /// closes.
        /// </summary>
        protected void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
        {
            var contextMenu = new LargeIconContextMenuStrip();
            featureEditToolContext.FillContextMenu(contextMenu, new FeatureLayer[] {main.EditedFeatureLayer});
            if (contextMenu.Items.Count > 0)
            {
                contextMenu.Show(mapControl, e.X, e.Y);
                contextMenu.DisposeContextMenuWhenClosed();
            }
            else
                contextMenu.Dispose();
            
        }

    }
}
